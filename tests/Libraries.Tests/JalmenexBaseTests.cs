/*
 * Covers small helpers from Jalmenex.Base. Result<T> carries either data or an error code and
 * message. Numbers and dates are formatted independently of culture. Stream extensions save and
 * read from fixed offsets whatever the current position. GraphPointFilter thins graph points by
 * dropping the inner points of flat runs and merging points that fall on the same pixel.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Jalmenex.Base;
using Jalmenex.Base.Extensions;
using Jalmenex.Base.Graph;
using Xunit;

namespace Libraries.Tests
{
    public class JalmenexBaseTests
    {
        [Fact]
        public void ResultsCarrySuccessOrErrorAndConvert()
        {
            var ok = new Result<string>("data");
            var failed = new Result<string>(7, "нет связи");
            // ConvertErrorResult moves the code and message of a failed result to a result of
            // another data type.
            var converted = Result<string>.ConvertErrorResult<int>(failed);

            Assert.False(ok.IsError);
            Assert.Equal("data", ok.Data);
            Assert.True(failed.IsError);
            Assert.Null(failed.Data);
            Assert.True(converted.IsError);
            Assert.Equal(7, converted.ErrorCode);
            Assert.Equal("нет связи", converted.Message);
        }

        [Fact]
        public void FormatsNumbersAndDatesWithoutCulture()
        {
            var day = new DateTime(2024, 3, 5, 14, 7, 9);

            // Two decimals are kept, so 3.14159 becomes 3.14. The date formats are day.month.year,
            // year.month.day when the flag is true, and year-month-day for file names, always with
            // these separators.
            Assert.Equal("3.14", 3.14159.ToPrecisionString(2));
            Assert.Equal("0.5", 0.5.ToInvariantString());
            Assert.Equal("05.03.2024", day.ToDateString());
            Assert.Equal("2024.03.05", day.ToDateString(true));
            Assert.Equal("2024-03-05", day.ToFileDateString());
        }

        [Fact]
        public void SavesWholeStreamToFileWhateverThePosition()
        {
            var file = Path.GetTempFileName();
            try
            {
                var stream = new MemoryStream(Encoding.ASCII.GetBytes("abcdef"));
                // With the position at 4 only "ef" remains, yet the whole "abcdef" is written, so
                // SaveFile starts from the beginning.
                stream.Position = 4;
                stream.SaveFile(file, FileMode.Create);
                Assert.Equal("abcdef", File.ReadAllText(file));
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void OffsetsReadAndWriteOnlyTheRest()
        {
            var stream = new MemoryStream();
            stream.WriteUTF8("xyabc", 2);
            Assert.Equal("abc", Encoding.UTF8.GetString(stream.ToArray()));
            // WriteUTF8 skipped the first two characters. After the write the position is at the
            // end, yet ReadBytes(1) returns "bc", so it reads from offset 1 of the content rather
            // than from the current position.
            Assert.Equal("bc", Encoding.UTF8.GetString(stream.ReadBytes(1)));
        }

        [Fact]
        public void FlatRunsCollapseToTheirEnds()
        {
            var points = new IGraphPoint[]
            {
                new GraphPoint(0, 1), new GraphPoint(1, 1), new GraphPoint(2, 1), new GraphPoint(3, 1), new GraphPoint(4, 5)
            };

            var result = new GraphPointFilter(0).Filter(points, 0L, 4L);

            // The points at 1 and 2 lie inside the flat run at y=1 and are dropped. The run's
            // ends, 0 and 3, and the rise at 4 stay.
            Assert.Equal(new long[] { 0, 3, 4 }, result.Select(p => p.X).ToArray());
        }

        [Fact]
        public void PointsWithinOnePixelAreMerged()
        {
            var points = Enumerable.Range(0, 4096).Select(i => (IGraphPoint) new GraphPoint(i, i % 2)).ToArray();

            var result = new GraphPointFilter(0, 1024, 768).Filter(points, 0L, 4095L, 0, 1);

            // 4096 points over 1024 gives four per column. The bounds allow at most two per column
            // and require the first and last X to survive.
            Assert.InRange(result.Count, 2, 2048);
            Assert.Equal(0, result.First().X);
            Assert.Equal(4095, result.Last().X);
        }
    }
}
