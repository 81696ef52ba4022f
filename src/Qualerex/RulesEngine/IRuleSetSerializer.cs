/*
 * Loads and saves rule sets by name for the executor and the editor.
 */
using System.Workflow.Activities.Rules;

namespace Qualerex.RulesEngine
{
    public interface IRuleSetSerializer
    {
        RuleSet LoadRuleSet (string ruleSetName);
        void SaveRuleSet (RuleSet rulesObject, string ruleSetName, string ruleSetType);
    }
}
