/*
 * Base control for the device pages: while a page is visible it is tied to the main window's
 * shared read and write buttons, its visibility is copied into its view model, and a one-time load
 * hook fires for subclasses. Subclasses override ReadClick, WriteClick and BaseView_OnLoaded; the
 * base versions do nothing.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Xml;
using Configurator;

namespace modernFVC.Views
{
    public class BaseView : UserControl, IView
    {
        public XmlElement Group { get; set; }

        public XmlElement xml;
        public Device cfg;

        public string Title { get; internal set; }

        public IViewModel ViewModel { get; set; }
        public SetupN SetupNumber { get; set; } = SetupN.Setup1;

        #region  Public Methods

        public virtual void SetSize(double Width, double Height)
        {
        }

        #endregion

        public BaseView()
        {
            // In the designer no handlers are attached, so loading or changing visibility there
            // runs no page logic.
            if (DesignerProperties.GetIsInDesignMode(this)) return;
            IsVisibleChanged += BaseView_IsVisibleChanged;
            OnLoaded += BaseView_OnLoaded;
            Loaded += BaseView_Loaded;
        }

        private void BaseView_Loaded(object sender, RoutedEventArgs e)
        {
            // A load while hidden leaves this handler attached so a later visible Loaded can fire
            // the hook; removing it afterwards makes OnLoaded fire at most once per instance.
            if (IsVisible == false) return;
            Loaded -= BaseView_Loaded;
            OnLoaded?.Invoke(this, new EventArgs());
        }

        protected virtual void BaseView_OnLoaded(object sender, EventArgs e)
        {
           
        }

        private event EventHandler<EventArgs> OnLoaded;

        public bool saveOnClose = true;

        protected virtual void BaseView_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (ViewModel != null) ViewModel.Visible = (bool)e.NewValue;
            // Handlers are added on show and removed on hide, so only the visible page reacts to
            // the shared buttons; removal works because the same method groups produce equal
            // delegates.
            if ((bool)e.NewValue) Subscribe(ReadClick, WriteClick);
            else UnSubscribe(ReadClick, WriteClick);
        }

        protected void Subscribe(RoutedEventHandler read, RoutedEventHandler write)
        {
            MainWindow.ReadParamsButton.Click += read;
            MainWindow.WriteParamsButton.Click += write;
        }

        protected void UnSubscribe(RoutedEventHandler read, RoutedEventHandler write)
        {
            MainWindow.ReadParamsButton.Click -= read;
            MainWindow.WriteParamsButton.Click -= write;
        }

        protected virtual void ReadClick(object sender, EventArgs e)
        {
        }

        protected virtual void WriteClick(object sender, EventArgs e)
        {
        }

        public void Close()
        {
        }


    }
}
