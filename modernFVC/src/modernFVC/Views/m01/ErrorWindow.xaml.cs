/*
 * Shows one ErrorMessage in a window through data binding, and separately decodes an inverter
 * status word into flags. The parameterless constructor supplies sample data only in the designer.
 * The other constructor binds the given message and hides the causes group box when the message
 * has no causes. InverterStatus reads bits 0 to 6 of a 16-bit value into read-only properties.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace modernFVC.Views.m01
{
    /// <summary>
    /// Логика взаимодействия для ErrorWindow.xaml
    /// </summary>
    public partial class ErrorWindow : Window
    {
        public ErrorWindow()
        {
            InitializeComponent();
            // Outside the designer this constructor leaves DataContext unset, so the bindings show
            // nothing unless a caller sets it.
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                this.DataContext = new ErrorMessage
                {
                    Code = "E.SC1",
                    Description = "Сбой системы во время разгона",

                    Note = "Эта неисправность отображается при коротком замыкании цепей, коротком замыкании на землю или неполадке IGBT-модуля",
                    Causes = new List<Cause>
                    {
                        new Cause{
                            Reason="Короткое замыкание со стороны выходной цепи",
                            Solution="Проверить выходную цепь и устранить замыкание"
                        },
                        new Cause{
                            Reason="Длина кабеля превышает допустимую",
                            Solution="Уменьшить длину кабеля или использовать дроссель"
                        }
                    }
                };
            }
        }

        public ErrorWindow(ErrorMessage error)
        {
            InitializeComponent();
            this.DataContext = error;
            // Reads error.Causes directly, so a null error or a null Causes list throws here.
            // ErrorMessages.Load always builds a non-null list.
            this.groupBox.Visibility = error.Causes.Count == 0 ? Visibility.Collapsed : Visibility.Visible;
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }

    public class InverterStatus
    {
        public bool IsRunning { get; }          // 1 - работает, 0 - остановлен
        public bool IsAccelerating { get; }     // разгон
        public bool IsDecelerating { get; }     // торможение
        public bool IsReversing { get; }        // реверс
        public bool IsFaulty { get; }           // неисправность
        public bool IsLocked { get; }           // блокировка
        public bool IsAlarm { get; }            // тревога

        /// <summary>
        /// Example: 0x0013 sets bits 0, 1 and 4, giving IsRunning, IsAccelerating and IsFaulty.
        /// Bits 7 to 15 are ignored.
        /// </summary>
        public InverterStatus(ushort value)
        {
            IsRunning = (value & 0x0001) != 0;         // Бит 0: Работает (1) / Остановлен (0)
            IsAccelerating = (value & 0x0002) != 0;    // Бит 1: Разгон
            IsDecelerating = (value & 0x0004) != 0;    // Бит 2: Торможение
            IsReversing = (value & 0x0008) != 0;       // Бит 3: Реверс
            IsFaulty = (value & 0x0010) != 0;          // Бит 4: Неисправность
            IsLocked = (value & 0x0020) != 0;          // Бит 5: Блокировка
            IsAlarm = (value & 0x0040) != 0;           // Бит 6: Тревога
        }
    }
}
