/*
 * Binds PID controller settings, two live values and a chart to parameter elements in the device's
 * settings XML, and moves those values to and from the device through a DataFeeder link. Init must
 * run after construction: it builds the combo models, the settings list (which also fills
 * PIDControllerSetPointMode and UstavkaParameter) and the commands that use them. Every device
 * operation follows the same sequence: stop the periodic updater, open a feeder from cfg, read or
 * write a list of XmlElements, call Uninit, then restart the updater. UpdateTick polls the two
 * live values every UpdateTime and appends them to the chart series on the UI thread. When the set
 * point mode combo holds value 5, UstavkaParameter is left out of the XML read and write lists and
 * is sent as a single scaled WriteUInt16 instead.
 */
using Configurator;
using modernFVC.Common;
using modernFVC.Models;
using modernFVC.Views;
using modernFVC.Views.m01;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Wpf;
using Jalmenex.Base;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Xml;
using System.Linq;

namespace modernFVC.ViewModels.VFD1
{
  /// <summary>
  /// Uses BaseChartViewModel for the updater calls, UpdateTime, SetupNumber, ChartSettings,
  /// AutoScroll and uiThread.
  /// </summary>
  public class PidViewModel : BaseChartViewModel
  {
    private ObservableCollection<XmlProperty<double>> actualValues;
    private ObservableCollection<object> settings;
    private bool isStartCommandEnable;
    private bool isStopCommandEnable;
    private ICommand startCommand;
    private ICommand stopCommand;
    /// <summary>
    /// Source of the settings XML that every lookup below queries, and of the DataFeeder each
    /// device operation opens.
    /// </summary>
    protected Device cfg;
    /// <summary>
    /// Only the first axis of this plot's ActualModel is used, to auto-scroll the chart in
    /// UpdateTick.
    /// </summary>
    private Plot plot;
    /// <summary>
    /// Created non-null so the series can receive points before any property assignment; UpdateTick
    /// appends ActualValues[0] here and ActualValues[1] to referencePoints.
    /// </summary>
    private ObservableCollection<DataPoint> taskPoints = new ObservableCollection<DataPoint>();
    private ObservableCollection<DataPoint> referencePoints = new ObservableCollection<DataPoint>();
    private ComboModel startSignalSource;
    private ComboModel frequencyXSource;
    private ICommand writeComboCommand;
    private ICommand writeTextCommand;
    /// <summary>
    /// Assigned only in InitSettings, so the start command and the write methods that read it need
    /// Init to have run first.
    /// </summary>
    private XmlProperty<double> UstavkaParameter;
    private ComboModel ustavkaSourceSignalSource;
    /// <summary>
    /// Set point mode combo; its selected value 5 redirects UstavkaParameter to the direct
    /// WriteUInt16 path in the start command, ReadData, WriteData and WriteXmlItem.
    /// </summary>
    private ComboModel PIDControllerSetPointMode;
    private ComboModel PIDControllerFeedbackSource;

    /// <summary>
    /// Each property below follows the same pattern: the setter stores the value and raises
    /// OnPropertyChanged with the property name, but only when object.Equals reports a change, so
    /// assigning the same instance raises nothing.
    /// </summary>
    public ObservableCollection<XmlProperty<double>> ActualValues
    {
      get
      {
        return this.actualValues;
      }
      set
      {
        PidViewModel pidViewModel = this;
        if (object.Equals((object) this.actualValues, (object) value))
          return;
        this.actualValues = value;
        pidViewModel.OnPropertyChanged("ActualValues");
      }
    }

    public ObservableCollection<object> Settings
    {
      get
      {
        return this.settings;
      }
      set
      {
        PidViewModel pidViewModel = this;
        if (object.Equals((object) this.settings, (object) value))
          return;
        this.settings = value;
        pidViewModel.OnPropertyChanged("Settings");
      }
    }

    public bool IsStartCommandEnable
    {
      get
      {
        return this.isStartCommandEnable;
      }
      set
      {
        PidViewModel pidViewModel = this;
        if (this.isStartCommandEnable == value)
          return;
        this.isStartCommandEnable = value;
        pidViewModel.OnPropertyChanged("IsStartCommandEnable");
      }
    }

    public bool IsStopCommandEnable
    {
      get
      {
        return this.isStopCommandEnable;
      }
      set
      {
        PidViewModel pidViewModel = this;
        if (this.isStopCommandEnable == value)
          return;
        this.isStopCommandEnable = value;
        pidViewModel.OnPropertyChanged("IsStopCommandEnable");
      }
    }

    public ICommand StartCommand
    {
      get
      {
        return this.startCommand;
      }
      set
      {
        PidViewModel pidViewModel = this;
        if (object.Equals((object) this.startCommand, (object) value))
          return;
        this.startCommand = value;
        pidViewModel.OnPropertyChanged("StartCommand");
      }
    }

