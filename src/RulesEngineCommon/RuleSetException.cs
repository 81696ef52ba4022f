/*
 * Marks failures to load or run a rule set; the protected constructor restores an instance from
 * serialized data, as the Serializable attribute needs.
 */
using System;
using System.Runtime.Serialization;

namespace RulesEngineCommon
{
    [Serializable]
    public class RuleSetException : ApplicationException
    {
        public RuleSetException()
        {
        }

        public RuleSetException(string message) : base(message)
        {
        }

        public RuleSetException(string message, Exception inner) : base(message, inner)
        {
        }

        protected RuleSetException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
