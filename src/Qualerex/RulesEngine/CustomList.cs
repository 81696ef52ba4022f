/*
 * Provides helpers for rule conditions and the rule editor. These are a List subclass whose
 * Contains overloads test for any overlap, Max/Min extensions on decimal lists, extensions that
 * pull one column out of a DataRow array into a sorted typed list, converters that accept null
 * values, a DataTable row counter and a launcher for the Windows Workflow rule set dialog. Every
 * column extension goes through ToCustomList, which converts each non-empty cell and sorts the
 * result. The editor loads a rule set through an IRuleSetSerializer, or starts an empty one on
 * RuleSetException. It reaches private controls of RuleSetDialog by reflection and saves only when
 * the dialog returns OK.
 */
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System;
using System.Workflow.Activities.Rules;
using System.Workflow.Activities.Rules.Design;
using System.Windows.Forms;
using System.Reflection;
using RulesEngineCommon;

namespace Qualerex.RulesEngine
{
    public class OrderedProcedureCodes
    {
        public CustomList<string> StudyGroupCodes;
        public CustomList<string> StudyCodes;
        public CustomList<string> ProcedureCodes;

        /// <summary>
        /// Creates all three lists empty, so a condition can call Contains on any of them without a
        /// null check.
        /// </summary>
        public OrderedProcedureCodes ()
        {
            StudyGroupCodes = new CustomList<string> ();
            StudyCodes = new CustomList<string> ();
            ProcedureCodes = new CustomList<string> ();
        }

    }

    public class PerformedProcedureCodes
    {
        public CustomList<string> StudyCodes;
        public CustomList<string> ProcedureCodes;

        public PerformedProcedureCodes ()
        {
            StudyCodes = new CustomList<string> ();
            ProcedureCodes = new CustomList<string> ();
        }

    }

    /// <summary>
    /// Adds Contains overloads that take several items and succeed when any one of them is present,
    /// not when one element matches.
    /// </summary>
    public class CustomList<T> : List<T>
    {
        /// <summary>
        /// Intersect uses default equality, so list {"A","B"} with Contains("C","B") gives true,
        /// and an empty argument array gives false.
        /// </summary>
        public bool Contains (params T[] items)
        {
            return this.Intersect (items).ToList ().Count > 0;
        }

        /// <summary>
        /// Works the same way for a List argument; a null list makes Intersect throw
        /// ArgumentNullException.
        /// </summary>
        public bool Contains (List<T> items)
        {
            return this.Intersect (items).ToList ().Count > 0;
        }
    }

    public static class CustomListHelper
    {
        /// <summary>
        /// Enumerable.Max over non-nullable decimals throws InvalidOperationException when the list
        /// is empty, and Min below does the same.
        /// </summary>
        public static decimal Max (this CustomList<decimal> listOfNumbers)
        {
            decimal ret = Enumerable.Max (listOfNumbers);
            return ret;
        }

        public static decimal Min (this CustomList<decimal> listOfNumbers)
        {
            decimal ret = Enumerable.Min (listOfNumbers);
            return ret;
        }
    }

    public static class LookupTableColumnHelper
    {
        /// <summary>
        /// Reads the column through ToString, so DBNull cells become empty text and are skipped. It
        /// converts the rest with Convert.ChangeType under the current culture and sorts ascending.
        /// For example, cells "3", DBNull and "1" read as decimal give {1, 3}. Text that cannot be
        /// converted throws, and so does an unknown column name.
        /// </summary>
        public static CustomList<T> ToCustomList<T> (this DataRow[] resultRows, string columnName)
        {
            CustomList<T> results = new CustomList<T> ();
            foreach (DataRow row in resultRows) {
                string s = row[columnName].ToString ();
                if (!String.IsNullOrEmpty (s)) {
                    T v = (T)Convert.ChangeType (s, typeof(T));
                    results.Add (v);                  
                }
            }
            // Because of this sort, the order of results never follows the row order, and this
            // also holds for the joined string below.
            results.Sort ();
            return results;
        }

        public static CustomList<decimal> GetColumnAsListOfNumbers (this DataRow[] resultRows, string columnName)
        {
            CustomList<decimal> results = resultRows.ToCustomList<decimal> (columnName);
            return results;
        }


        public static CustomList<string> GetColumnAsListOfStrings (this DataRow[] resultRows, string columnName)
        {
            CustomList<string> results = resultRows.ToCustomList<string> (columnName);
            return results;
        }

        public static CustomList<DateTime> GetColumnAsListOfDates (this DataRow[] resultRows, string columnName)
        {
            CustomList<DateTime> results = resultRows.ToCustomList<DateTime> (columnName);

            return results;
        }

        /// <summary>
        /// Joins the sorted non-empty values, so rows "b", "" and "a" with separator ";" give
        /// "a;b".
        /// </summary>
        public static string GetColumnAsConcatenatedString (this DataRow[] resultRows, string columnName, string seperator)
        {
            CustomList<string> list = resultRows.ToCustomList<string> (columnName);
            string s = String.Join (seperator, list.ToArray ());
            return s;
        }        
    }

    #region [ RuleSetDataContainerHelper ]