    public ICommand StopCommand
    {
      get
      {
        return this.stopCommand;
      }
      set
      {
        PidViewModel pidViewModel = this;
        if (object.Equals((object) this.stopCommand, (object) value))
          return;
        this.stopCommand = value;
        pidViewModel.OnPropertyChanged("StopCommand");
      }
    }

    /// <summary>
    /// Replacing the collection raises a change notification, while AddPoint appends to whichever
    /// collection is current at that time.
    /// </summary>
    public ObservableCollection<DataPoint> TaskPoints
    {
      get
      {
        return this.taskPoints;
      }
      set
      {
        PidViewModel pidViewModel = this;
        if (object.Equals((object) this.taskPoints, (object) value))
          return;
        this.taskPoints = value;
        pidViewModel.OnPropertyChanged("TaskPoints");
      }
    }

    public ObservableCollection<DataPoint> ReferencePoints
    {
      get
      {
        return this.referencePoints;
      }
      set
      {
        PidViewModel pidViewModel = this;
        if (object.Equals((object) this.referencePoints, (object) value))
          return;
        this.referencePoints = value;
        pidViewModel.OnPropertyChanged("ReferencePoints");
      }
    }

    /// <summary>
    /// The setter is private because only Init assigns it, and Init subscribes
    /// StartSignalSource_PropertyChanged to the instance it assigns.
    /// </summary>
    public ComboModel StartSignalSource
    {
      get
      {
        return this.startSignalSource;
      }
      private set
      {
        PidViewModel pidViewModel = this;
        if (object.Equals((object) this.startSignalSource, (object) value))
          return;
        this.startSignalSource = value;
        pidViewModel.OnPropertyChanged("StartSignalSource");
      }
    }

    public ComboModel FrequencyXSource
    {
      get
      {
        return this.frequencyXSource;
      }
      private set
      {
        PidViewModel pidViewModel = this;
        if (object.Equals((object) this.frequencyXSource, (object) value))
          return;
        this.frequencyXSource = value;
        pidViewModel.OnPropertyChanged("FrequencyXSource");
      }
    }

    public ICommand WriteComboCommand
    {
      get
      {
        return this.writeComboCommand;
      }
      set
      {
        PidViewModel pidViewModel = this;
        if (object.Equals((object) this.writeComboCommand, (object) value))
          return;
        this.writeComboCommand = value;
        pidViewModel.OnPropertyChanged("WriteComboCommand");
      }
    }

    public ICommand WriteTextCommand
    {
      get
      {
        return this.writeTextCommand;
      }
      set
      {
        PidViewModel pidViewModel = this;
        if (object.Equals((object) this.writeTextCommand, (object) value))
          return;
        this.writeTextCommand = value;
        pidViewModel.OnPropertyChanged("WriteTextCommand");
      }
    }

    public ComboModel UstavkaSourceSignalSource
    {
      get
      {
        return this.ustavkaSourceSignalSource;
      }
      private set
      {
        PidViewModel pidViewModel = this;
        if (object.Equals((object) this.ustavkaSourceSignalSource, (object) value))
          return;
        this.ustavkaSourceSignalSource = value;
        pidViewModel.OnPropertyChanged("UstavkaSourceSignalSource");
      }
    }

    /// <summary>
    /// Only stores the dependencies and the title; the combos, settings and commands stay null
    /// until Init runs.
    /// </summary>
    public PidViewModel(Plot plot, Device cfg, UiThread uiThread)
      : base(uiThread)
    {
      this.cfg = cfg;
      this.plot = plot;
      this.Title = "ПИД-регулятор";
    }

    /// <summary>
    /// Runs on each PropertyChanged of StartSignalSource and sets both command flags together. A
    /// selected value of 2 gives num = 1, so both flags become true; any other value gives 0, so
    /// both become false.
    /// </summary>
    private void StartSignalSource_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      int num = this.StartSignalSource.SelectedItem.Value == 2 ? 1 : 0;
      this.IsStartCommandEnable = num != 0;
      this.IsStopCommandEnable = num != 0;
    }

