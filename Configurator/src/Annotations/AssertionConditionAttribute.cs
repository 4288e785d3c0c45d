/*
 * Parameter attribute that records which AssertionConditionType applies. The enum names four
 * conditions, true, false, null and not null, numbered 0 to 3.
 */
using System;
namespace Configurator.Annotations
{
    [AttributeUsage(AttributeTargets.Parameter)]
    public sealed class AssertionConditionAttribute : Attribute
    {
        public AssertionConditionAttribute(AssertionConditionType conditionType) => ConditionType = conditionType;
        public AssertionConditionType ConditionType { get; private set; }
    }

    public enum AssertionConditionType
    {
        IS_TRUE = 0,
        IS_FALSE = 1,
        IS_NULL = 2,
        IS_NOT_NULL = 3
    }
}
