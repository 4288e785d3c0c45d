/*
 * Edits one LogicCircuit in a dialog whose images follow its two operator values. The constructor
 * calls Deserialize with the write tag first. It then builds the OperatorsCheck command in Init
 * and runs it once for each operator, so the images show the values present after Deserialize. OK
 * calls Serialize with the same tag and closes; Cancel and the close hotkey only close.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using modernFVC.Common.PLC;
using modernFVC.ViewModels;

namespace modernFVC.Views.PLC
{
    /// <summary>
    /// Логика взаимодействия для LogicCircuitWindow.xaml
    /// </summary>
    public partial class LogicCircuitWindow
    {
        public LogicCircuit LC { get; set; }
        private string _writeTag;
        public LogicCircuitWindow(LogicCircuit lc, string writeTag)
        {
            InitializeComponent();
            LC = lc;
            _writeTag = writeTag;
            lc.Deserialize(writeTag);
            Init();
            DataContext = this;
            Title = $"Логическое соотношение {lc.Number}";
            // One run per operator, with parameter "1" or "2", fills box1 and box2; each run also
            // resets the background.
            OperatorsCheck.Execute("1");
            OperatorsCheck.Execute("2");
        }

        private void Init()
        {
            OperatorsCheck = new ActionCommand(o =>
            {
                // Background rule: Operator1 equal to 0 gives 3.png; otherwise Operator2 equal to
                // 0 gives 1.png; two non-zero values keep 2.png.
                string file = "/Resources/PLC/2.png";
                if (LC.Operator1.Value == 0)
                    file = "/Resources/PLC/3.png";
                else if (LC.Operator2.Value == 0)
                    file = "/Resources/PLC/1.png";
                // Dispatcher.Invoke runs the image change on the window's UI thread.
                Dispatcher.Invoke(() =>
                {
                    backImage.Source = new BitmapImage(new System.Uri(file, System.UriKind.Relative));
                });

                // Parameter "1" picks Operator1 and box1; any other parameter picks Operator2 and
                // box2.
                var op = o?.ToString() == "1" ? LC.Operator1.Value : LC.Operator2.Value;
                var box = o.ToString() == "1" ? box1 : box2;
                // This default image stays when the operator value is outside 1 to 8, for example
                // 0.
                file = "/Resources/PLC/defoult_box.png";


                switch (op)
                {
                    case 1: 
                        file = "/Resources/PLC/1_and.png";
                        break;
                    case 2:
                        file = "/Resources/PLC/1_or.png";
                        break;
                    case 3:
                        file = "/Resources/PLC/1_and_not.png";
                        break;
                    case 4:
                        file = "/Resources/PLC/1_or_not.png";
                        break;
                    case 5:
                        file = "/Resources/PLC/1_not_and.png";
                        break;
                    case 6:
                        file = "/Resources/PLC/1_not_or.png";
                        break;
                    case 7:
                        file = "/Resources/PLC/1_not_and_not.png";
                        break;
                    case 8:
                        file = "/Resources/PLC/1_not_or_not.png";
                        break;
                }

                Dispatcher.Invoke(() =>
                {
                    box.Source = new BitmapImage(new System.Uri(file, System.UriKind.Relative));
                });

            }, true);
            
        }

        /// <summary>
        /// Init assigns this before the constructor executes it, so Init must run first.
        /// </summary>
        public ICommand OperatorsCheck { get; set; }


        private void Cancel_OnClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Ok_OnClick(object sender, RoutedEventArgs e)
        {
            // The write tag is the same one passed to Deserialize in the constructor.
            LC.Serialize(_writeTag);
            Close();
        }

        #region HotKeys
        private void CloseButton_Click(object sender, RoutedEventArgs e) { Close(); }
        #endregion
    }
}