    public static class RuleSetDataContainerHelper
    {
        /// <summary>
        /// Any value that Convert.ToDecimal rejects gives null, the same as null or DBNull: "abc"
        /// gives null, while a boxed int 7 gives 7.
        /// </summary>
        public static decimal? GetValueAsNumber (object data)
        {
            decimal? returnedData = null;
            try {
                if ((data == null) || (data == DBNull.Value)) {
                    return null;
                }
                returnedData = Convert.ToDecimal (data);
            } catch (Exception) {
                // swallow
            }
            return returnedData;
        }

        /// <summary>
        ///     A convenience function to return a requested parameter as a string
        ///     Returns null if null or empty
        /// </summary>
        /// <param name="data">the data value requested</param>
        /// <returns></returns>
        public static string GetValueAsString (object data)
        {
            string returnedData = null;
            try {
                if ((data == null) || (data == DBNull.Value)) {
                    return null;
                }
                returnedData = Convert.ToString (data);
                // Maps empty text to null so callers test one case; text made only of whitespace
                // is still returned as it is.
                if (returnedData == string.Empty) {
                    return null;
                }
            } catch (Exception) {
                // swallow
            }
            return returnedData;
        }

        /// <summary>
        ///     A convenience function to return requested parameter as a datetime object.
        /// </summary>
        /// <param name="data">the data value requested</param>
        /// <returns></returns>
        public static DateTime? GetValueAsDateTime (object data)
        {
            DateTime? returnedValue = null;
            try {
                if ((data == null) || (data == DBNull.Value)) {
                    return null;
                }
                // Unboxing succeeds only for a boxed DateTime. Any other type throws
                // InvalidCastException and falls through to parsing its text under the current
                // culture.
                returnedValue = (DateTime)data;
            } catch (Exception) {
                // not a boxed DateTime, try parsing
                try {
                    returnedValue = DateTime.Parse (data.ToString ());
                } catch (Exception) {
                    returnedValue = null;
                }
            }
            return returnedValue;
        }

    }

    #endregion

    #region [ RuleSetEditorDataHelpers ]

    public static class RuleSetEditorDataHelper
    {
        /// <summary>
        /// Counts the number of rows in datatable, ignoring the deleted/detached rows
        /// </summary>
        public static int CountRows (this DataTable table)
        {
            int count = 0;
            foreach (DataRow row in table.Rows) {
                // Rows marked Deleted stay in the Rows collection until AcceptChanges, so
                // Rows.Count alone would count them.
                if (row.RowState == DataRowState.Deleted || row.RowState == DataRowState.Detached)
                    continue;
                count++;
            }

            return count;
        }
    }

    #endregion

    #region [ RuleSetEditorHelper ]

    public static class RuleSetEditorHelper
    {
        /// <summary>
        /// Any exception other than RuleSetException from loading propagates before the dialog
        /// opens. Closing the dialog without OK discards every edit.
        /// </summary>
        public static void OpenOrCreateRuleSet (String ruleSetName, string ruleSetType, Type repositoryDefinition, IRuleSetSerializer serializer)
        {
            RuleSet rules;

            try {
                rules = serializer.LoadRuleSet (ruleSetName);
            } catch (RuleSetException) {
                // create new
                rules = new RuleSet ();
            }

            // Get the Conditions box of the dialog
            using RuleSetDialog rsd = new RuleSetDialog (repositoryDefinition, null, rules);
            // The dialog must have private instance fields with these exact names; if one is
            // missing, GetField returns null and the GetValue call throws.
            FieldInfo fi = rsd.GetType ().GetField ("conditionTextBox", BindingFlags.NonPublic | BindingFlags.Instance);
            var conditionTextBox = fi.GetValue (rsd) as TextBox;
        
            // Get list view of rules and register it for SelectedIndexChanged event
            fi = rsd.GetType ().GetField ("rulesListView", BindingFlags.NonPublic | BindingFlags.Instance);
            var rulesListView = fi.GetValue (rsd) as ListView;

            fi = rsd.GetType ().GetField ("conditionLabel", BindingFlags.NonPublic | BindingFlags.Instance);
            var conditionLabel = fi.GetValue (rsd) as Label;

            // Rewrites the condition text after the box loses focus, when another rule is
            // selected, and each time the dialog is activated.
            conditionTextBox.Validated += (sender, e) => FormatCondition (conditionTextBox);
            rulesListView.SelectedIndexChanged += (sender, e) => FormatCondition (conditionTextBox);

            rsd.Activated += (sender, e) => {
                FormatCondition (conditionTextBox);
                conditionLabel.Text = "IF (Example: this.Prop1 > 5 and this.Prop3 != \"No\")";
            };

            DialogResult dr = rsd.ShowDialog ();
            if (dr == DialogResult.OK) {
                rules = rsd.RuleSet;
                // The rule set type is passed only on save, so it is up to the serializer to keep
                // it with the name.
                serializer.SaveRuleSet (rules, ruleSetName, ruleSetType);
            }
        }

        /// <summary>
        /// Applies the replacements left to right, so "a == 1 &amp;&amp; b || c" becomes "a = 1 and
        /// b or c"; "!=" is left unchanged because it holds no "==".
        /// </summary>
        private static void FormatCondition (TextBox conditionTextBox)
        {
            // Rewrite the operators in the Conditions box to their word forms
            conditionTextBox.Text = conditionTextBox.Text.Replace ("&&", "and").Replace ("||", "or").Replace ("==", "=");
        }

    }

    #endregion

}
