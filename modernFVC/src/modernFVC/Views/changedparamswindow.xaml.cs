/*
 * Window that lists changed parameters of the given devices through NewChangedParamsViewModel and
 * exports them. One button writes all rows to a single table file picked in a save dialog, another
 * passes a chosen folder to the view model's SaveTo; outcomes and errors are reported in message
 * boxes.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Configurator.Exporter;
using modernFVC.ViewModels;

namespace modernFVC.Views
{
    public partial class ChangedParamsWindow
    {
        public ChangedParamsWindow(List<Configurator.Device> devices)
        {
            InitializeComponent();
            DataContext = new NewChangedParamsViewModel(devices);
        }

        private void listData_SelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e)
        {
        }

        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            var dataSource = (DataContext as NewChangedParamsViewModel)?.GetData();
            var saveFileDialog = new System.Windows.Forms.SaveFileDialog {
                Filter = "Таблица (*.xlsx)|*.xlsx|Таблица (*.csv)|*.csv",
                FilterIndex = 0
            };
            var res = saveFileDialog.ShowDialog();

            // Both OK and Yes count as confirmation; any other result, such as Cancel, returns
            // without exporting.
            if (res == System.Windows.Forms.DialogResult.OK || res == System.Windows.Forms.DialogResult.Yes) {
                // Rows are cast to IChangedParam for ExportData; failure is read from the returned
                // DALResult's IsError, and its Message is shown to the user.
                DALResult result = TableExporter.Save(saveFileDialog.FileName, new ExportData(dataSource.Cast<Configurator.Exporter.Data.IChangedParam>()));
                
                if (result.IsError) {
                    System.Windows.Forms.MessageBox.Show(result.Message, "Ошибка", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                } else {
                    System.Windows.Forms.MessageBox.Show("Данные успешно сохранены в файл", "ПЧВ");
                }
            }
        }

        /// <summary>One CSV and one XLSX report per device, in a folder the user picks.</summary>
        private void SaveByDeviceButton_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new System.Windows.Forms.FolderBrowserDialog();
            if (dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK) return;
            // Any exception thrown by SaveTo is caught and its message shown as an error; on
            // success the number of returned files is reported.
            try
            {
                var files = ((NewChangedParamsViewModel)DataContext).SaveTo(dialog.SelectedPath);
                MessageWindow.Show("Сохранено файлов: " + files.Count, "ПЧВ");
            }
            catch (System.Exception ex)
            {
                MessageWindow.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
