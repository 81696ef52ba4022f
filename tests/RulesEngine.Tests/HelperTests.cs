/*
 * Checks, by example, the helpers that rule text calls: overlap tests on code lists, maximum and
 * minimum of number lists, sorted column lists taken from data rows, value conversions that give
 * null instead of failing, and a row count that leaves deleted rows out.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Qualerex.RulesEngine;
using Xunit;

namespace RulesEngine.Tests
{
    public class HelperTests
    {
        [Fact]
        public void CodeListsTestForOverlapAndNumberListsGiveMaxAndMin ()
        {
            var ordered = new OrderedProcedureCodes ();
            ordered.ProcedureCodes.AddRange (new[] { "CT1", "MR2" });
            // Contains with several codes is true when any one of them is in the list, and repeats
            // change nothing.
            Assert.True (ordered.ProcedureCodes.Contains ("XR9", "MR2", "MR2"));
            Assert.False (ordered.ProcedureCodes.Contains ("XR9"));
            // An empty set of codes never overlaps.
            Assert.False (ordered.ProcedureCodes.Contains (new string[0]));
            Assert.True (ordered.ProcedureCodes.Contains (new List<string> { "CT1" }));

            var numbers = new CustomList<decimal> { 3, -2, 10 };
            Assert.Equal (10, numbers.Max ());
            Assert.Equal (-2, numbers.Min ());
            // An empty list has no maximum or minimum, so both throw rather than give zero.
            Assert.Throws<InvalidOperationException> (() => new CustomList<decimal> ().Max ());
            Assert.Throws<InvalidOperationException> (() => new CustomList<decimal> ().Min ());
        }

        [Fact]
        public void ColumnListsAreSortedAndSkipEmptyCells ()
        {
            var table = new DataTable ();
            table.Columns.Add ("Code");
            table.Columns.Add ("Count", typeof (int));
            table.Columns.Add ("Date", typeof (DateTime));
            table.Rows.Add ("B", 10, new DateTime (2026, 5, 2));
            // The empty string and the DBNull cells are the ones each column list must drop.
            table.Rows.Add ("", 2, DBNull.Value);
            table.Rows.Add (DBNull.Value, DBNull.Value, new DateTime (2025, 1, 31));
            table.Rows.Add ("A", 10, DBNull.Value);
            DataRow[] rows = table.Select ();

            Assert.Equal (new[] { "A", "B" }, rows.GetColumnAsListOfStrings ("Code"));
            // Numbers keep duplicates: both 10s appear, after the 2.
            Assert.Equal (new[] { 2m, 10m, 10m }, rows.GetColumnAsListOfNumbers ("Count"));
            Assert.Equal (new[] { new DateTime (2025, 1, 31), new DateTime (2026, 5, 2) }, rows.GetColumnAsListOfDates ("Date"));
            Assert.Equal ("A;B", rows.GetColumnAsConcatenatedString ("Code", ";"));
            // No row has Count above 10, so the selection is empty and gives an empty string.
            Assert.Equal ("", table.Select ("Count > 10").GetColumnAsConcatenatedString ("Code", ";"));
        }

        [Fact]
        public void ValuesConvertOrGiveNull ()
        {
            Assert.Null (RuleSetDataContainerHelper.GetValueAsNumber (null));
            Assert.Null (RuleSetDataContainerHelper.GetValueAsNumber (DBNull.Value));
            // Text that is not a number gives null, not an exception.
            Assert.Null (RuleSetDataContainerHelper.GetValueAsNumber ("many"));
            Assert.Equal (12m, RuleSetDataContainerHelper.GetValueAsNumber ("12"));

            Assert.Null (RuleSetDataContainerHelper.GetValueAsString (DBNull.Value));
            // An empty string counts as no value.
            Assert.Null (RuleSetDataContainerHelper.GetValueAsString (""));
            Assert.Equal ("7", RuleSetDataContainerHelper.GetValueAsString (7));

            var date = new DateTime (2026, 3, 4, 5, 6, 7);
            Assert.Null (RuleSetDataContainerHelper.GetValueAsDateTime (null));
            Assert.Null (RuleSetDataContainerHelper.GetValueAsDateTime ("later"));
            Assert.Equal (date, RuleSetDataContainerHelper.GetValueAsDateTime (date));
            Assert.Equal (date, RuleSetDataContainerHelper.GetValueAsDateTime ("2026-03-04 05:06:07"));
        }

        [Fact]
        public void CountRowsLeavesOutDeletedRows ()
        {
            var table = new DataTable ();
            table.Columns.Add ("Code");
            table.Rows.Add ("A");
            table.Rows.Add ("B");
            table.Rows.Add ("C");
            table.AcceptChanges ();
            // After AcceptChanges the deleted row stays in Rows, marked Deleted. Rows therefore
            // holds four rows (A, B, C, D) while the expected count is three.
            table.Rows[1].Delete ();
            table.Rows.Add ("D");

            Assert.Equal (3, table.CountRows ());
        }
    }
}
