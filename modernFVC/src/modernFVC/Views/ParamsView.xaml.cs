using System;
using System.Windows;
using System.Windows.Input;
using Configurator;
using Configurator.Helpers;
using modernFVC.Common;
using modernFVC.Pages;
using modernFVC.ViewModels;

namespace modernFVC.Views
{
    /// <summary>
    /// The parameter page: the rows of a ParamsViewModel (or ChangedParamsViewModel). The main
    /// window's Read and Write go to the view model; a double click on a changeable row opens the
    /// editor for its kind of parameter, for the setup of the clicked column.
    /// </summary>
    public partial class ParamsView : BaseView
    {
        public ParamsView(ParamsViewModel vm, Device dev)
        {
            InitializeComponent();
            cfg = dev;
            ViewModel = vm;
            DataContext = vm;
            Title = vm.Title;
        }

        protected override void ReadClick(object sender, EventArgs e)
        {
            ViewModel.Read();
        }

        protected override void WriteClick(object sender, EventArgs e)
        {
            ViewModel.Write();
        }

        private void Grid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var row = grid.CurrentCell.Item as Data;
            if (row == null || !row.Changable)
            {
                return;
            }

            var vm = (ParamsViewModel)ViewModel;
            var item = row.XmlElement;
            var setupTag = grid.CurrentCell.Column?.DisplayIndex == 3 && XmlConfigHelper.IsTwoSetups(item) ? "read1" : "read";
            Action refresh = () => vm.ShowParams(vm.Group);

            Window editor;
            if (item.CheckTwoSegmentsParameter())
            {
                editor = new SegmentedParamWindow1(cfg, item, setupTag, refresh);
            }
            else if (item.CheckTwoSegmentsHexParamParameter())
            {
                editor = new SegmentedParamWindow2(cfg, item, setupTag, refresh);
            }
            else
            {
                editor = new ParamWindow(item, setupTag, refresh, cfg);
            }
            editor.Owner = Window.GetWindow(this);
            editor.ShowDialog(App.GetLastWindow());
        }
    }
}
