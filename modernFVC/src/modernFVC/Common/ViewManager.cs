/*
 * Builds the ordered list of pages the main window shows for one device. GetViews and
 * GetMobileViews both start with the two parameter pages from AddParamsViews: the serial variant
 * passes RsOperations and the Wi-Fi variant passes WiFiOperations. As a result, positions 0 and 1
 * always hold parameter pages. For a serial drive, the device type then picks one of three page
 * sets; the Wi-Fi variant adds nothing more. Every page built here shares the same Device and
 * UiThread, and each call makes new page objects.
 */
using System.Collections.Generic;
using Configurator;
using modernFVC.ViewModels;
using modernFVC.Views;

namespace modernFVC.Common
{
    /// <summary>
    /// The pages (views) of a device, in the order the main window shows them.
    /// </summary>
    public static class ViewManager
    {
        /// <summary>Pages of a drive on a serial line, by its type.</summary>
        public static IView[] GetViews(Device device, UiThread uiThread)
        {
            var views = new List<IView>();
            AddParamsViews(views, device, new RsOperations());
            // The three m01 types share one page set and differ only in the analog page. VFD1_m01
            // has its own set, which starts with remote control. Every other type falls to
            // default.
            switch (device.DeviceType)
            {
                case DeviceType.fvc_m01:
                case DeviceType.fvc3_m01:
                case DeviceType.fvc0_m01:
                    // Only fvc3_m01 gets the fvc3 analog view. fvc_m01 and fvc0_m01 use the plain
                    // m01 view, though it is also built with the fvc3 AnalogViewModel.
                    if (device.DeviceType == DeviceType.fvc3_m01)
                        views.Add(new Views.m01.fvc3.AnalogView(new ViewModels.m01.fvc3.AnalogViewModel(device, uiThread)));
                    else
                        views.Add(new Views.m01.AnalogView(new ViewModels.m01.fvc3.AnalogViewModel(device, uiThread)));
                    views.Add(new Views.m01.DigitalView(new ViewModels.m01.DigitalViewModel(device, uiThread)));
                    views.Add(new Views.m01.PidView(device, uiThread));
                    views.Add(new Views.m01.TaskView(new ViewModels.m01.TaskViewModel(device, uiThread)));
                    views.Add(new Views.m01.RemoteControlView(device));
                    break;
                case DeviceType.VFD1_m01:
                    views.Add(new Views.VFD1.RemoteControlView(device));
                    views.Add(new Views.VFD1.AnalogView(new ViewModels.VFD1.AnalogViewModel(device, uiThread)));
                    views.Add(new Views.VFD1.DigitalView(new ViewModels.VFD1.DigitalViewModel(device, uiThread)));
                    views.Add(new Views.VFD1.PidView(device, uiThread));
                    views.Add(new Views.VFD1.TaskView(new ViewModels.VFD1.TaskViewModel(device, uiThread)));
                    views.Add(new Views.VFD1.AdaptationView(new ViewModels.VFD1.AdaptationViewModel(device, uiThread)));
                    break;
                default:
                    // version3 picks the model variant of the analog, digital, PID and
                    // remote-control pages, and it alone decides whether the task page appears. A
                    // non-version3 device therefore gets 7 pages here and a version3 device 8,
                    // which makes 9 or 10 with the two parameter pages; m01 types total 7 and
                    // VFD1_m01 totals 8.
                    var version3 = device.version3;
                    views.Add(new AnalogView(version3 ? new AnalogViewModel3(device, uiThread) : new AnalogViewModel(device, uiThread)));
                    views.Add(new DigitalView(version3 ? new DigitalViewModel3(device, uiThread) : new DigitalViewModel(device, uiThread)));
                    views.Add(new PidView(version3, device, uiThread));
                    if (version3)
                        views.Add(new TaskView(new TaskViewModel3(device, uiThread)));
                    views.Add(new ChartsView(device));
                    views.Add(new RemoteControlView(version3 ? new RemoteControlViewModel3(device) : new RemoteControlViewModel(device)));
                    views.Add(new PlcView(device));
                    views.Add(new ScalarControlView(device));
                    break;
            }
            return views.ToArray();
        }

        /// <summary>Pages of a drive reached over Wi-Fi (device.McFvc).</summary>
        public static IView[] GetMobileViews(Device device, UiThread uiThread)
        {
            var views = new List<IView>();
            AddParamsViews(views, device, new WiFiOperations());
            return views.ToArray();
        }

        /// <summary>The parameter page and the changed-parameters page, every drive has them.</summary>
        private static void AddParamsViews(List<IView> views, Device device, IOperations operations)
        {
            views.Add(new ParamsView(new ParamsViewModel(device, operations), device));
            views.Add(new ParamsView(new ChangedParamsViewModel(device, operations), device));
        }
    }
}
