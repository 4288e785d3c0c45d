/*
 * Implements a modal message box window that stands in for the standard WPF MessageBox. The static
 * Show overloads run on the application dispatcher, create a window, fill its bindable properties
 * (message, header, one button-set flag, icon path), play a sound and show the window modally.
 * After the window closes they return MessageBoxResult, which the button click handlers set just
 * before closing. The window is its own DataContext, and each property setter raises
 * PropertyChanged only when the value actually changes. The four-argument overload also appends
 * Hand-icon messages to a log file.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Media;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using App = modernFVC.App;
using modernFVC.Common;


namespace modernFVC.Views
{
    public partial class MessageWindow : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Created once and shared by all windows, so every Show plays this same file from a fixed
        /// path.
        /// </summary>
        static SoundPlayer simpleSound = new SoundPlayer(@"c:\Windows\Media\Windows Error.wav");

        string _strHeader;
        string _strMessage;
        bool _boolYesNo;
        bool _boolYesNoCancel;
        bool _boolOkCancel;
        bool _boolOk;
        string _strImageSource;
        /// <summary>
        /// Starts at the enum default None and changes only in the click handlers, so a window
        /// closed any other way returns None.
        /// </summary>
        MessageBoxResult _messageBoxResult;

        public event PropertyChangedEventHandler PropertyChanged;

        public MessageWindow()
        {
            InitializeComponent();
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            ShowInTaskbar = false;
            Topmost = true;
            // Binding the window to itself lets the XAML resolve the property names declared
            // below.
            this.DataContext = this;
        }

        public string Header
        {
            get { return _strHeader; }
            set
            {
                // An ordinal comparison means a value differing only in case still counts as a
                // change and raises the event.
                if (string.Equals(_strHeader,value, StringComparison.Ordinal)) return;

                _strHeader = value;
                RaisePropertyChanged(nameof(Header));
            }
        }
        public string Message
        {
            get { return _strMessage; }
            set
            {
                if (string.Equals(_strMessage, value, StringComparison.Ordinal)) return;
                _strMessage = value;
                RaisePropertyChanged(nameof(Message));
            }
        }
        /// <summary>
        /// Show sets at most one of these four flags, chosen from the MessageBoxButton argument. An
        /// unlisted value sets none of them.
        /// </summary>
        public bool YesNo
        {
            get { return _boolYesNo; }
            set
            {
                if (_boolYesNo == value) return;
                _boolYesNo = value;
                RaisePropertyChanged(nameof(YesNo));
            }
        }
        public bool YesNoCancel
        {
            get { return _boolYesNoCancel; }
            set
            {
                if (_boolYesNoCancel == value) return;
                _boolYesNoCancel = value;
                RaisePropertyChanged(nameof(YesNoCancel));
            }
        }
        public bool OkCancel
        {
            get { return _boolOkCancel; }
            set
            {
                if (_boolOkCancel == value) return;
                _boolOkCancel = value;
                RaisePropertyChanged(nameof(OkCancel));
            }
        }
        public bool Ok
        {
            get { return _boolOk; }
            set
            {
                if (_boolOk == value) return;
                _boolOk = value;
                RaisePropertyChanged(nameof(Ok));
            }
        }
        public string ImageSource
        {
            get { return _strImageSource; }
            set
            {
                if (string.Equals(_strImageSource,value, StringComparison.Ordinal)) return;
                _strImageSource = value;
                RaisePropertyChanged(nameof(ImageSource));
            }
        }

        /// <summary>
        /// Read by Show once ShowDialog returns. Inside this class, MessageBoxResult.X in the click
        /// handlers still names the enum member.
        /// </summary>
        public MessageBoxResult MessageBoxResult
        {
            get { return _messageBoxResult; }
            set
            {
                if (_messageBoxResult == value) return;
                _messageBoxResult = value;
                RaisePropertyChanged(nameof(MessageBoxResult));
            }
        }

        /// <summary>
        /// Border colour shown on the text box while its content overflows, and transparent
        /// otherwise (see TextBox_OnScrollChanged).
        /// </summary>
        Color scrollingColor = (Color)ColorConverter.ConvertFromString("#4AA79F");
        Color transparentColor = Colors.Transparent;

        public static MessageBoxResult Show(string messageBoxText)
        {
                // Dispatcher.Invoke runs the lambda synchronously on the UI thread and hands back
                // its return value, so callers on any thread get the result.
                return System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {

                    MessageWindow win = new MessageWindow
                    {
                        Message = messageBoxText,
                        Ok = true,

                    };
                    Play();

                    // Blocks until a click handler closes the window. By then MessageBoxResult
                    // holds the chosen button.
                    win.ShowDialog(App.GetLastWindow());
                    return win.MessageBoxResult;



                });
           
            
        }

        public static MessageBoxResult Show(string messageBoxText, string caption)
        {
            
 
          
                return System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {


                    MessageWindow win = new MessageWindow
                    {
                        Message = messageBoxText,
                        Header = caption,
                        Ok = true
                    };
                    Play();

                    win.ShowDialog(App.GetLastWindow());
                    return win.MessageBoxResult;


                });
           
        }
        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button)
        {
          
                return System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {

                    MessageWindow win = new MessageWindow();
                    win.Message = messageBoxText;
                    win.Header = caption;
                    // Maps the WPF button enum to exactly one flag. For example, YesNoCancel sets
                    // only YesNoCancel.
                    switch (button)
                    {

                        case MessageBoxButton.OK:
                            win.Ok = true;
                            break;
                        case MessageBoxButton.OKCancel:
                            win.OkCancel = true;
                            break;
                        case MessageBoxButton.YesNo:
                            win.YesNo = true; ;
                            break;
                        case MessageBoxButton.YesNoCancel:
                            win.YesNoCancel = true;
                            break;
                        default:
                            break;
                    }
                    Play();

                    win.ShowDialog(App.GetLastWindow());
                    return win.MessageBoxResult;

                });
          
        }
        /// <summary>
        /// Loads the Image element's source from a relative URI on the window's own dispatcher.
        /// </summary>
        void SetIcon (string url)
        {
            this.Dispatcher.Invoke(() =>
            {
                Image.Source = new BitmapImage(new Uri(url, UriKind.Relative));
            });
        }

        /// <summary>
        /// Appends a timestamp line, the message and the current stack trace to errors.log in the
        /// application base directory. The empty catch discards any failure, so logging can never
        /// stop the box from appearing.
        /// </summary>
        private static void WriteErrorLog(String text)
        {

            try
            {

                string logPath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "errors.log");
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                sb.AppendLine("=== " + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                sb.AppendLine(text);
                sb.AppendLine(Environment.StackTrace);
                System.IO.File.AppendAllText(logPath, sb.ToString(), System.Text.Encoding.UTF8);
            }
            catch { }



        }



        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage boxImage)
        {
            // In WPF, Hand shares its value with Stop and Error, so all three are logged. The
            // logging runs before dispatching, so the stack trace is the caller's.
            if(boxImage==MessageBoxImage.Hand)
                WriteErrorLog(messageBoxText);



            return System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {

                MessageWindow win = new MessageWindow();
    
                    win.Message = messageBoxText;
                    win.Header = caption;

                    // Exclamation equals Warning and Asterisk equals Information, so those cases
                    // also cover the aliases. None and any other value leave ImageSource null.
                    switch (boxImage)
                    {

                        case MessageBoxImage.Exclamation:
                            win.ImageSource = "/Resources/MessageWindow/attention.png";
                            break;
                        case MessageBoxImage.Asterisk:
                            win.ImageSource = "/Resources/MessageWindow/asterisk.png";
                            break;
                        case MessageBoxImage.Question:
                            win.ImageSource = "/Resources/MessageWindow/question.png";
                            break;
                        case MessageBoxImage.Hand:
                            win.ImageSource = "/Resources/MessageWindow/error.png";
                            break;

                        default:
                            break;
                    }

                    switch (button)
                    {

                        case MessageBoxButton.OK:
                            win.Ok = true;
                            break;
                        case MessageBoxButton.OKCancel:
                            win.OkCancel = true;
                            break;
                        case MessageBoxButton.YesNo:
                            win.YesNo = true; ;
                            break;
                        case MessageBoxButton.YesNoCancel:
                            win.YesNoCancel = true;
                            break;
                        default:
                            break;
                    }
                    Play();
                    win.ShowDialog(App.GetLastWindow());
                    return win.MessageBoxResult;

                

            });
           
        }


        /// <summary>
        /// An exception from the shared player, such as a missing or unreadable file, is written to
        /// the console instead of preventing the window from showing.
        /// </summary>
        static void Play()
        {
            try
            {

                simpleSound.Play();
            }catch(Exception err)
            {
                Console.WriteLine(err);
            }

        }


        /// <summary>
        /// Setting the result before Close matters, because Close ends ShowDialog and Show reads
        /// the property right afterwards.
        /// </summary>
        void OkClick(object sender, RoutedEventArgs e)
        {

            MessageBoxResult = MessageBoxResult.OK;
            this.Close();
        }
        void CancelClick(object sender, RoutedEventArgs e)
        {

            MessageBoxResult = MessageBoxResult.Cancel;
            this.Close();
        }
        void YesClick(object sender, RoutedEventArgs e)
        {
            MessageBoxResult = MessageBoxResult.Yes;
            this.Close();
        }
        void NoClick(object sender, RoutedEventArgs e)
        {

            MessageBoxResult = MessageBoxResult.No;
            this.Close();
        }

        void TextBox_OnScrollChanged(object sender,ScrollChangedEventArgs e)
        {

            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                // The border is coloured only while the content overflows. For example, extent 300
                // with viewport 200 gives scrollingColor, and extent 150 with viewport 200 gives
                // transparent.
                TextBox.BorderBrush = new SolidColorBrush(e.ExtentHeight > e.ViewportHeight ? scrollingColor : transparentColor);

            });

        }

        protected void RaisePropertyChanged(string propertyName)
        {
            // The null-conditional call skips raising the event when nothing is subscribed.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

    };
}
