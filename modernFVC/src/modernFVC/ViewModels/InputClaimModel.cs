/*
 * Holds the editable state of one input claim for data binding: a title, an axis label, enable and
 * selection flags for current and voltage, numeric min, max and actual values for each, a setup
 * range, and a list of OxyPlot points. Most numeric values have a matching XmlElement property,
 * but this class never reads or writes XML, so callers must keep each number and its element in
 * step. Every setter compares the old and new value and returns early when they are equal.
 * Otherwise it stores the value and raises PropertyChanged with that property's name, so bound
 * views refresh only on real changes.
 */
using OxyPlot;
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Xml;

namespace modernFVC.ViewModels;

public class InputClaimModel : INotifyPropertyChanged
{
    private string _title;
    public string Title
    {
        get { return _title;}
        set 
        {
            // The static string.Equals is an ordinal, case-sensitive comparison that also treats
            // two nulls as equal. Assigning "A" twice raises one notification, and assigning null
            // to a null title raises none.
            if(string.Equals(_title, value)) return;
            _title = value;
            OnPropertyChanged(nameof(Title));
        }
    }

    /// <summary>
    /// Starts from a preset label instead of null, so a bound axis shows text before anything is
    /// assigned.
    /// </summary>
    private string _xAxisValueType = "U, В";
    public string XAxisValueType
    {
        get { return _xAxisValueType;}
        set 
        {
            if(string.Equals(_xAxisValueType, value)) return;
            _xAxisValueType = value;
            OnPropertyChanged(nameof(XAxisValueType));
        }
    }

    private bool _currentEnable;
    public bool CurrentEnable
    {
        get { return _currentEnable;}
        set
        {
            // Setting true twice raises PropertyChanged only on the first assignment.
            if(_currentEnable == value) return;
            _currentEnable = value;
            OnPropertyChanged(nameof(CurrentEnable));
        }
    }
    
    private bool _voltageEnable;
    public bool VoltageEnable
    {
        get { return _voltageEnable;}
        set
        {
            if(_voltageEnable == value) return;
            _voltageEnable = value;
            OnPropertyChanged(nameof(VoltageEnable));
        }
    }

    private XmlElement _modeEl;
    public XmlElement ModeEl 
    {
        get
        {
            return _modeEl;
        }
            set
        { 
            // object.Equals treats two nulls as equal and otherwise defers to the element's
            // Equals. Reassigning the same element instance therefore raises no event.
            if(object.Equals(_modeEl, value))
            {
                return;
            }
            _modeEl = value;
            OnPropertyChanged(nameof(ModeEl));
        }
    }

    private bool _currentSelected;
    public bool CurrentSelected
    {
        get { return _currentSelected;}
        set
        {
            if(_currentSelected == value) return;
            _currentSelected = value;
            OnPropertyChanged(nameof(CurrentSelected));
        }
    }
    
    private bool _voltageSelected;
    public bool VoltageSelected
    {
        get { return _voltageSelected;}
        set
        {
            if(_voltageSelected == value) return;
            _voltageSelected = value;
            OnPropertyChanged(nameof(VoltageSelected));
        }
    }

    /// <summary>
    /// Nothing ties this value to CurrentMax, so a minimum above the maximum is stored as given.
    /// </summary>
    private double _currentMin;
    public double CurrentMin
    {
        get { return _currentMin;}
        set
        {
            // With double ==, NaN never equals itself, so every assignment of NaN raises an event.
            // Because 0.0 == -0.0 is true, switching between positive and negative zero is
            // ignored.
            if(_currentMin == value) return;
            _currentMin = value;
            OnPropertyChanged(nameof(CurrentMin));
        }
    }
    
    private double _currentMax;
    public double CurrentMax
    {
        get { return _currentMax;}
        set
        {
            if(_currentMax == value) return;
            _currentMax = value;
            OnPropertyChanged(nameof(CurrentMax));
        }
    }

    private double _currentActualValue;
    public double CurrentActualValue
    {
        get { return _currentActualValue;}
        set
        {
            if(_currentActualValue == value) return;
            _currentActualValue = value;
            OnPropertyChanged(nameof(CurrentActualValue));
        }
    }

    /// <summary>
    /// Assigning this element does not change CurrentMin, and assigning CurrentMin does not touch
    /// this element.
    /// </summary>
    private XmlElement _currentMinEl;
    public XmlElement CurrentMinEl
    {
        get { return _currentMinEl;}
        set
        {
            if(object.Equals(_currentMinEl, value)) return;
            _currentMinEl = value;
            OnPropertyChanged(nameof(CurrentMinEl));
        }
    }
    
    private XmlElement _currentMaxEl;
    public XmlElement CurrentMaxEl
    {
        get { return _currentMaxEl;}
        set 
        {
            if(object.Equals(_currentMaxEl, value)) return;
            _currentMaxEl = value;
            OnPropertyChanged(nameof(CurrentMaxEl));
        }
    }

