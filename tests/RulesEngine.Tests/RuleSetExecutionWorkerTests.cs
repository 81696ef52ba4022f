/*
 * Checks RuleSetExecutionWorker against order data and the test serializer. It covers how marks in
 * the custom container let one rule set see another's result, when definitions are disposed, and
 * what happens to unknown names and to rule text that does not parse, with and without a failure
 * handler.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Qualerex.RulesEngine;
using RulesEngineCommon;
using Xunit;

namespace RulesEngine.Tests
{
    public class RuleSetExecutionWorkerTests
    {
        /// <summary>
        /// The dose parameter fills the order's only Dose, and of the two procedures only MR2 is
        /// selected.
        /// </summary>
        private static DataSet Order (int dose)
        {
            DataSet data = new DataSet ();
            data.Tables.Add ("Order").Columns.Add ("Dose", typeof (int));
            data.Tables["Order"].Rows.Add (dose);
            DataTable procedures = data.Tables.Add ("Procedure");
            procedures.Columns.Add ("Code");
            procedures.Columns.Add ("Selected", typeof (bool));
            procedures.Rows.Add ("CT1", false);
            procedures.Rows.Add ("MR2", true);
            return data;
        }

        private static TestSerializer Serializer ()
        {
            // Both rules of Bad are named BadRule. The unknown member, the int assigned to a bool
            // and the missing method each fail to parse, while the bare condition this.AbortAction
            // parses.
            return new TestSerializer ()
                .Add ("Mark", "this.GetValueAsNumber(this.DataContainer.Tables[\"Order\"].Rows[0][\"Dose\"]) > 100", "this.CustomContainer[\"HighDose\"] = true")
                .Add ("Block", "this.DataContainer.Tables[\"Procedure\"].Select(\"Selected = true\").GetColumnAsListOfStrings(\"Code\").Contains(\"MR2\", \"XR9\") and this.CustomContainer.ContainsKey(\"HighDose\")", "this.AbortAction = true")
                .Add ("Bad", "this.Missing > 1", "this.AbortAction = 5")
                .Add ("Bad", "this.AbortAction", "this.Nothing()");
        }

        [Fact]
        public void DataDecidesAbortThroughRuleTextAndTheCustomContainerIsSharedWithinOneCall ()
        {
            var worker = new RuleSetExecutionWorker<DataSet> (typeof (TestDefinition), Serializer ());
            int disposed = TestDefinition.Disposed;

            // With Dose 150, Mark sets HighDose and Block sees it in the same call. The empty and
            // null names are skipped, so three definitions are made and disposed.
            Assert.True (worker.ExecuteRuleSets (new[] { "Mark", "", null, "Block", "Mark" }, Order (150)));
            Assert.Equal (disposed + 3, TestDefinition.Disposed);
            // With Dose 50, 50 > 100 fails, so Mark leaves no mark and Block does not abort.
            Assert.False (worker.ExecuteRuleSets (new[] { "Mark", "Block" }, Order (50)));
            // A new custom container each call: the mark of an earlier call is gone.
            Assert.False (worker.ExecuteRuleSets (new[] { "Block" }, Order (150)));

            var custom = new Dictionary<string, object> ();
            // Mark never aborts, but passing one dictionary to both calls carries its mark into
            // the next call.
            Assert.False (worker.ExecuteRuleSets (new[] { "Mark" }, Order (150), custom));
            Assert.Equal (true, custom["HighDose"]);
            Assert.True (worker.ExecuteRuleSets (new[] { "Block" }, Order (150), custom));
        }

        [Fact]
        public void UnknownSetsAndInvalidRuleTextThrowOrGoToTheHandler ()
        {
            var worker = new RuleSetExecutionWorker<DataSet> (typeof (TestDefinition), Serializer ());
            int disposed = TestDefinition.Disposed;

            var unknown = Assert.Throws<RuleSetException> (() => worker.ExecuteRuleSets (new[] { "Nope", "Mark" }, Order (150)));
            // The serializer's own exception is kept as the inner exception.
            Assert.IsType<RuleSetException> (unknown.InnerException);
            Assert.Contains ("Nope", unknown.Message);

            var invalid = Assert.Throws<RuleSetException> (() => worker.ExecuteRuleSets (new[] { "Bad" }, Order (150)));
            string[] lines = invalid.InnerException.Message.Split (new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
            // One error line per failed parse: three across the two Bad rules.
            Assert.Equal (3, lines.Length);
            Assert.All (lines, line => Assert.StartsWith ("Rule 'BadRule'", line));
            Assert.Contains ("Missing", lines[0]);
            // The definition made for the invalid set is disposed too.
            Assert.Equal (disposed + 1, TestDefinition.Disposed);

            var failures = new List<string> ();
            worker.OnExecuteRuleSetException = (name, ex) => failures.Add (name + ": " + ex.Message);
            // With the handler, Nope and Bad are reported and skipped, while Mark and then Block
            // still run, so abort is true.
            Assert.True (worker.ExecuteRuleSets (new[] { "Nope", "Mark", "Bad", "Block" }, Order (150)));
            Assert.Equal (2, failures.Count);
            Assert.StartsWith ("Nope: No rule set named Nope", failures[0]);
            Assert.StartsWith ("Bad: Rule 'BadRule'", failures[1]);
        }
    }
}
