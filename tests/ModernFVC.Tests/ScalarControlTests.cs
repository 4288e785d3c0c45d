/*
 * Checks that UfCurve.Write and UfCurve.Read map each curve point to one voltage register and one
 * frequency register, both indexed by the point's Index, and that reading those registers back
 * rebuilds the same points. The test first writes into a dictionary and then reads out of it.
 */
using System.Collections.Generic;
using System.Linq;
using modernFVC.ViewModels;
using Xunit;

namespace ModernFVC.Tests
{
    public class ScalarControlTests
    {
        [Fact]
        public void PointsGoToVoltageAndFrequencyRegistersByIndexAndBack()
        {
            // Each point gets distinct values: point i has voltage 40*i and frequency 10*i. For
            // point 5 these are 200 and 50, which the asserts below expect.
            var points = Enumerable.Range(0, UfCurve.PointCount).Select(i => new UfPoint { Index = i, Voltage = (ushort)(40 * i), Frequency = (ushort)(10 * i) }).ToArray();
            // Dictionary.Add throws on a repeated key. Reaching the count check therefore also
            // proves that no (register, index) pair is written twice.
            var registers = new Dictionary<(ushort, byte), ushort>();

            UfCurve.Write(points, (register, index, value) => registers.Add((register, index), value));
            Assert.Equal(12, registers.Count);
            Assert.Equal(200, registers[(1549, 5)]);
            Assert.Equal(50, registers[(1559, 5)]);

            var read = Enumerable.Range(0, UfCurve.PointCount).Select(i => new UfPoint { Index = i }).ToArray();
            UfCurve.Read(read, (register, index) => registers[(register, index)]);
            Assert.Equal(points.Select(p => (p.Voltage, p.Frequency)), read.Select(p => (p.Voltage, p.Frequency)));
        }
    }
}
