/*
 * Runs named rule sets in array order against one data container. For each name it loads the rule
 * set through LoadRuleSet and builds a new instance of the repository definition type. It fills
 * that instance's containers, validates the rules against the type and executes them, then
 * disposes the instance when it is IDisposable. The results combine by OR: if any rule set sets
 * AbortAction, the call returns true. Every set in a call shares one custom dictionary, so a value
 * written by an earlier set can be read by a later one.
 */
using System;
using System.Collections.Generic;
using System.Workflow.Activities;
using System.Workflow.Activities.Rules;
using System.Workflow.Activities.Rules.Design;
using Velneto.RISr2.Lib.LogWriter;
using RulesEngineCommon;

namespace Qualerex.RulesEngine
{
    public class RuleSetExecutionWorker<TDataSetContainer>
    {
        protected Type _ruleRepositoryDefinition;
        protected IRuleSetSerializer _ruleSerializer;
        /// <summary>
        /// When set, a failed rule set is logged and handed here and the loop goes on. When null,
        /// the first failure is rethrown as a RuleSetException and later sets do not run.
        /// </summary>
        public Action<string, Exception> OnExecuteRuleSetException;

        public RuleSetExecutionWorker (Type repositoryDefinition, IRuleSetSerializer serializer)
        {
            _ruleRepositoryDefinition = repositoryDefinition;
            _ruleSerializer = serializer;
        }

        /// <summary>
        /// Null or empty names are skipped. With three sets where only the second sets AbortAction,
        /// the result is true and the third still runs.
        /// </summary>
        public bool ExecuteRuleSets (string[] ruleSetNames, TDataSetContainer dataContainer, Dictionary<string, object> customContainer)
        {
            bool abortActionFlag = false;
            string logCategory = "RIS.RulesEngine";

            foreach (var ruleSetName in ruleSetNames) {
                if (!string.IsNullOrEmpty (ruleSetName)) {
                    try {
                        LogManager.Info (logCategory, string.Format ("ExecuteRuleSet '{0}' started", ruleSetName));
                        if (ExecuteRuleSet (ruleSetName, dataContainer, customContainer)) {
                            abortActionFlag = true;
                            LogManager.Info (logCategory, string.Format ("ExecuteRuleSet '{0}' sets abort RIS action indicator to TRUE", ruleSetName));
                        }
                        LogManager.Info (logCategory, string.Format ("ExecuteRuleSet '{0}' finished", ruleSetName));
                    } catch (Exception ex) {
                        LogManager.Error (logCategory, string.Format ("ExecuteRuleSet '{0}' failed", ruleSetName), ex);
                        if (OnExecuteRuleSetException != null) {
                            LogManager.Error (logCategory, string.Format ("ExecuteRuleSet '{0}' custom exception handler invoked", ruleSetName));
                            OnExecuteRuleSetException (ruleSetName, ex);
                        } else {
                            throw new RuleSetException (string.Format ("ExecuteRuleSet '{0}' failed", ruleSetName), ex);
                        }
                    }
                }
            }
            return abortActionFlag;
        }

        /// <summary>
        /// Makes a new dictionary on each call, so custom values never carry over between separate
        /// calls.
        /// </summary>
        public bool ExecuteRuleSets (string[] ruleSetNames, TDataSetContainer dataContainer)
        {
            Dictionary<string, object> customContainer = new Dictionary<string, object> ();
            return ExecuteRuleSets (ruleSetNames, dataContainer, customContainer);
        }

        protected bool ExecuteRuleSet (string ruleSetName, TDataSetContainer dataContainer, Dictionary<string, object> customContainer)
        {
            if (string.IsNullOrEmpty (ruleSetName)) return false;
            RuleSet ruleSet = LoadRuleSet (ruleSetName);
            return ExecuteRuleSet (ruleSet, dataContainer, customContainer);
        }

        protected bool ExecuteRuleSet (RuleSet ruleSet, TDataSetContainer dataContainer, Dictionary<string, object> customContainer)
        {
            IRuleSetRepositoryDefinition<TDataSetContainer> ruleDefinition = null;

            try {
                // Instantiate the interface - the user supplies the implementation
                ruleDefinition = (IRuleSetRepositoryDefinition<TDataSetContainer>)Activator.CreateInstance (_ruleRepositoryDefinition);

                // Set the data contatner of the repository
                ruleDefinition.DataContainer = dataContainer;
                ruleDefinition.CustomContainer = customContainer;

                // Create the validation object
                RuleValidation ruleValidation = new RuleValidation (_ruleRepositoryDefinition, null);
                validateRuleSet (ruleSet, ruleValidation);

                // Create the rule execution object
                RuleExecution ruleExecution = new RuleExecution (ruleValidation, ruleDefinition);

                // Execute the rule set
                ruleSet.Execute (ruleExecution);
                // The finally block disposes the instance after this value is read, whether
                // execution returned or threw.
                return ruleDefinition.AbortAction;
            } finally {
                var disposable = ruleDefinition as IDisposable;
                if (disposable != null) {
                    disposable.Dispose ();
                }
            }
        }

        /// <summary>
        /// Virtual, so a subclass can supply rule sets from another source; exceptions raised here
        /// reach the catch in ExecuteRuleSets.
        /// </summary>
        protected virtual RuleSet LoadRuleSet (string ruleSetName)
        {
            RuleSet ruleSet = _ruleSerializer.LoadRuleSet (ruleSetName);
            return ruleSet;
        }
        
        private void validateRuleSet (RuleSet ruleSet, RuleValidation validation)
        {
            // Validate - throw an exception otherwise the error will be lost
            if (!ruleSet.Validate (validation)) {
                // Puts each validation error on its own line, so the thrown message lists all of
                // them and not only the first.
                string errors = "";
                foreach (var error in validation.Errors) {
                    errors += error.ErrorText + Environment.NewLine;
                }
                throw new ApplicationException (errors);
            }
        }
    }
}
