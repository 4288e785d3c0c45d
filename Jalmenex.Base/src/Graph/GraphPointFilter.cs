/*
 * Thins a time-ordered series of graph points for drawing on a pixel area of given width and
 * height. Each Filter first collapses runs of equal Y values, keeping each run's first and ending
 * points plus a thinned selection of its other points, then merges points lying within one pixel
 * horizontally, keeping the extreme Y values of each merged group in X order. The X span comes
 * from the start and end arguments, the Y span from the points' own range or from caller-given
 * bounds. The async overloads run the same work on the thread pool.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Jalmenex.Base.Extensions;

namespace Jalmenex.Base.Graph
{
    public class GraphPointFilter : IGraphPointFilter
    {
        /// <summary>
        /// Drawing area in pixels; the X and Y spans are divided by these to get how much one pixel
        /// covers.
        /// </summary>
        private double graphWidth = 1024;
        private double graphHeight = 768;
        /// <summary>
        /// Results with this many points or fewer after repeat removal skip smoothing, in the
        /// bounded overloads only.
        /// </summary>
        private int minPointCount = 0;

        public int Width => (int) graphWidth;
        public int Height => (int) graphHeight;
        public int RetainDeletedPointCount { get; }

        public GraphPointFilter(int retainDeletedPointCount = 3, double graphWidth = 1024, double graphHeight = 768,
            int minPointCount = 0)
        {
            RetainDeletedPointCount = retainDeletedPointCount;
            // Negative counts are clamped to 0, which turns off keeping any collapsed points of a
            // flat run.
            if (RetainDeletedPointCount < 0)
            {
                RetainDeletedPointCount = 0;
            }

            this.graphWidth = graphWidth;
            this.graphHeight = graphHeight;
            this.minPointCount = minPointCount;
        }

        public IList<IGraphPoint> Filter(IGraphPoint[] points, DateTime startDate, DateTime endDate)
        {
            return Filter(points, startDate.Ticks, endDate.Ticks);
        }

        public IList<IGraphPoint> Filter(IGraphPoint[] points, long startDate, long endDate)
        {
            // Checked first because Min and Max throw on an empty sequence.
            if (!points.Any())
            {
                return points.ToList();
            }

            var minValue = points.Min(it => it.Y);
            var maxValue = points.Max(it => it.Y);
            var validValues = RemoveRepeatParamValues(points);
            // The X span is in ticks when called through the DateTime overload; the Y span is the
            // data's own range, so a flat series gives 0.
            return SmoothParamValues(endDate - startDate, maxValue - minValue, validValues);
        }

        public async Task<IList<IGraphPoint>> FilterAsync(
            IGraphPoint[] points, DateTime startDate, DateTime endDate)
        {
            return await FilterAsync(points, startDate.Ticks, endDate.Ticks);
        }

        public async Task<IList<IGraphPoint>> FilterAsync(IGraphPoint[] points,
            long startDate, long endDate)
        {
            // Runs the synchronous filter on a thread-pool thread and returns its list.
            return await Task.Run(() => Filter(points, startDate, endDate));
        }

        public IList<IGraphPoint> Filter(IGraphPoint[] points, DateTime startDate, DateTime endDate, double minValue,
            double maxValue)
        {
            return Filter(points, startDate.Ticks, endDate.Ticks, minValue, maxValue);
        }

        public IList<IGraphPoint> Filter(IGraphPoint[] points, long startDate, long endDate, double minValue,
            double maxValue)
        {
            if (!points.Any())
            {
                return points.ToList();
            }

            var validValues = RemoveRepeatParamValues(points);
            // With the default of 0 this never triggers, because repeat removal always leaves at
            // least one point.
            if (validValues.Count <= minPointCount)
            {
                return validValues;
            }

            // Caller bounds fix the Y span, so the same pixel scale applies across calls whatever
            // each series' own range.
            return SmoothParamValues(endDate - startDate, maxValue - minValue, validValues);
        }

        public async Task<IList<IGraphPoint>> FilterAsync(IGraphPoint[] points,
            DateTime startDate, DateTime endDate,
            double minValue, double maxValue)
        {
            return await FilterAsync(points, startDate.Ticks, endDate.Ticks, minValue, maxValue);
        }

        public async Task<IList<IGraphPoint>> FilterAsync(IGraphPoint[] points,
            long startDate, long endDate,
            double minValue, double maxValue)
        {
            return await Task.Run(() => Filter(points, startDate, endDate, minValue, maxValue));
        }


        #region Private

        /** 数据平滑.
         * 
         * 1) 删除重复值.
         * 删除的时候需要保留特定数量的被删除点, 否则图形在变化较快的区域上将变形.
         * 
         * 例如轨迹值: Xxx_____x而不是Xxx??x或Xxx______x, 'x'是删除的值, 而'_'为保留的值.
         * 轨迹起止点需要从头至尾保留, 删除值需要足够间隔才删除, ''?'是允许但非必须保留的值.
         * 
         * 2) 图形是依附于一定大小像素区域上, 给定单位时长及闹钟值上下限, 每个像素点值对应的数据平场性是一定.
         * 以轨迹图为例: X轴上每个像素时间间隔为(结束时间-开始时间)/像素个数k, Y轴上每个像素值间隔为(闹钟上限-闹钟下限)/像素个数m.
         * 
         * 设定需要缩略的单位为: X轴为一个像素时间间隔n1(时间间隔不足时, 通过扩大值范围强制变更); Y轴为一个像素值m1.
         * X轴缩略时间阀值可为n1*k, Y轴缩略阈值可为|m1|/Y轴上像素间隔*m.
         * 
         * 对两点P1与P2, 如果P2在P1及Xn1处或P2与P1的 Y值间隔|m1|之内, 那么P2可以被缩略.
         * 
         * 去掉点后需要保留的被删除点按需要保留.
         * 
         * 删除数据是全局统一的, 不应跟Ｘ坐标绑定.
         * */

        private IList<IGraphPoint> RemoveRepeatParamValues(IGraphPoint[] validValues)
        {
            int validValuesCount = validValues.Count();
            // Series this short are returned unchanged; e.g. with the default of 3, five points or
            // fewer are never thinned.
            if (validValuesCount <= 2 + RetainDeletedPointCount)
            {
                return validValues.ToList();
            }

            List<IGraphPoint> graphValues = new List<IGraphPoint>();
            List<IGraphPoint> deleteValidValues = new List<IGraphPoint>();
            // First point of the current run of equal Y values; runs are measured from it.
            IGraphPoint lastValidValue = null;
            // Whole X range of the input, used to judge whether a run is short relative to the
            // series.
            var rangeX = validValues.Last().X - validValues.First().X;
            for (int index = 0; index < validValuesCount; index++)
            {
                IGraphPoint gp = validValues[index];
                if (null == lastValidValue)
                {
                    lastValidValue = gp;
                    graphValues.Add(gp);
                }
                else if (lastValidValue.Y.IsEqual(gp.Y))
                {
                    // gp repeats the run's Y and is kept only where it ends the run, either as the
                    // series' last point or before a point with a different Y.
                    int nextIndex = index + 1;
                    if (nextIndex >= validValuesCount)
                    {
                        //直线端点
                        if (deleteValidValues.Any())
                        {
                            var deleteRangeX = gp.X - lastValidValue.X;
                            // The run's X length decides, inside RetainDeletedPoint, how many
                            // queued points are kept.
                            RetainDeletedPoint(deleteValidValues, rangeX, deleteRangeX, graphValues);
                        }

                        graphValues.Add(gp);
                    }
                    else
                    {
                        IGraphPoint nextValue = validValues[nextIndex];
                        // Middle of a run: gp itself is dropped and the following point is queued
                        // as a retention candidate, unless retention is off.
                        if (nextValue.Y.IsEqual(lastValidValue.Y))
                        {
                            if (RetainDeletedPointCount > 0)
                            {
                                deleteValidValues.Add(nextValue);
                            }
                        }
                        else
                        {
                            if (deleteValidValues.Any())
                            {
                                // Run length is measured up to the first point with a new Y.
                                var deleteRangeX = nextValue.X - lastValidValue.X;
                                RetainDeletedPoint(deleteValidValues, rangeX, deleteRangeX, graphValues);
                            }

                            graphValues.Add(gp);
                        }
                    }
                }
                else
                {
                    // A change in Y starts a new run at gp.
                    lastValidValue = gp;
                    graphValues.Add(gp);
                }
            }

            return graphValues;
        }

        /// <summary>
        /// 权衡是否保留过滤掉的点
        /// </summary>
        /// <param name="deleteValidValues">被过滤掉的点集合</param>
        /// <param name="rangeTime"></param>
        /// <param name="deleteRangeTime"></param>
        /// <param name="optValidValues"> 输出保留的点集合</param>
        private void RetainDeletedPoint(IList<IGraphPoint> deleteValidValues, long rangeTime, long deleteRangeTime,
            List<IGraphPoint> optValidValues)
        {
            //4个像素为一窗口, 至多保留三个点
            int skip = RetainDeletedPointCount + 1; //每几个点保留一个
            // Runs covering a quarter or less of the total X range keep half as many points; e.g.
            // with 3 retained points skip is 4, halved to 2.
            if (4 * deleteRangeTime <= rangeTime)
            {
                //水平距离比较近, 采用二分之一
                skip = skip / 2;
            }

            int count = deleteValidValues.Count;
            // Fewer candidates than skip are all kept; otherwise skip - 1 are taken at evenly
            // spaced indexes, e.g. 8 candidates with skip 4 give indexes 1, 3 and 5.
            if (count < skip)
            {
                optValidValues.AddRange(deleteValidValues);
            }
            else
            {
                for (int i = 1; i < skip; i++)
                {
                    optValidValues.Add(deleteValidValues[i * count / skip - 1]);
                }
            }

            deleteValidValues.Clear();
        }

        private IList<IGraphPoint> SmoothParamValues(double spanX, double spanY, IList<IGraphPoint> validValues)
        {
            int validValuesCount = validValues.Count;
            if (validValuesCount < 3)
            {
                return validValues;
            }

            // Units per pixel rounded to whole numbers; e.g. 10,240,000 ticks over 1024 pixels
            // gives 10,000, and a Y span under half the height gives 0, so only identical Y values
            // count as one pixel.
            long rangeX = (long) Math.Round(spanX / graphWidth);
            long rangeY = (long) Math.Round(spanY / graphHeight);
            List<IGraphPoint> graphValues = new List<IGraphPoint>();
            IGraphPoint lastValidValue = null;
            List<IGraphPoint> deleteValidValues = new List<IGraphPoint>();
            for (int i = 0; i < validValuesCount; i++)
            {
                IGraphPoint gp = validValues[i];
                if (null == lastValidValue)
                {
                    lastValidValue = gp;
                    graphValues.Add(gp);
                }
                else
                {
                    int nextIndex = i + 1;
                    if (nextIndex >= validValuesCount)
                    {
                        // The point reached at the last index is kept and ends the scan.
                        graphValues.Add(gp);
                        return graphValues;
                    }

                    // gp lies less than one pixel right of the reference, so the points after it
                    // that are within one pixel of gp are gathered with it into a group.
                    if ((gp.X - lastValidValue.X) < rangeX)
                    {
                        //搜集重复值
                        int j;
                        for (j = nextIndex; j < validValuesCount; j++)
                        {
                            IGraphPoint valueItem = validValues[j];
                            if (valueItem.X - gp.X >= rangeX)
                            {
                                break;
                            }

                            deleteValidValues.Add(valueItem);
                        }

                        if (deleteValidValues.Any())
                        {
                            deleteValidValues.Insert(0, gp);
                            // The group's last point becomes the reference and the loop resumes at
                            // j, the first point a pixel or more past gp; if j reached the end,
                            // the scan stops without the separate last-point step.
                            lastValidValue = deleteValidValues.Last();
                            i = j - 1;
                            RetainDeletedPoint(deleteValidValues, graphValues, rangeY);
                            continue;
                        }
                        else
                        {
                            //值变化特别收敛，取消
                            if (IsTwoPointInOnePoint(gp.Y ,lastValidValue.Y , rangeY))
                            {
                                // A lone near point whose Y is also within one pixel of the
                                // reference is dropped, and the reference stays.
                                continue;
                            }
                        }
                    }

                    // Points a pixel or more apart, or close in X but distinct in Y, are kept and
                    // become the reference.
                    lastValidValue = gp;
                    graphValues.Add(gp);
                }
            }

            return graphValues;
        }

        private void RetainDeletedPoint(List<IGraphPoint> deleteValidValues, List<IGraphPoint> optValidValues,
            long rangeY)
        {
            if (!deleteValidValues.Any())
            {
                return;
            }

            int deletedCount = deleteValidValues.Count;
            // One point is kept as is; two points, or retention turned off, keep only the last
            // one.
            if (deletedCount == 1)
            {
                optValidValues.Add(deleteValidValues.First());
                deleteValidValues.Clear();
                return;
            }

            if (deletedCount == 2 || 0 == RetainDeletedPointCount)
            {
                optValidValues.Add(deleteValidValues.Last());
                deleteValidValues.Clear();
                return;
            }

            double minValue = Double.MaxValue;
            double maxValue = Double.MinValue;
            IGraphPoint maxGraphPoint = null, minGraphPoint = null;
            // Strict comparisons keep the first occurrence of the minimum and of the maximum Y.
            foreach (var vi in deleteValidValues)
            {
                if (vi.Y > maxValue)
                {
                    maxValue = vi.Y;
                    maxGraphPoint = vi;
                }

                if (vi.Y < minValue)
                {
                    minValue = vi.Y;
                    minGraphPoint = vi;
                }
            }

            //图形不能向回走: 不能先输出后面点才输出先前面点
            if (minGraphPoint.X < maxGraphPoint.X)
            {
                // The extreme that comes first in X is emitted first, and the second only if their
                // Y values are more than one pixel apart; e.g. Y 2 then 9 with rangeY 1 yields
                // both.
                optValidValues.Add(minGraphPoint);
                if (!IsTwoPointInOnePoint(minGraphPoint.Y, maxGraphPoint.Y, rangeY))
                {
                    optValidValues.Add(maxGraphPoint);
                }
            }
            else if (minGraphPoint.X > maxGraphPoint.X)
            {
                optValidValues.Add(maxGraphPoint);
                if (!IsTwoPointInOnePoint(minGraphPoint.Y, maxGraphPoint.Y, rangeY))
                {
                    optValidValues.Add(minGraphPoint);
                }
            }
            else
            {
                // Equal X, including min and max being the same point when all Y are equal, falls
                // back to list order; a shared point is emitted once because its Y difference is
                // 0.
                int maxValuePos = deleteValidValues.IndexOf(maxGraphPoint);
                int minValuePos = deleteValidValues.IndexOf(minGraphPoint);
                if (minValuePos < maxValuePos)
                {
                    optValidValues.Add(minGraphPoint);
                    if (!IsTwoPointInOnePoint(minGraphPoint.Y, maxGraphPoint.Y, rangeY))
                    {
                        optValidValues.Add(maxGraphPoint);
                    }
                }
                else
                {
                    optValidValues.Add(maxGraphPoint);
                    if (!IsTwoPointInOnePoint(minGraphPoint.Y, maxGraphPoint.Y, rangeY))
                    {
                        optValidValues.Add(minGraphPoint);
                    }
                }
            }

            deleteValidValues.Clear();
        }

        private bool IsTwoPointInOnePoint(double v1, double v2, long range)
        {
            // Inclusive, so a difference exactly equal to the range counts as the same pixel.
            return Math.Abs(v2 - v1) <= range;
        }

        #endregion
    }
}
