/*
 * Dialog for picking which trends to chart for a device, backed by ChartsParamsSelectorViewModel.
 * The Apply and Cancel actions only close the window; Window_Closing then reads the view model's
 * Canceled, Applied and IsChanged state to decide whether to keep the enabled trends, ask the
 * user, or block the close. IsNewTrands and GetData expose that outcome once the window has
 * closed.
 */
using Configurator;
using modernFVC.ViewModels;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.ComponentModel;

namespace modernFVC.Views
{
    /// <summary>
    /// Логика взаимодействия для ChartsParamsSelectorWindow.xaml
    /// </summary>
    public partial class ChartsParamsSelectorWindow
    {
        private ChartsParamsSelectorViewModel viewModel;
        private IEnumerable<Trand<double>> trands;
        public IViewModel ViewModel { get; set; }

        private bool _isNewTrands;

        public ChartsParamsSelectorWindow(Device cfg, IEnumerable<Trand<double>> trands)
        {
            InitializeComponent();
            var viewModel = new ChartsParamsSelectorViewModel(cfg, trands, new UiThread(Dispatcher))
            {
                WritePeriod = 1
            };
        
            Title = viewModel.Title;
            this.viewModel = viewModel;

            viewModel.Init();

            DataContext = viewModel;

            Closing += Window_Closing;

            this.viewModel.Apply = Apply;
            this.viewModel.Cancel = Cancel;
        }

        public bool IsNewTrands()
        {
            return _isNewTrands;
        }

        public IEnumerable<Trand<double>> GetData()
        {
            // Stays null unless a close accepted changes; the constructor's trands argument goes
            // only to the view model.
            return trands;
        }

        private void Apply()
        {
            Close();
        }

        private void Cancel()
        {
            Close();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            //отмена изменений не требует запроса
            if (viewModel.Canceled)
            {
                return;
            }

            //нет изменений - можно закрывать
            if (!viewModel.IsChanged())
            {
                return;
            }

            //применить, если изменения применены
            if (viewModel.Applied)
            {
                // Where is lazy, so the Enable flags are read when the result is enumerated, not
                // at close time.
                trands = viewModel.Trands.Where(it => it.Enable);
                _isNewTrands = true;
                return;
            }

            //несохраненные изменения требуют запроса
            var answer = MessageWindow.Show("Сохранить изменения?", "Подтверждение", MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
            // Yes keeps the enabled trends, No closes and discards the edits, and Cancel sets
            // e.Cancel so the window stays open.
            switch (answer)
            {
                case MessageBoxResult.Yes:
                    trands = viewModel.Trands.Where(it => it.Enable);
                    _isNewTrands = true;
                    break;
                case MessageBoxResult.Cancel:
                    e.Cancel = true;
                    break;
            }
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
        }
    }
}