    /// <summary>
    /// Order matters here: the combos exist before the handler is attached, and Settings is built
    /// before the commands, whose lambdas read PIDControllerSetPointMode and UstavkaParameter.
    /// </summary>
    public override void Init()
    {
      base.Init();
      // The poll period used by every UpdaterStart call in this class.
      this.UpdateTime = TimeSpan.FromSeconds(1.0);
      this.StartSignalSource = this.InitCombo("0.01");
      this.FrequencyXSource = this.InitCombo("0.03");
      // Attached after construction, so the initial selection does not fire the handler, and both
      // enable flags stay false until the selection changes.
      this.StartSignalSource.PropertyChanged += new PropertyChangedEventHandler(this.StartSignalSource_PropertyChanged);
      this.Settings = this.InitSettings();
      this.ActualValues = this.InitActualValues();
      this.StartCommand = this.InitStartCommand();
      this.StopCommand = this.InitStopCommand();
      // Writes only the combo passed as the command parameter, always to Setup1, with a fresh
      // progress sink and no cancellation.
      this.WriteComboCommand = (ICommand) new ActionCommand((Action<object>) (obj => this.WriteComboItem(obj as ComboModel, SetupN.Setup1, new Progress<int>(), CancellationToken.None)), true);
      // The parameter must be an XmlProperty<double>: any other object makes the as-cast yield
      // null, and reading XmlElement then throws.
      this.WriteTextCommand = (ICommand) new ActionCommand((Action<object>) (obj => this.WriteXmlItem((obj as XmlProperty<double>).XmlElement, SetupN.Setup1, new Progress<int>(), CancellationToken.None)), true);
    }

