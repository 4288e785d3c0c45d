/*
 * Shows one Comparator in a dialog bound to the window itself. The constructor calls Deserialize
 * with the write tag. OK calls Serialize with the same tag and closes; Cancel and the close hotkey
 * close without calling Serialize.
 */
using modernFVC.Common.PLC;
using System.Windows;

namespace modernFVC.Views.PLC
{
    /// <summary>
    /// Логика взаимодействия для ComparatorWindow.xaml
    /// </summary>
    public partial class ComparatorWindow
    {
        public Comparator Comparator { get; set; }
        private string _writeTag;
        public ComparatorWindow(Comparator comparator, string writeTag)
        {
            InitializeComponent();
            Comparator = comparator;
            _writeTag = writeTag;
            // With the window as DataContext, XAML bindings reach the comparator through the
            // Comparator property.
            DataContext = this;
            Title = $"Компаратор {comparator.Number}";

            comparator.Deserialize(writeTag);
        }
        
        private void Cancel_OnClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Ok_OnClick(object sender, RoutedEventArgs e)
        {
            Comparator.Serialize(_writeTag);
            Close();
        }

        #region HotKeys
        private void CloseButton_Click(object sender, RoutedEventArgs e) { Close(); }
        #endregion
    }
}
