/*
 * A modal dialog that lets the user choose between Setup1 and Setup2. The constructor marks the
 * given setup, and the window binds to its own two flag properties. OK turns the flags into
 * SelectedSetupNumber and returns true; Cancel returns false and leaves SelectedSetupNumber unset.
 */
using System.ComponentModel;
using System.Windows;
using Configurator;
using modernFVC.Annotations;
using modernFVC.ViewModels;
using static Configurator.Device;

namespace modernFVC
{
    /// <summary>
    /// Логика взаимодействия для SelectNumberWindow.xaml
    /// </summary>
    public partial class SelectNumberWindow : Window, INotifyPropertyChanged
    {
        private bool _setup1;
        public bool Setup1
        {
            get => _setup1;
            set
            {
                // The early return prevents a change event when the value is unchanged.
                if (_setup1 == value) return;
                _setup1 = value;
                OnPropertyChanged(new PropertyChangedEventArgs("Setup1"));
            }
        }

        private bool _setup2;
        public bool Setup2
        {
            get => _setup2;
            set
            {
                if (_setup2 == value) return;
                _setup2 = value;
                OnPropertyChanged(new PropertyChangedEventArgs("Setup2"));
            }
        }

        /// <summary>
        /// Meaningful only after OK. With Cancel it keeps its default value.
        /// </summary>
        public SetupN SelectedSetupNumber;

        public SelectNumberWindow(SetupN setupNumber)
        {
            // Any value other than Setup1 preselects Setup2.
            if (setupNumber == SetupN.Setup1)
            {
                Setup1 = true;
            }
            else
            {
                Setup2 = true;
            }
            InitializeComponent();
            // Bindings read the flags set above when the window binds to itself.
            this.DataContext = this;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OkClick(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            // If Setup1 is false, the result is Setup2, whatever the state of the Setup2 flag.
            SelectedSetupNumber = Setup1 ? SetupN.Setup1 : SetupN.Setup2;
                Close();
        }

        private void CancelClick(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }


     
        protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs)
        {
            PropertyChanged?.Invoke(this, eventArgs);
        }
    }
}
