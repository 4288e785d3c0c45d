using System;
using System.Collections.Generic;
using modernFVC.ViewModels;
using OxyPlot;
using OxyPlot.Axes;
using Xunit;

namespace ModernFVC.Tests
{
    public class ChartRecordTests
    {
        [Fact]
        public void RecordHasOneRowPerMomentInTimeOrder()
        {
            var t0 = new DateTime(2026, 1, 1, 12, 0, 0);
            DataPoint P(DateTime t, double v) => new DataPoint(DateTimeAxis.ToDouble(t), v);

            var text = ChartRecord.Text(new[] { "Частота", "Ток" },
                new IList<DataPoint>[] { new[] { P(t0.AddSeconds(1), 50), P(t0, 49) }, new[] { P(t0.AddSeconds(1), 3) } });

            Assert.Equal("Время\tЧастота\tТок\r\n12:00:00\t49\t0\r\n12:00:01\t50\t3", text);
        }
    }
}
