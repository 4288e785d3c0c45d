/*
 * Wires the adaptation view model into the view by taking its title, initializing it, then making
 * it the binding source. Loading starts no read.
 */
using System.Windows;
using Configurator;
using modernFVC.Common;
using modernFVC.ViewModels.VFD1;

namespace modernFVC.Views.VFD1;

public partial class AdaptationView {
    public AdaptationView(AdaptationViewModel vm) {
        InitializeComponent();
        Title = vm.Title;
        ViewModel = vm;
        vm.Init();
        DataContext = ViewModel;
    }

    protected override void BaseView_OnLoaded(object sender, System.EventArgs e) {
        base.BaseView_OnLoaded(sender, e);
    }
}
