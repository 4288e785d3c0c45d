/*
 * A point with an integer X and a double Y that can be compared for equality with other points.
 */
using System;

namespace Jalmenex.Base.Graph
{
    public interface IGraphPoint : IEquatable<IGraphPoint>
    {
        long X { get; }
        double Y { get; }
    }
}
