/*
 * Runs rule sets written as text against an order held in a DataSet, and can first open the rule
 * set editor on one set. Main places three single-rule sets in a MemorySerializer and builds a
 * RuleSetExecutionWorker over OrderDefinition, which loads sets from the serializer by name. Run
 * builds fresh order data for each call and passes its own custom dictionary, so sets named in the
 * same call share marks; afterwards it prints the abort flag and every mark left behind.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Workflow.Activities.Rules;
using Qualerex.RulesEngine;
using RulesEngineCommon;
using Rule = System.Workflow.Activities.Rules.Rule;

namespace RulesExample
{
    /// <summary>
    /// The caller's definition: rule text is written against this type.
    /// </summary>
    public class OrderDefinition : IRuleSetRepositoryDefinition<DataSet>
    {
        public bool AbortAction { get; set; }
        public DataSet DataContainer { get; set; }
        public Dictionary<string, object> CustomContainer { get; set; }

        public decimal? GetValueAsNumber (object data)
        {
            return RuleSetDataContainerHelper.GetValueAsNumber (data);
        }

        public string GetValueAsString (object data)
        {
            return RuleSetDataContainerHelper.GetValueAsString (data);
        }

        public DateTime? GetValueAsDateTime (object data)
        {
            return RuleSetDataContainerHelper.GetValueAsDateTime (data);
        }

        public DataTable LookupTable (string lookupSet)
        {
            // Rule text calls this with a table name. A name the DataSet lacks gives null, and an
            // unset DataContainer throws.
            return DataContainer.Tables[lookupSet];
        }

        public DataTable LookupTable (string lookupSet, string tableName)
        {
            return DataContainer.Tables[tableName];
        }

        // The example has no lookup sets to search in.
        public ISearchInLookupTables SearchInLookupTables
        {
            get { return null; }
        }
    }

    /// <summary>
    /// The caller's serializer: rule sets kept in memory by name.
    /// </summary>
    public class MemorySerializer : IRuleSetSerializer
    {
        private readonly Dictionary<string, RuleSet> ruleSets = new Dictionary<string, RuleSet> ();

        public RuleSet LoadRuleSet (string ruleSetName)
        {
            if (!ruleSets.ContainsKey (ruleSetName)) {
                throw new RuleSetException (string.Format ("No rule set named '{0}'", ruleSetName));
            }
            return ruleSets[ruleSetName];
        }

        public void SaveRuleSet (RuleSet rulesObject, string ruleSetName, string ruleSetType)
        {
            ruleSets[ruleSetName] = rulesObject;
        }

        public void Add (string ruleSetName, string condition, string action)
        {
            RuleSet ruleSet = new RuleSet ();
            // The rule is named after its set, so "HighDose" holds one rule called "HighDoseRule".
            Rule rule = new Rule { Name = ruleSetName + "Rule", Condition = condition };
            rule.ThenActions.Add (action);
            ruleSet.Rules.Add (rule);
            SaveRuleSet (ruleSet, ruleSetName, "Order");
        }
    }

    public static class Program
    {
        public static void Main (string[] args)
        {
            var serializer = new MemorySerializer ();
            // Run gives the order a Dose of 150. Since 150 > 100 holds, the mark "HighDose" is set
            // in the custom dictionary.
            serializer.Add ("HighDose", "this.GetValueAsNumber(this.LookupTable(\"Order\").Rows[0][\"Dose\"]) > 100",
                "this.CustomContainer[\"HighDose\"] = true");
            // Of the two procedures only CT-HEAD-C is selected, and it overlaps the listed codes.
            // The second part holds only if HighDose ran earlier in the same call.
            serializer.Add ("BlockContrast", "this.LookupTable(\"Procedure\").Select(\"Selected = true\").GetColumnAsListOfStrings(\"Code\").Contains(\"CT-HEAD-C\", \"MR-SPINE-C\") and this.CustomContainer.ContainsKey(\"HighDose\")",
                "this.AbortAction = true");
            // OrderDefinition has no Dose member, so this rule text cannot be parsed against it.
            serializer.Add ("Broken", "this.Dose > 100", "this.AbortAction = true");
            var worker = new RuleSetExecutionWorker<DataSet> (typeof (OrderDefinition), serializer);
            // With a handler set, a rule set that fails to load or validate is reported here and
            // the remaining sets still run. Without a handler the worker throws a
            // RuleSetException.
            worker.OnExecuteRuleSetException = (name, ex) => Console.WriteLine ("{0} failed: {1}", name, ex.Message.Trim ());

            // Given "edit" and a name, the editor opens on that set, or on an empty one for a new
            // name. Its saved rules are then listed and run after HighDose.
            if (args.Length == 2 && args[0] == "edit") {
                RuleSetEditorHelper.OpenOrCreateRuleSet (args[1], "Order", typeof (OrderDefinition), serializer);
                try {
                    foreach (Rule rule in serializer.LoadRuleSet (args[1]).Rules) {
                        Console.WriteLine ("{0}: IF {1} THEN {2}", rule.Name, rule.Condition, string.Join ("; ", rule.ThenActions));
                    }
                } catch (RuleSetException ex) {
                    // Cancel on a new rule set saves nothing.
                    Console.WriteLine (ex.Message);
                }
                Run (worker, "HighDose", args[1]);
            } else {
                // HighDose must come before BlockContrast, which reads the mark it leaves, so
                // abort comes out true here.
                Run (worker, "HighDose", "BlockContrast");
                Run (worker, "Broken");
            }
        }

        private static void Run (RuleSetExecutionWorker<DataSet> worker, params string[] ruleSetNames)
        {
            // Fresh data for each call: one order row with Dose 150 and two procedures, only the
            // first selected.
            DataSet data = new DataSet ();
            data.Tables.Add ("Order").Columns.Add ("Dose", typeof (int));
            data.Tables["Order"].Rows.Add (150);
            DataTable procedures = data.Tables.Add ("Procedure");
            procedures.Columns.Add ("Code");
            procedures.Columns.Add ("Selected", typeof (bool));
            procedures.Rows.Add ("CT-HEAD-C", true);
            procedures.Rows.Add ("XR-CHEST", false);

            var custom = new Dictionary<string, object> ();
            bool abort = worker.ExecuteRuleSets (ruleSetNames, data, custom);
            // The doubled braces print literal braces around the marks, as in "custom = {HighDose
            // = True}".
            Console.WriteLine ("{0}: abort = {1}, custom = {{{2}}}", string.Join (", ", ruleSetNames), abort,
                string.Join (", ", custom.Select (entry => entry.Key + " = " + entry.Value)));
        }
    }
}