    private XmlElement _currentActualValueEl;
    public XmlElement CurrentActualValueEl
    {
        get { return _currentActualValueEl;}
        set
        {
            if(object.Equals(_currentActualValueEl, value)) return;
            _currentActualValueEl = value;
            OnPropertyChanged(nameof(CurrentActualValueEl));
        }
    }

    /// <summary>
    /// Follows the same change check as the current values, with the same NaN and signed-zero
    /// behaviour.
    /// </summary>
    private double _voltageMin;
    public double VoltageMin
    {
        get { return _voltageMin;}
        set
        {
            if(_voltageMin == value) return;
            _voltageMin = value;
            OnPropertyChanged(nameof(VoltageMin));
        }
    }
    
    private double _voltageMax;
    public double VoltageMax
    {
        get { return _voltageMax;}
        set
        {
            if(_voltageMax == value) return;
            _voltageMax = value;
            OnPropertyChanged(nameof(VoltageMax));
        }
    }

    private double _voltageActualValue;
    public double VoltageActualValue
    {
        get { return _voltageActualValue;}
        set
        {
            if(_voltageActualValue == value) return;
            _voltageActualValue = value;
            OnPropertyChanged(nameof(VoltageActualValue));
        }
    }

    /// <summary>
    /// Like the current elements, this is stored independently of the VoltageMin number it sits
    /// beside.
    /// </summary>
    private XmlElement _voltageMinEl;
    public XmlElement VoltageMinEl
    {
        get { return _voltageMinEl;}
        set
        {
            if(object.Equals(_voltageMinEl, value)) return;
            _voltageMinEl = value;
            OnPropertyChanged(nameof(VoltageMinEl));
        }
    }
    
    private XmlElement _voltageMaxEl;
    public XmlElement VoltageMaxEl
    {
        get { return _voltageMaxEl;}
        set 
        {
            if(object.Equals(_voltageMaxEl, value)) return;
            _voltageMaxEl = value;
            OnPropertyChanged(nameof(VoltageMaxEl));
        }
    }

    private XmlElement _voltageActualValueEl;
    public XmlElement VoltageActualValueEl
    {
        get { return _voltageActualValueEl;}
        set
        {
            if(object.Equals(_voltageActualValueEl, value)) return;
            _voltageActualValueEl = value;
            OnPropertyChanged(nameof(VoltageActualValueEl));
        }
    }
    
    /// <summary>
    /// Together with SetupMax, this is a range that has no pairing check.
    /// </summary>
    private double _setupMin;
    public double SetupMin
    {
        get { return _setupMin;}
        set
        {
            if(_setupMin == value) return;
            _setupMin = value;
            OnPropertyChanged(nameof(SetupMin));
        }
    }
    
    private double _setupMax;
    public double SetupMax
    {
        get { return _setupMax;}
        set
        {
            if(_setupMax == value) return;
            _setupMax = value;
            OnPropertyChanged(nameof(SetupMax));
        }
    }

    /// <summary>
    /// Holds an element reference only; assigning it has no effect on SetupMin.
    /// </summary>
    private XmlElement _setupMinEl;
    public XmlElement SetupMinEl
    {
        get { return _setupMinEl;}
        set
        {
            if(object.Equals(_setupMinEl, value)) return;
            _setupMinEl = value;
            OnPropertyChanged(nameof(SetupMinEl));
        }
    }
    
    private XmlElement _setupMaxEl;
    public XmlElement SetupMaxEl
    {
        get { return _setupMaxEl;}
        set 
        {
            if(object.Equals(_setupMaxEl, value)) return;
            _setupMaxEl = value;
            OnPropertyChanged(nameof(SetupMaxEl));
        }
    }

    private List<DataPoint> _points;
    public List<DataPoint> Points
    {
        get { return _points;}
        set 
        {
            // Equals on a List compares references, so adding or removing items in the existing
            // list raises nothing. To make bound plots redraw, assign a new list instance.
            if(Equals(_points, value)) return;
            _points = value;
            OnPropertyChanged(nameof(Points));   
        }
    }

    /// <summary>
    /// Raised after the backing field has been updated, so handlers that read the property see the
    /// new value.
    /// </summary>
    public event PropertyChangedEventHandler PropertyChanged;

    private void OnPropertyChanged(string propertyName)
    {
        // Wraps the name in event arguments so every setter goes through the single raising method
        // below.
        OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
    }

    protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs)
    {
        // The null-conditional call does nothing when no handler is attached. It reads the
        // delegate once, so a handler detaching between the check and the call cannot cause a null
        // dereference. Being protected, it lets derived classes raise events with prebuilt
        // arguments.
        PropertyChanged?.Invoke(this, eventArgs);
    }
    
}
