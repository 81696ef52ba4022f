// Stand-in for the rule set dialog of .NET Framework 3.x (System.Workflow.Activities.Rules.Design):
// a list of the rules by name and a box with the selected rule's condition, edited on a copy of
// the rule set. The field names are the ones the rules engine reaches by reflection.
using System;
using System.Windows.Forms;
using System.Workflow.ComponentModel.Compiler;

namespace System.Workflow.Activities.Rules.Design
{
    public class RuleSetDialog : Form
    {
        private ListView rulesListView;
        private Label conditionLabel;
        private TextBox conditionTextBox;
        private RuleSet ruleSet;

        public RuleSetDialog (Type activityType, ITypeProvider typeProvider, RuleSet ruleSet)
        {
            this.ruleSet = ruleSet.Copy ();
            Text = "Rule Set Editor - " + activityType.Name;
            Width = 600;
            Height = 400;

            rulesListView = new ListView { Dock = DockStyle.Top, View = View.List, MultiSelect = false, HideSelection = false };
            foreach (Rule rule in this.ruleSet.Rules) {
                rulesListView.Items.Add (new ListViewItem (rule.Name) { Tag = rule });
            }
            conditionLabel = new Label { Dock = DockStyle.Top, Text = "Condition:" };
            conditionTextBox = new TextBox { Dock = DockStyle.Fill, Multiline = true };

            // The selected rule's condition is shown in the box, and whatever stands in the box is
            // that rule's condition.
            rulesListView.SelectedIndexChanged += (sender, e) => conditionTextBox.Text = SelectedRule == null ? "" : SelectedRule.Condition;
            conditionTextBox.TextChanged += (sender, e) => {
                if (SelectedRule != null) {
                    SelectedRule.Condition = conditionTextBox.Text;
                }
            };

            Button okButton = new Button { Text = "OK", DialogResult = DialogResult.OK };
            Button cancelButton = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 35, FlowDirection = FlowDirection.RightToLeft };
            buttons.Controls.AddRange (new Control[] { cancelButton, okButton });
            AcceptButton = okButton;
            CancelButton = cancelButton;
            Controls.AddRange (new Control[] { conditionTextBox, conditionLabel, rulesListView, buttons });
        }

        /// <summary>
        /// The edited copy of the rule set.
        /// </summary>
        public RuleSet RuleSet
        {
            get { return ruleSet; }
        }

        private Rule SelectedRule
        {
            get { return rulesListView.SelectedItems.Count == 0 ? null : (Rule)rulesListView.SelectedItems[0].Tag; }
        }
    }
}
