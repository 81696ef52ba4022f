/*
 * Supplies the caller's side for the tests. It provides a definition type that rule text is
 * written against and that counts its disposals in a static field. It also provides a serializer
 * that holds rule sets in a public dictionary tests can inspect, and that counts its saves.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Workflow.Activities.Rules;
using Rule = System.Workflow.Activities.Rules.Rule;
using Qualerex.RulesEngine;
using RulesEngineCommon;
using Xunit;

// The disposal count of TestDefinition is shared by every test that runs rule sets.
[assembly: CollectionBehavior (DisableTestParallelization = true)]

namespace RulesEngine.Tests
{
    /// <summary>
    /// The caller's part: a definition over a DataSet that counts its disposals.
    /// </summary>
    public class TestDefinition : IRuleSetRepositoryDefinition<DataSet>, IDisposable
    {
        /// <summary>
        /// Tests read it before a call and compare the change afterwards.
        /// </summary>
        public static int Disposed;

        public bool AbortAction { get; set; }
        public DataSet DataContainer { get; set; }
        public Dictionary<string, object> CustomContainer { get; set; }

        public decimal? GetValueAsNumber (object data) { return RuleSetDataContainerHelper.GetValueAsNumber (data); }
        public string GetValueAsString (object data) { return RuleSetDataContainerHelper.GetValueAsString (data); }
        public DateTime? GetValueAsDateTime (object data) { return RuleSetDataContainerHelper.GetValueAsDateTime (data); }
        public DataTable LookupTable (string lookupSet) { return DataContainer.Tables[lookupSet]; }
        public DataTable LookupTable (string lookupSet, string tableName) { return DataContainer.Tables[tableName]; }
        // The tests have no lookup sets.
        public ISearchInLookupTables SearchInLookupTables { get { return null; } }

        public void Dispose ()
        {
            Disposed++;
        }
    }

    /// <summary>
    /// The caller's part: rule sets kept in memory by name.
    /// </summary>
    public class TestSerializer : IRuleSetSerializer
    {
        /// <summary>
        /// Public so that tests can check the stored sets and how many times SaveRuleSet ran.
        /// </summary>
        public Dictionary<string, RuleSet> RuleSets = new Dictionary<string, RuleSet> ();
        public int Saves;

        public RuleSet LoadRuleSet (string ruleSetName)
        {
            RuleSet ruleSet;
            if (!RuleSets.TryGetValue (ruleSetName, out ruleSet)) {
                // Tests match this message text.
                throw new RuleSetException ("No rule set named " + ruleSetName);
            }
            return ruleSet;
        }

        public void SaveRuleSet (RuleSet rulesObject, string ruleSetName, string ruleSetType)
        {
            // Add does not go through here, so Saves counts only saves made by the code under
            // test.
            Saves++;
            RuleSets[ruleSetName] = rulesObject;
        }

        /// <summary>
        /// Adding to an existing name appends a rule rather than replacing the set. Every rule is
        /// named after its set, so Bad ends up with two rules called BadRule. Returns itself for
        /// chaining.
        /// </summary>
        public TestSerializer Add (string ruleSetName, string condition, params string[] actions)
        {
            Rule rule = new Rule { Name = ruleSetName + "Rule", Condition = condition };
            rule.ThenActions.AddRange (actions);
            if (!RuleSets.ContainsKey (ruleSetName)) {
                RuleSets[ruleSetName] = new RuleSet ();
            }
            RuleSets[ruleSetName].Rules.Add (rule);
            return this;
        }
    }
}
