/*
 * Defines the object that rule conditions run against. It carries the data container, a shared
 * custom dictionary and an abort flag, plus value converters and lookup tables.
 * RuleSetExecutionWorker creates one for each rule set and returns its AbortAction.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace Qualerex.RulesEngine
{
    public interface IRuleSetRepositoryDefinition<TDataSetContainer>
    {
        bool AbortAction { get; set; }
        TDataSetContainer DataContainer { get; set; }
        Dictionary<string, object> CustomContainer { get; set; }


        decimal? GetValueAsNumber (object data);

        string GetValueAsString (object data);


        DateTime? GetValueAsDateTime (object data);


        DataTable LookupTable (string lookupSet);

        DataTable LookupTable (string lookupSet, string tableName);

        ISearchInLookupTables SearchInLookupTables { get; }
    }
}
