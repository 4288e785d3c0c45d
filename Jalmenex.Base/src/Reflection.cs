/*
 * Thin wrappers over .NET reflection that create objects, parse enum values, read and write public
 * fields and call public methods by name; a failed lookup ends in an exception, not a null result.
 */
using System;

namespace Jalmenex.Base
{
    public class Reflection
    {
        /// <summary>
        ///     Create an instnce from any class name
        ///     Uses default constructor.
        /// </summary>
        public static object NewInstance(String className)
        {
            return NewInstance(className, new Type[0], new object[0]);
        }

        /// <summary>
        ///     Create an instance from any class name
        ///     Manual control over constructor parameters
        /// </summary>
        public static object NewInstance(String className, Type[] parameterClasses, object[] parameterValues)
        {
            // Type.GetType needs an assembly-qualified name for types outside the calling assembly
            // and the core library; an unknown name or no matching public constructor yields null,
            // and the chained call throws NullReferenceException.
            return Type.GetType(className).GetConstructor(parameterClasses).Invoke(parameterValues);
        }

        public static object GetEnumValue(String enumClassName, String enumValue)
        {
            return Enum.Parse(Type.GetType(enumClassName), enumValue);
        }

        public static void SetField(Object obj, String fieldName, Object value)
        {
            obj.GetType().GetField(fieldName).SetValue(obj, value);
        }

        public static T GetField<T>(Object obj, String fieldName)
        {
            // For value-type fields T must match the field's exact type, since unboxing to another
            // type throws.
            return (T)obj.GetType().GetField(fieldName).GetValue(obj);
        }

        public static object CallMethod(Object obj, String methodName, String[] parameterTypes, Object[] parameterValues)
        {
            var count = parameterTypes.Length;
            var parameterClasses = new Type[count];
            for (var i = 0; i < count; i++)
            {
                // An unresolved type name leaves null in the array, and GetMethod then throws.
                parameterClasses[i] = Type.GetType(parameterTypes[i]);
            }

            return obj.GetType().GetMethod(methodName, parameterClasses).Invoke(obj, parameterValues);
        }
    }
}
