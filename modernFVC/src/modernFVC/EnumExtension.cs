/*
 * Two extension methods for walking tree-shaped data. Flatten replaces each element that has a
 * non-empty child sequence by the leaves found under it, recursing to any depth, and drops null
 * leaves. Visit lazily yields every descendant of a root in depth-first pre-order, and can stop
 * descending below nodes that match a stop condition.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;

namespace modernFVC
{
    public static class EnumExtension
    {
        public static IEnumerable<T> Flatten<T, R>(this IEnumerable<T> source, Func<T, R> recursion)
            where R : IEnumerable<T>
        {
            // The child selector is called up to three times per element, so it should be cheap
            // and return the same children each time. Parents themselves are never yielded: for A
            // with children B and C, where C has child D, the result is B, D.
            return source.SelectMany((T x) => recursion.Invoke(x) != null && recursion.Invoke(x).Any()
                    ? Flatten(recursion.Invoke(x), recursion)
                    : new[] { x })
                .Where((T x) => x != null);
        }

        public static IEnumerable<T> Visit<T>(this T baseObject, Func<T, IEnumerable<T>> visitFunction,
            Func<T, bool> stopCondition = null)
        {
            if (baseObject == null)
            {
                throw new ArgumentNullException("baseObject");
            }

            if (visitFunction == null)
            {
                throw new ArgumentNullException("visitFunction");
            }

            // A node matching the stop condition is still yielded by its parent's loop; only its
            // own children are skipped.
            if (stopCondition == null || !stopCondition(baseObject))
            {
                foreach (var child in visitFunction(baseObject))
                {
                    yield return child;
                    foreach (var x in child.Visit(visitFunction, stopCondition))
                    {
                        yield return x;
                    }
                }
            }
        }
    }
}
