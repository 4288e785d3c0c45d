/*
 * Holds an immutable point with a whole-number X and a real-valued Y, and gives GraphPoint
 * value-style equality through Equals and the == and != operators.
 */
using Jalmenex.Base.Extensions;
using System;

namespace Jalmenex.Base.Graph
{
    public class GraphPoint : IGraphPoint, IEquatable<IGraphPoint>
    {
        public long X { get; }
        public double Y { get; }

        public GraphPoint(long x, double y)
        {
            X = x;
            Y = y;
        }

        public bool Equals(IGraphPoint data)
        {
            if (data == null)
            {
                return false;
            }
            // X must match exactly, while Y is compared through IsEqual with the DOUBLE_THRESHOLD
            // (1e-07) tolerance rather than exact equality.
            return X == data.X && (Y.IsEqual(data.Y, DoubleExtension.DOUBLE_THRESHOLD));
        }

        /// <summary>
        /// Two null operands count as equal, and a null left operand is unequal to anything else; a
        /// null right operand reaches Equals, which returns false.
        /// </summary>
        public static bool operator ==(GraphPoint p1, GraphPoint p2)
        {
            if (ReferenceEquals(p1, null) && ReferenceEquals(p2, null))
            {
                return true;
            }
            if (ReferenceEquals(p1, null))
            {
                return false;
            }
            return p1.Equals(p2);
        }

        public static bool operator !=(GraphPoint p1, GraphPoint p2)
        {
            return !(p1 == p2);
        }
    }
}
