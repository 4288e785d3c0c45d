/*
 * Defines a filter that reduces an array of graph points to a list for a view of Width by Height.
 * Each Filter form accepts an X range, given either as DateTime or as long, and can also take a
 * min and max value. Every synchronous overload has a Task-returning async twin.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Jalmenex.Base.Graph
{
    public interface IGraphPointFilter
    {
        int Width { get; }
        int Height { get; }
        int RetainDeletedPointCount { get; }
        /// <summary>
        /// The DateTime overloads give the X range as dates, while the long overloads use the same
        /// type as IGraphPoint.X.
        /// </summary>
        IList<IGraphPoint> Filter(IGraphPoint[] points, DateTime startDate, DateTime endDate);
        IList<IGraphPoint> Filter(IGraphPoint[] points, long startDate, long endDate);
        Task<IList<IGraphPoint>> FilterAsync(IGraphPoint[] points, DateTime startDate, DateTime endDate);
        Task<IList<IGraphPoint>> FilterAsync(IGraphPoint[] points, long startDate, long endDate);
        /// <summary>
        /// These overloads add a value range, given as minValue and maxValue, next to the X range.
        /// </summary>
        IList<IGraphPoint> Filter(IGraphPoint[] points, DateTime startDate, DateTime endDate, double minValue, double maxValue);
        IList<IGraphPoint> Filter(IGraphPoint[] points, long startDate, long endDate, double minValue, double maxValue);
        Task<IList<IGraphPoint>> FilterAsync(IGraphPoint[] points, DateTime startDate, DateTime endDate, double minValue, double maxValue);
        Task<IList<IGraphPoint>> FilterAsync(IGraphPoint[] points, long startDate, long endDate, double minValue, double maxValue);
    }
}
