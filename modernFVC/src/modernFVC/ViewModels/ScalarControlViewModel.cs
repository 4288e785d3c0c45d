/*
 * Backs the U/f page. Six UfPoint objects hold each curve point's voltage and frequency, and any
 * change to one of them rebuilds Curve for the chart. ReadData and WriteData open a feeder and
 * move the control principle, then all voltages, then all frequencies, through UfCurve, which
 * fixes the register numbers and order. Both report one progress step per curve value, show
 * exceptions in a message window and always release the feeder.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using Configurator;
using modernFVC.Views;
using OxyPlot;

namespace modernFVC.ViewModels
{
    /// <summary>
    /// Страница U/f: шесть точек характеристики (напряжение и частота) и включение скалярного
    /// управления. Читается и записывается кнопками главного окна.
    /// </summary>
    public class ScalarControlViewModel : BaseViewModel
    {
        private readonly Device cfg;

        /// <summary>
        /// Point i has Index i (0 to 5), which is also the parameter index used in both curve
        /// registers, so Read and Write always move six points.
        /// </summary>
        public UfPoint[] Points { get; } = Enumerable.Range(0, UfCurve.PointCount).Select(i => new UfPoint { Index = i }).ToArray();

        private List<DataPoint> curve = new List<DataPoint>();
        /// <summary>Точки графика в порядке полей, как их строит страница.</summary>
        public List<DataPoint> Curve
        {
            get => curve;
            private set
            {
                curve = value;
                OnPropertyChanged(nameof(Curve));
            }
        }

        private bool isScalarControl;
        /// <summary>Принцип управления двигателем (1-01): U/f, если отмечено.</summary>
        public bool IsScalarControl
        {
            get => isScalarControl;
            set
            {
                if (isScalarControl == value) return;
                isScalarControl = value;
                OnPropertyChanged(nameof(IsScalarControl));
            }
        }

        public ScalarControlViewModel(Device cfg, UiThread uiThread) : base(uiThread)
        {
            this.cfg = cfg;
            Title = "U/f";
            foreach (var point in Points)
                point.PropertyChanged += (s, e) => UpdateCurve();
        }

        private void UpdateCurve()
        {
            // Points are plotted with frequency on X and voltage on Y, in index order, not sorted
            // by frequency.
            Curve = Points.Select(p => new DataPoint(p.Frequency, p.Voltage)).ToList();
        }

        public void ReadData(SetupN setupNumber, IProgress<int> progress, CancellationToken token)
        {
            SetupNumber = setupNumber;
            var feeder = cfg.OpenFeeder();
            if (feeder == null) return;
            try
            {
                int step = 0;
                // Register 1-01 holds 0 for U/f, so any other value unchecks IsScalarControl.
                IsScalarControl = feeder.ReadByte(UfCurve.ControlPrincipleRegister) == 0;
                UfCurve.Read(Points, (register, index) =>
                {
                    // Progress counts curve values only: 1 to 12 for six points, voltages first.
                    // The 1-01 read is not counted.
                    progress?.Report(++step);
                    return feeder.ReadUInt16(register, index);
                });
            }
            catch (Exception ex)
            {
                MessageWindow.Show(ex.Message, "Ошибка");
            }
            finally
            {
                feeder.Uninit();
            }
        }

        /// <summary>
        /// Пишет через канал с разрешённой записью в EEPROM, как и окно U/f старой программы; при
        /// работающем приводе ничего не пишет.
        /// </summary>
        public void WriteData(SetupN setupNumber, IProgress<int> progress, CancellationToken token)
        {
            SetupNumber = setupNumber;
            var feeder = cfg.OpenFeederEnableEeprom();
            if (feeder == null) return;
            try
            {
                // When the helper reports a running drive, the method returns before any write,
                // and finally still releases the feeder.
                if (Views.m01.DeviceHelper.CheckAndHandleRunningState(cfg, feeder))
                    return;
                int step = 0;
                // The principle is written before the curve, as 0 for U/f and 1 otherwise. An
                // exception part-way stops the writes and is shown, and registers already written
                // keep their new values.
                feeder.WriteByte(UfCurve.ControlPrincipleRegister, (byte)(IsScalarControl ? 0 : 1));
                UfCurve.Write(Points, (register, index, value) =>
                {
                    progress?.Report(++step);
                    // The callback gives register, index, value, while WriteUInt16 takes the value
                    // before the index.
                    feeder.WriteUInt16(register, value, index);
                });
            }
            catch (Exception ex)
            {
                MessageWindow.Show(ex.Message, "Ошибка");
            }
            finally
            {
                feeder.Uninit();
            }
        }
    }

    /// <summary>Одна точка характеристики U/f в единицах регистров привода.</summary>
    public class UfPoint : INotifyPropertyChanged
    {
        public int Index { get; set; }

        private ushort frequency;
        public ushort Frequency
        {
            get => frequency;
            set
            {
                frequency = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Frequency)));
            }
        }

        private ushort voltage;
        public ushort Voltage
        {
            get => voltage;
            set
            {
                voltage = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Voltage)));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }

    /// <summary>
    /// Регистры характеристики U/f: напряжения точек в 1-55, частоты в 1-56, номер точки — индекс
    /// параметра; 1-01 — принцип управления (0 — U/f).
    /// </summary>
    public static class UfCurve
    {
        public const int PointCount = 6;
        /// <summary>
        /// Both curve registers are indexed parameters: for example, point 2's voltage is register
        /// 1549 at index 2 and its frequency is 1559 at index 2.
        /// </summary>
        public const ushort VoltageRegister = 1549;
        public const ushort FrequencyRegister = 1559;
        public const ushort ControlPrincipleRegister = 1009;

        /// <summary>
        /// All voltages are transferred before any frequency. A throwing read stops the loop, so
        /// later points keep their previous values.
        /// </summary>
        public static void Read(IList<UfPoint> points, Func<ushort, byte, ushort> read)
        {
            foreach (var point in points)
                point.Voltage = read(VoltageRegister, (byte)point.Index);
            foreach (var point in points)
                point.Frequency = read(FrequencyRegister, (byte)point.Index);
        }

        public static void Write(IList<UfPoint> points, Action<ushort, byte, ushort> write)
        {
            foreach (var point in points)
                write(VoltageRegister, (byte)point.Index, point.Voltage);
            foreach (var point in points)
                write(FrequencyRegister, (byte)point.Index, point.Frequency);
        }
    }
}