    /// <summary>
    /// Stops polling, sends a start write, and in set point mode 5 also sends the current
    /// UstavkaParameter value, then resumes polling.
    /// </summary>
    protected virtual ICommand InitStartCommand()
    {
      return (ICommand) new ActionCommand((Action<object>) (v =>
      {
        this.UpdaterStop();
        // If opening the feeder fails, the lambda returns before UpdaterStart, so polling stays
        // stopped.
        Result<DataFeeder> result = cfg.OpenFeeder((DataFeeder) null, false, false);
        if (result.IsError)
          return;
        DataFeeder data = result.Data;
        if (data != null)
        {
          try
          {
            // Writes the value 1 with 8192 as the first argument; the stop command uses the same
            // first argument with the value 5.
            data.WriteUInt16((ushort) 8192, (ushort) 1, (byte) 0);
            if (PIDControllerSetPointMode.SelectedItem.Value == 5)
            {
              // The value is scaled by 100 and converted to a 16-bit word; for example 45.5
              // becomes 4550. A negative result, or one above 65535 (a value above about 655.35),
              // makes Convert.ToUInt16 throw OverflowException, which is caught below after the
              // 8192 write has already gone out.
              data.WriteUInt16((ushort) 4096, Convert.ToUInt16(UstavkaParameter.Value * 100.0), (byte) 0);
            }
          }
          catch (Exception ex)
          {
            // Errors are shown to the user and not rethrown, so Uninit and the updater restart
            // still run.
            MessageWindow.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Hand);
          }
          // Releases the link whether or not the writes succeeded, before polling reopens it.
          data.Uninit();
        }
        this.UpdaterStart(this.UpdateTime);
      }), true);
    }

    /// <summary>
    /// Same sequence as the start command, but it writes only the value 5 with 8192 as the first
    /// argument.
    /// </summary>
    protected virtual ICommand InitStopCommand()
    {
      return (ICommand) new ActionCommand((Action<object>) (v =>
      {
        this.UpdaterStop();
        Result<DataFeeder> result = cfg.OpenFeeder((DataFeeder) null, false, false);
        if (result.IsError)
          return;
        DataFeeder data = result.Data;
        if (data != null)
        {
          try
          {
            data.WriteUInt16((ushort) 8192, (ushort) 5, (byte) 0);
          }
          catch (Exception ex)
          {
            MessageWindow.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Hand);
          }
          data.Uninit();
        }
        this.UpdaterStart(this.UpdateTime);
      }), true);
    }

    /// <summary>
    /// Builds an int-backed combo for a parameter number. The second XPath starts with //, so it is
    /// evaluated from the document root and matches the first item with that number anywhere in the
    /// document. The PIDcontroller lookup must still return a node, because the second call is made
    /// on its result.
    /// </summary>
    private ComboModel InitCombo(string paramNumber)
    {
      return new ComboModel((XmlElement) this.cfg.settings.SelectSingleNode("//item[@id='PIDcontroller']").SelectSingleNode("//item[@number='" + paramNumber + "']"), XmlSerializers.IntSerializer, new Func<XmlElement, string, int>(XmlSerializers.IntDeserializer));
    }

    /// <summary>
    /// Same lookup pattern as InitCombo but under the DIDO item, and it returns a double property
    /// titled by the element's name attribute.
    /// </summary>
    private XmlProperty<double> InitParam(string paramNumber)
    {
      XmlElement xmlElement = (XmlElement) this.cfg.settings.SelectSingleNode("//item[@id='DIDO']").SelectSingleNode("//item[@number='" + paramNumber + "']");
      return new XmlProperty<double>()
      {
        XmlElement = xmlElement,
        Title = xmlElement.GetAttribute("name"),
        Serializer = XmlSerializers.DoubleSerializer,
        Deserializer = XmlSerializers.DoubleDeserializer
      };
    }

    /// <summary>
    /// Runs on each PropertyChanged of PIDControllerSetPointMode, which InitSettings hooks up.
    /// </summary>
    private void PIDControllerSetPoint_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      int num = this.PIDControllerSetPointMode.SelectedItem.Value == 5 ? 1 : 0;
    }

    private void PIDControllerFeedbackSource_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      int num = this.PIDControllerFeedbackSource.SelectedItem.Value == 5 ? 1 : 0;
    }

    /// <summary>
    /// Builds the settings list in a fixed order: the 9.00 combo, the 9.01 double, the 9.02 and
    /// 9.03 combos, the doubles 9.05 to 9.07 and 9.14 to 9.16, the 9.17 combo, then parameter 5.24.
    /// That is 13 items. Each lookup searches the whole document by number.
    /// </summary>
    protected virtual ObservableCollection<object> InitSettings()
    {
      ObservableCollection<object> observableCollection = new ObservableCollection<object>();
      // The set point mode combo is kept in a field as well as in the list, because the commands
      // and write methods test its selected value.
      XmlElement xmlElement1 = (XmlElement) this.cfg.settings.SelectSingleNode("//item[@number='9.00']");
      this.PIDControllerSetPointMode = new ComboModel(xmlElement1, XmlSerializers.IntSerializer, new Func<XmlElement, string, int>(XmlSerializers.IntDeserializer));
      this.PIDControllerSetPointMode.PropertyChanged += new PropertyChangedEventHandler(this.PIDControllerSetPoint_PropertyChanged);
      observableCollection.Add((object) this.PIDControllerSetPointMode);
      XmlElement xmlElement2 = (XmlElement) this.cfg.settings.SelectSingleNode("//item[@number='9.01']");
      // Kept in a field so the write paths can compare an element against its XmlElement and send
      // its Value directly.
      this.UstavkaParameter = new XmlProperty<double>()
      {
        Title = DataFeeder.GetItemAttribute(xmlElement2, "name"),
        XmlElement = xmlElement2,
        Serializer = XmlSerializers.DoubleSerializer,
        Deserializer = XmlSerializers.DoubleDeserializer
      };
      observableCollection.Add((object) this.UstavkaParameter);
      XmlElement xmlElement3 = (XmlElement) this.cfg.settings.SelectSingleNode("//item[@number='9.02']");
      this.PIDControllerFeedbackSource = new ComboModel(xmlElement3, XmlSerializers.IntSerializer, new Func<XmlElement, string, int>(XmlSerializers.IntDeserializer));
      this.PIDControllerFeedbackSource.PropertyChanged += new PropertyChangedEventHandler(this.PIDControllerFeedbackSource_PropertyChanged);
      observableCollection.Add((object) this.PIDControllerFeedbackSource);
      XmlElement xmlElement4 = (XmlElement) this.cfg.settings.SelectSingleNode("//item[@number='9.03']");
      // Combos such as this one are stored in the list but are not XmlProperty<double>, so the
      // XmlProperty type checks in ReadData, WriteData and WriteComboItem act on them only if
      // ComboModel derives from one of those types.
      observableCollection.Add((object) new ComboModel(xmlElement4, XmlSerializers.IntSerializer, new Func<XmlElement, string, int>(XmlSerializers.IntDeserializer)));
      XmlElement xmlElement5 = (XmlElement) this.cfg.settings.SelectSingleNode("//item[@number='9.05']");
      observableCollection.Add((object) new XmlProperty<double>()
      {
        Title = DataFeeder.GetItemAttribute(xmlElement5, "name"),
        XmlElement = xmlElement5,
        Serializer = XmlSerializers.DoubleSerializer,
        Deserializer = XmlSerializers.DoubleDeserializer
      });
      XmlElement xmlElement6 = (XmlElement) this.cfg.settings.SelectSingleNode("//item[@number='9.06']");
      observableCollection.Add((object) new XmlProperty<double>()
      {
        Title = DataFeeder.GetItemAttribute(xmlElement6, "name"),
        XmlElement = xmlElement6,
        Serializer = XmlSerializers.DoubleSerializer,
        Deserializer = XmlSerializers.DoubleDeserializer
      });
      XmlElement xmlElement7 = (XmlElement) this.cfg.settings.SelectSingleNode("//item[@number='9.07']");
      observableCollection.Add((object) new XmlProperty<double>()
      {
        Title = DataFeeder.GetItemAttribute(xmlElement7, "name"),
        XmlElement = xmlElement7,
        Serializer = XmlSerializers.DoubleSerializer,
        Deserializer = XmlSerializers.DoubleDeserializer
      });
      XmlElement xmlElement8 = (XmlElement) this.cfg.settings.SelectSingleNode("//item[@number='9.14']");
      observableCollection.Add((object) new XmlProperty<double>()
      {
        Title = DataFeeder.GetItemAttribute(xmlElement8, "name"),
        XmlElement = xmlElement8,
        Serializer = XmlSerializers.DoubleSerializer,
        Deserializer = XmlSerializers.DoubleDeserializer
      });
      XmlElement xmlElement9 = (XmlElement) this.cfg.settings.SelectSingleNode("//item[@number='9.15']");
      observableCollection.Add((object) new XmlProperty<double>()
      {
        Title = DataFeeder.GetItemAttribute(xmlElement9, "name"),
        XmlElement = xmlElement9,
        Serializer = XmlSerializers.DoubleSerializer,
        Deserializer = XmlSerializers.DoubleDeserializer
      });
      XmlElement xmlElement10 = (XmlElement) this.cfg.settings.SelectSingleNode("//item[@number='9.16']");
      observableCollection.Add((object) new XmlProperty<double>()
      {
        Title = DataFeeder.GetItemAttribute(xmlElement10, "name"),
        XmlElement = xmlElement10,
        Serializer = XmlSerializers.DoubleSerializer,
        Deserializer = XmlSerializers.DoubleDeserializer
      });
      XmlElement xmlElement11 = (XmlElement) this.cfg.settings.SelectSingleNode("//item[@number='9.17']");
      observableCollection.Add((object) new ComboModel(xmlElement11, XmlSerializers.IntSerializer, new Func<XmlElement, string, int>(XmlSerializers.IntDeserializer)));
      // The only entry taken from the DIDO section instead of by a direct number lookup.
      observableCollection.Add((object) this.InitParam("5.24"));
      return observableCollection;
    }

    /// <summary>
    /// Returns exactly two live values. UpdateTick indexes [0] and [1], so an override must keep at
    /// least two entries in this order.
    /// </summary>
    protected virtual ObservableCollection<XmlProperty<double>> InitActualValues()
    {
      ObservableCollection<XmlProperty<double>> observableCollection = new ObservableCollection<XmlProperty<double>>();
      XmlElement xmlElement1 = (XmlElement) this.cfg.settings.SelectSingleNode("//item[@id='PIDcontroller']");
      // Evaluated from the document root because of the leading //, like the other lookups, even
      // though it is called on the PIDcontroller element.
      XmlElement xmlElement2 = (XmlElement) xmlElement1.SelectSingleNode("//item[@number='C0.01']");
      observableCollection.Add(new XmlProperty<double>()
      {
        Title = DataFeeder.GetItemAttribute(xmlElement2, "name"),
        XmlElement = xmlElement2,
        Serializer = XmlSerializers.DoubleSerializer,
        Deserializer = XmlSerializers.DoubleDeserializer
      });
      XmlElement xmlElement3 = (XmlElement) xmlElement1.SelectSingleNode("//item[@number='C0.16']");
      observableCollection.Add(new XmlProperty<double>()
      {
        Title = DataFeeder.GetItemAttribute(xmlElement3, "name"),
        XmlElement = xmlElement3,
        Serializer = XmlSerializers.DoubleSerializer,
        Deserializer = XmlSerializers.DoubleDeserializer
      });
      return observableCollection;
    }

    /// <summary>
    /// One poll cycle: reads the live values from the device, deserializes them, then queues a
    /// chart update. It returns the ReadXmlData result, or false on cancellation or error.
    /// </summary>
    protected override bool UpdateTick(CancellationToken token)
    {
      bool flag = false;
      // Unlike the other operations, this passes true as the third OpenFeeder argument.
      Result<DataFeeder> result = this.cfg.OpenFeeder((DataFeeder) null, false, true);
      if (result.IsError)
        return flag;
      DataFeeder data = result.Data;
      // Setup1 values are read from the "read" slot of each element and any other setup from
      // "read1"; every method here uses the same mapping.
      string momentString = this.SetupNumber == SetupN.Setup1 ? "read" : "read1";
      if (data != null)
      {
        try
        {
          List<XmlElement> xmlElementList = new List<XmlElement>();
          foreach (XmlProperty<double> actualValue in (Collection<XmlProperty<double>>) this.ActualValues)
            xmlElementList.Add(actualValue.XmlElement);
          // Checked before the device read, so a cancelled cycle skips it and goes to the
          // OperationCanceledException handler.
          token.ThrowIfCancellationRequested();
          DataFeeder dataFeeder = data;
          List<XmlElement> xmlElementList1 = xmlElementList;
          int index = 0;
          XmlElement[] array = new XmlElement[xmlElementList1.Count];
          foreach (XmlElement xmlElement in xmlElementList1)
          {
            XmlElement element = xmlElement;
            array[index] = element;
            ++index;
          }
          // The list is copied into an array by hand; the result is the same as calling ToArray.
          flag = dataFeeder.ReadXmlData(array, token, this.SetupNumber == SetupN.Setup1);
          foreach (XmlProperty<double> xmlProperty in (Collection<XmlProperty<double>>) this.ActualValues)
            xmlProperty.Deserialize(momentString);
        }
        catch (OperationCanceledException)
        {
          // This handler must come before the general one, because OperationCanceledException
          // derives from Exception, and otherwise a cancellation would show an error box. Both
          // paths release the link before returning false.
          data.Uninit();
          return false;
        }
        catch (Exception ex)
        {
          // Shows the error, releases the link and returns false, so no chart point is added for
          // this cycle.
          MessageWindow.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Hand);
          data.Uninit();
          return false;
        }
        data.Uninit();
      }
      // Chart collections are changed only through the uiThread delegate. When it is null, no
      // points are added, but the read result is still returned.
      if (this.uiThread != null)
        this.uiThread((Action) (() =>
        {
          // Points are added even when ReadXmlData returned false, using whatever the properties
          // hold after deserializing.
          this.AddPoint(this.TaskPoints, DateTime.Now, this.ActualValues[0].Value);
          this.AddPoint(this.ReferencePoints, DateTime.Now, this.ActualValues[1].Value);
          // Auto-scroll runs only in auto mode and once the series has more than two points. With
          // 2 points it returns early, and with 3 it scrolls the first axis.
          if (!this.ChartSettings.IsAutoModeEnable || this.TaskPoints.Count <= 2)
            return;
          this.AutoScroll(((PlotBase) this.plot).ActualModel.Axes[0]);
        }));
      return flag;
    }

    /// <summary>
    /// Converts the timestamp to the numeric value that the OxyPlot DateTimeAxis uses, so the
    /// series can lie on a time axis.
    /// </summary>
    private void AddPoint(ObservableCollection<DataPoint> points, DateTime x, double y)
    {
      points.Add(new DataPoint(DateTimeAxis.ToDouble(x), y));
    }

    /// <summary>
    /// Reads every live value, every settings property and both signal source combos in one
    /// ReadXmlData call, deserializes them into the models, then restarts polling. SetupNumber is
    /// stored first so later polls read the same slot.
    /// </summary>
    public void ReadData(SetupN setupNumber, Progress<int> progress, CancellationToken token)
    {
      this.UpdaterStop();
      this.SetupNumber = setupNumber;
      Result<DataFeeder> result = this.cfg.OpenFeeder((DataFeeder) null, false, false);
      if (result.IsError)
        return;
      DataFeeder data = result.Data;
      string momentString = setupNumber == SetupN.Setup1 ? "read" : "read1";
      if (data != null)
      {
        try
        {
          List<XmlElement> xmlElementList = new List<XmlElement>();
          foreach (XmlProperty<double> actualValue in (Collection<XmlProperty<double>>) this.ActualValues)
            xmlElementList.Add(actualValue.XmlElement);
          // Only XmlProperty<int> and XmlProperty<double> entries are collected; other kinds of
          // item in Settings are neither read here nor deserialized below.
          foreach (object setting in (Collection<object>) this.Settings)
          {
            if (setting is XmlProperty<int>)
              xmlElementList.Add((setting as XmlProperty<int>).XmlElement);
            else if (setting is XmlProperty<double>)
              xmlElementList.Add((setting as XmlProperty<double>).XmlElement);
          }
          // Added after the settings, so they are read even though they are not part of Settings.
          xmlElementList.Add(this.StartSignalSource.XmlElement);
          xmlElementList.Add(this.FrequencyXSource.XmlElement);
          // In mode 5 the UstavkaParameter element is removed from the read list, so its value in
          // the model is deserialized from whatever its XML already holds.
          if (this.PIDControllerSetPointMode.SelectedItem.Value == 5)
            xmlElementList.Remove(this.UstavkaParameter.XmlElement);
          // This overload takes a progress sink and the token; the poll path uses a different
          // overload without progress.
          data.ReadXmlData(xmlElementList.ToArray(), (IProgress<int>) progress, setupNumber == SetupN.Setup1, token);
          foreach (XmlProperty<double> xmlProperty in (Collection<XmlProperty<double>>) this.ActualValues)
            xmlProperty.Deserialize(momentString);
          foreach (object setting in (Collection<object>) this.Settings)
          {
            if (setting is XmlProperty<int>)
              (setting as XmlProperty<int>).Deserialize(momentString);
            else if (setting is XmlProperty<double>)
              (setting as XmlProperty<double>).Deserialize(momentString);
          }
          // These two always use the "read" slot, even when setupNumber is not Setup1.
          this.StartSignalSource.Deserialize("read");
          this.FrequencyXSource.Deserialize("read");
        }
        catch (Exception ex)
        {
          MessageWindow.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Hand);
        }
        data.Uninit();
      }
      this.UpdaterStart(this.UpdateTime);
    }

    /// <summary>
    /// Serializes all settings and both signal source combos into their XML, then writes them in
    /// one WriteXmlData call after the running-state check passes. In mode 5 UstavkaParameter goes
    /// out as a separate scaled word instead.
    /// </summary>
    public void WriteData(SetupN setupNumber, Progress<int> progress, CancellationToken token)
    {
      this.UpdaterStop();
      this.SetupNumber = setupNumber;
      Result<DataFeeder> result = this.cfg.OpenFeeder((DataFeeder) null, false, false);
      if (result.IsError)
        return;
      DataFeeder data = result.Data;
      string momentString = setupNumber == SetupN.Setup1 ? "read" : "read1";
      if (data != null)
      {
        try
        {
          // When the running-state check returns true, nothing is written and polling restarts.
          // The link is released before the early return, because return leaves the method from
          // inside the try and skips the Uninit call after it.
          if (DeviceHelper.CheckAndHandleRunningState(this.cfg, data))
          {
            data.Uninit();
            this.UpdaterStart(this.UpdateTime);
            return;
          }
          // Built in the same order as Settings, followed by the two signal source combos.
          List<XmlElement> xmlElementList = new List<XmlElement>();
          foreach (object setting in (Collection<object>) this.Settings)
          {
            if (setting is XmlProperty<int>)
            {
              XmlProperty<int> xmlProperty = setting as XmlProperty<int>;
              xmlElementList.Add(xmlProperty.XmlElement);
              // Serialization copies the model value into the element's momentString slot before
              // the element is written.
              xmlProperty.Serialize(momentString);
            }
            else if (setting is XmlProperty<double>)
            {
              XmlProperty<double> xmlProperty = setting as XmlProperty<double>;
              xmlElementList.Add(xmlProperty.XmlElement);
              xmlProperty.Serialize(momentString);
            }
          }
          // Always uses the "read" slot, matching ReadData, regardless of setupNumber.
          this.StartSignalSource.Serialize("read");
          this.FrequencyXSource.Serialize("read");
          xmlElementList.Add(this.StartSignalSource.XmlElement);
          xmlElementList.Add(this.FrequencyXSource.XmlElement);
          // The element is removed before the bulk write so the value is not sent twice. The
          // direct write happens first, so an OverflowException from scaling stops the bulk write
          // as well.
          if (this.PIDControllerSetPointMode.SelectedItem.Value == 5)
          {
            xmlElementList.Remove(this.UstavkaParameter.XmlElement);
            // Same scaling as the start command: a value of 12.5 becomes 1250.
            data.WriteUInt16((ushort) 4096, Convert.ToUInt16(this.UstavkaParameter.Value * 100.0), (byte) 0);
          }
          DataFeeder dataFeeder = data;
          List<XmlElement> xmlElementList1 = xmlElementList;
          int index = 0;
          XmlElement[] array = new XmlElement[xmlElementList1.Count];
          foreach (XmlElement xmlElement in xmlElementList1)
          {
            XmlElement element = xmlElement;
            array[index] = element;
            ++index;
          }
          // A null ISpecificAction is passed, so no extra action is supplied for this write.
          dataFeeder.WriteXmlData(array, (IProgress<int>) progress, setupNumber == SetupN.Setup1, token, (ISpecificAction) null);
        }
        catch (Exception ex)
        {
          MessageWindow.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Hand);
        }
        data.Uninit();
      }
      this.UpdaterStart(this.UpdateTime);
    }

    /// <summary>
    /// Writes one element, chosen by the caller, after serializing all settings into XML. Being
    /// async void, the caller cannot await it, and it resumes after UpdaterStopAsync completes.
    /// </summary>
    public async void WriteXmlItem(
      XmlElement item,
      SetupN setupNumber,
      Progress<int> progress,
      CancellationToken token)
    {
      // The only operation here that stops the updater asynchronously; the rest call UpdaterStop.
      await this.UpdaterStopAsync();
      this.SetupNumber = setupNumber;
      Result<DataFeeder> result = this.cfg.OpenFeeder((DataFeeder) null, false, false);
      // On an open failure, and also when data is null, it returns without restarting the updater,
      // because UpdaterStart sits inside the data != null block.
      if (result.IsError)
        return;
      DataFeeder data = result.Data;
      string momentString = setupNumber == SetupN.Setup1 ? "read" : "read1";
      if (data != null)
      {
        try
        {
          if (DeviceHelper.CheckAndHandleRunningState(this.cfg, data))
          {
            data.Uninit();
            this.UpdaterStart(this.UpdateTime);
            return;
          }
          List<XmlElement> xmlElementList = new List<XmlElement>();
          // Each item is tried against three types independently, so an item matching more than
          // one is serialized once per match; XmlPropertyCombo items are included here, unlike the
          // other write methods.
          foreach (object setting in (Collection<object>) this.Settings)
          {
            XmlProperty<double> xmlProperty1 = setting as XmlProperty<double>;
            XmlProperty<int> xmlProperty2 = setting as XmlProperty<int>;
            XmlPropertyCombo xmlPropertyCombo = setting as XmlPropertyCombo;
            if (xmlProperty1 != null)
              xmlProperty1.Serialize(momentString);
            if (xmlProperty2 != null)
              xmlProperty2.Serialize(momentString);
            if (xmlPropertyCombo != null)
              xmlPropertyCombo.Serialize(momentString);
          }
          // These two are deserialized, which loads the models from XML instead of writing the
          // models into it.
          this.StartSignalSource.Deserialize(momentString);
          this.FrequencyXSource.Deserialize(momentString);
          // The feedback source combo is serialized separately from the settings loop.
          this.PIDControllerFeedbackSource.Serialize(momentString);
          xmlElementList.Add(item);
          // The element is compared by reference, so only the exact XmlElement held by
          // UustavkaParameter takes this branch.
          if (item == this.UstavkaParameter.XmlElement)
          {
            // In mode 5 the element is not sent through WriteXmlData at all; only the scaled word
            // is written.
            if (this.PIDControllerSetPointMode.SelectedItem.Value == 5)
              data.WriteUInt16((ushort) 4096, Convert.ToUInt16(this.UstavkaParameter.Value * 100.0), (byte) 0);
            else
            {
              DataFeeder dataFeeder = data;
              List<XmlElement> xmlElementList1 = xmlElementList;
              int index = 0;
              XmlElement[] array = new XmlElement[xmlElementList1.Count];
              foreach (XmlElement xmlElement in xmlElementList1)
              {
                XmlElement element = xmlElement;
                array[index] = element;
                ++index;
              }
              dataFeeder.WriteXmlData(array, (IProgress<int>) progress, setupNumber == SetupN.Setup1, token, (ISpecificAction) null);
            }
          }
          else
          {
            DataFeeder dataFeeder = data;
            List<XmlElement> xmlElementList1 = xmlElementList;
            int index = 0;
            XmlElement[] array = new XmlElement[xmlElementList1.Count];
            foreach (XmlElement xmlElement in xmlElementList1)
            {
              XmlElement element = xmlElement;
              array[index] = element;
              ++index;
            }
            dataFeeder.WriteXmlData(array, (IProgress<int>) progress, setupNumber == SetupN.Setup1, token, (ISpecificAction) null);
          }
        }
        catch (Exception ex)
        {
          MessageWindow.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Hand);
        }
        data.Uninit();
        // Polling resumes only on this path, after the link is released.
        this.UpdaterStart(this.UpdateTime);
      }
    }

    /// <summary>
    /// Serializes all settings and both signal source combos, but writes only the given combo's
    /// element. The running-state check can skip the write and restart polling early.
    /// </summary>
    public void WriteComboItem(
      ComboModel item,
      SetupN setupNumber,
      Progress<int> progress,
      CancellationToken token)
    {
      this.UpdaterStop();
      this.SetupNumber = setupNumber;
      Result<DataFeeder> result = this.cfg.OpenFeeder((DataFeeder) null, false, false);
      if (result.IsError)
        return;
      DataFeeder data = result.Data;
      string momentString = setupNumber == SetupN.Setup1 ? "read" : "read1";
      if (data != null)
      {
        try
        {
          if (DeviceHelper.CheckAndHandleRunningState(this.cfg, data))
          {
            data.Uninit();
            this.UpdaterStart(this.UpdateTime);
            return;
          }
          List<XmlElement> xmlElementList = new List<XmlElement>();
          // Serialization fills every element's slot, although only item.XmlElement is sent below.
          foreach (object setting in (Collection<object>) this.Settings)
          {
            if (setting is XmlProperty<int>)
              (setting as XmlProperty<int>).Serialize(momentString);
            else if (setting is XmlProperty<double>)
              (setting as XmlProperty<double>).Serialize(momentString);
          }
          this.StartSignalSource.Serialize(momentString);
          this.FrequencyXSource.Serialize(momentString);
          // A null item throws here; the exception is shown in the message box, and the link is
          // still released afterwards.
          xmlElementList.Add(item.XmlElement);
          DataFeeder dataFeeder = data;
          List<XmlElement> xmlElementList1 = xmlElementList;
          int index = 0;
          XmlElement[] array = new XmlElement[xmlElementList1.Count];
          foreach (XmlElement xmlElement in xmlElementList1)
          {
            XmlElement element = xmlElement;
            array[index] = element;
            ++index;
          }
          dataFeeder.WriteXmlData(array, (IProgress<int>) progress, setupNumber == SetupN.Setup1, token, (ISpecificAction) null);
        }
        catch (Exception ex)
        {
          MessageWindow.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Hand);
        }
        data.Uninit();
      }
      this.UpdaterStart(this.UpdateTime);
    }
  }
}
