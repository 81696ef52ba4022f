// Stand-in for the rules engine of .NET Framework 3.x (System.Workflow.Activities.Rules), which Mono
// ships without types and no registry serves: only the members that the library, its example and
// its tests call. Rule text is parsed and run by the served package DynamicExpresso.Core.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Workflow.ComponentModel.Compiler;
using DynamicExpresso;

namespace System.Workflow.ComponentModel.Compiler
{
    /// <summary>
    /// Resolves the types that rule text names; the rules engine passes null for it.
    /// </summary>
    public interface ITypeProvider
    {
    }

    public class ValidationError
    {
        public ValidationError (string errorText)
        {
            ErrorText = errorText;
        }

        public string ErrorText { get; private set; }
    }
}

namespace System.Workflow.Activities.Rules
{
    /// <summary>
    /// One rule: a condition in rule text and the actions that run, in order, when it is true.
    /// </summary>
    public class Rule
    {
        public Rule ()
        {
            ThenActions = new List<string> ();
        }

        public string Name { get; set; }
        public string Condition { get; set; }
        public List<string> ThenActions { get; private set; }

        /// <summary>
        /// Turns the word forms that the editor writes (and, or, a single =) into C# operators,
        /// leaving string and character literals as they are.
        /// </summary>
        internal static string ConditionExpression (string condition)
        {
            return Regex.Replace (condition ?? "", "\"(?:\\\\.|[^\"\\\\])*\"|'(?:\\\\.|[^'\\\\])*'|\\b(and|or)\\b|(?<![=!<>])=(?![=>])", match => {
                if (match.Value == "=") return "==";
                if (match.Value == "and") return "&&";
                if (match.Value == "or") return "||";
                return match.Value;
            });
        }
    }

    /// <summary>
    /// An ordered list of rules, checked against a type and run against an instance of it.
    /// </summary>
    public class RuleSet
    {
        public RuleSet ()
        {
            Rules = new List<Rule> ();
        }

        public List<Rule> Rules { get; private set; }

        /// <summary>
        /// Parses every condition (it must be bool) and action without running them; each failure
        /// adds one error that names the rule.
        /// </summary>
        public bool Validate (RuleValidation validation)
        {
            Interpreter interpreter = validation.CreateInterpreter (null);
            foreach (Rule rule in Rules) {
                Check (validation, rule, () => interpreter.Parse (Rule.ConditionExpression (rule.Condition), typeof (bool)));
                foreach (string action in rule.ThenActions) {
                    Check (validation, rule, () => interpreter.Parse (action));
                }
            }
            return validation.Errors.Count == 0;
        }

        /// <summary>
        /// Takes the rules in list order and runs a rule's actions when its condition is true.
        /// </summary>
        public void Execute (RuleExecution ruleExecution)
        {
            Interpreter interpreter = ruleExecution.Validation.CreateInterpreter (ruleExecution.ThisObject);
            foreach (Rule rule in Rules) {
                if ((bool)interpreter.Eval (Rule.ConditionExpression (rule.Condition))) {
                    foreach (string action in rule.ThenActions) {
                        interpreter.Eval (action);
                    }
                }
            }
        }

        internal RuleSet Copy ()
        {
            RuleSet copy = new RuleSet ();
            foreach (Rule rule in Rules) {
                Rule ruleCopy = new Rule { Name = rule.Name, Condition = rule.Condition };
                ruleCopy.ThenActions.AddRange (rule.ThenActions);
                copy.Rules.Add (ruleCopy);
            }
            return copy;
        }

        private static void Check (RuleValidation validation, Rule rule, Action parse)
        {
            try {
                parse ();
            } catch (Exception ex) {
                validation.Errors.Add (new ValidationError (string.Format ("Rule '{0}': {1}", rule.Name, ex.Message)));
            }
        }
    }

    /// <summary>
    /// The type that rule text is written against, and the errors that validation found.
    /// </summary>
    public class RuleValidation
    {
        private readonly Type thisType;
        private readonly List<Type> extensionTypes;

        /// <summary>
        /// Finds once the static classes with extension methods in the type's assembly and the
        /// assemblies it references (the framework's own left out), for rule text to call.
        /// </summary>
        public RuleValidation (Type thisType, ITypeProvider typeProvider)
        {
            this.thisType = thisType;
            Errors = new List<ValidationError> ();
            IEnumerable<Assembly> assemblies = thisType.Assembly.GetReferencedAssemblies ().Select (Assembly.Load)
                .Where (assembly => !assembly.GlobalAssemblyCache && assembly != typeof (object).Assembly).Concat (new[] { thisType.Assembly });
            extensionTypes = assemblies.SelectMany (assembly => assembly.GetExportedTypes ())
                .Where (type => type.IsAbstract && type.IsSealed && type.IsDefined (typeof (ExtensionAttribute), false)).ToList ();
        }

        public List<ValidationError> Errors { get; private set; }

        /// <summary>
        /// An interpreter where this is the given instance, typed as the validation's type, and
        /// where the extension methods found for it can be called.
        /// </summary>
        internal Interpreter CreateInterpreter (object thisObject)
        {
            Interpreter interpreter = new Interpreter ().SetVariable ("this", thisObject, thisType);
            foreach (Type type in extensionTypes) {
                interpreter.Reference (type);
            }
            return interpreter;
        }
    }

    /// <summary>
    /// The instance that a validated rule set runs against.
    /// </summary>
    public class RuleExecution
    {
        public RuleExecution (RuleValidation validation, object thisObject)
        {
            Validation = validation;
            ThisObject = thisObject;
        }

        public RuleValidation Validation { get; private set; }
        public object ThisObject { get; private set; }
    }
}
