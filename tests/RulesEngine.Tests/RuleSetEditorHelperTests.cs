/*
 * Drives the rule set editor from a timer to check what its dialog shows and when edits are saved.
 * Edit starts the timer and opens the editor. The tick plays the user on the open dialog and keeps
 * any exception, which is thrown once the editor call returns.
 */
using System;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Workflow.Activities.Rules.Design;
using Qualerex.RulesEngine;
using Xunit;

namespace RulesEngine.Tests
{
    /// <summary>
    /// Needs a display (xvfb-run); a timer plays the user and closes the dialog.
    /// </summary>
    public class RuleSetEditorHelperTests
    {
        private static T Field<T> (Form dialog, string name)
        {
            // The name must match one of the dialog's private fields, or GetField gives null and
            // this throws.
            return (T)dialog.GetType ().GetField (name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue (dialog);
        }

        private static void Edit (TestSerializer serializer, string ruleSetName, Action<Form> user)
        {
            var timer = new Timer { Interval = 200 };
            Exception failure = null;
            timer.Tick += (sender, e) => {
                // Stopped at once so the user's steps run only on the first tick.
                timer.Stop ();
                // Single fails unless exactly one editor dialog is open when the tick comes.
                Form dialog = Application.OpenForms.OfType<RuleSetDialog> ().Single ();
                try {
                    user (dialog);
                } catch (Exception ex) {
                    // Closed here so that a failing step does not leave the dialog open.
                    failure = ex;
                    dialog.Close ();
                }
            };
            timer.Start ();
            RuleSetEditorHelper.OpenOrCreateRuleSet (ruleSetName, "Order", typeof (TestDefinition), serializer);
            if (failure != null) {
                throw failure;
            }
        }

        private static Button DialogButton (Form dialog, DialogResult result)
        {
            // The buttons sit inside a panel on the form, so only the form's direct children are
            // searched, one level down.
            return dialog.Controls.Cast<Control> ().SelectMany (control => control.Controls.Cast<Control> ())
                .OfType<Button> ().Single (button => button.DialogResult == result);
        }

        [Fact]
        public void SelectedConditionShowsWordFormsAndIsSavedOnOkOnly ()
        {
            var serializer = new TestSerializer ()
                .Add ("Check", "this.CustomContainer.Count == 0 && (this.DataContainer == null || this.AbortAction)", "this.AbortAction = true");
            string shown = null;

            Edit (serializer, "Check", dialog => {
                Field<ListView> (dialog, "rulesListView").Items[0].Selected = true;
                shown = Field<TextBox> (dialog, "conditionTextBox").Text;
                DialogButton (dialog, DialogResult.OK).PerformClick ();
            });
            // The stored condition uses ==, && and ||. The dialog is expected to show =, and and
            // or instead, and OK saves exactly that text.
            Assert.Equal ("this.CustomContainer.Count = 0 and (this.DataContainer = null or this.AbortAction)", shown);
            Assert.Equal (1, serializer.Saves);
            Assert.Equal (shown, serializer.RuleSets["Check"].Rules.Single ().Condition);
            // What the editor saved still runs.
            var worker = new RuleSetExecutionWorker<DataSet> (typeof (TestDefinition), serializer);
            // An empty custom container has Count 0 and the data is null, so the condition holds
            // and AbortAction becomes true.
            Assert.True (worker.ExecuteRuleSets (new[] { "Check" }, null));

            Edit (serializer, "Check", dialog => {
                Field<ListView> (dialog, "rulesListView").Items[0].Selected = true;
                Field<TextBox> (dialog, "conditionTextBox").Text = "false";
                DialogButton (dialog, DialogResult.Cancel).PerformClick ();
            });
            // Cancel leaves both the save count and the stored condition as they were.
            Assert.Equal (1, serializer.Saves);
            Assert.Equal (shown, serializer.RuleSets["Check"].Rules.Single ().Condition);

            Edit (serializer, "New", dialog => DialogButton (dialog, DialogResult.OK).PerformClick ());
            // OK on a name with no set saves a new, empty rule set.
            Assert.Empty (serializer.RuleSets["New"].Rules);
        }
    }
}
