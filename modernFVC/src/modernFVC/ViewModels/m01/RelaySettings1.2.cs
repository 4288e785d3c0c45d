/*
 * Holds four XmlProperty<double> settings and a collection of OxyPlot data points as a bindable
 * view model, raising PropertyChanged whenever one of them is replaced. GetAllProperties fixes the
 * order Frequency1, Frequency2, Setup1, Setup2. GetAllXmlElements repeats that order, and
 * Serialize and Deserialize walk it, passing "read" to each property. Points is not in that list,
 * so these methods never touch it. All four properties must be assigned before Serialize,
 * Deserialize or GetAllXmlElements runs, because each one is dereferenced.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Xml;
using modernFVC.Models;
using OxyPlot;

namespace modernFVC.ViewModels.m01;

public class RelaySettings1 : INotifyPropertyChanged
{
	private XmlProperty<double> frequency1;

	private XmlProperty<double> frequency2;

	private XmlProperty<double> setup1;

	private XmlProperty<double> setup2;

	private ObservableCollection<DataPoint> points;

	public XmlProperty<double> Frequency1
	{
		get
		{
			return frequency1;
		}
		set
		{
			RelaySettings1 relaySettings = this;
			// object.Equals checks reference identity first and then the type's Equals, so
			// assigning an equal value raises no event; the other setters follow the same rule.
			if (!object.Equals(frequency1, value))
			{
				frequency1 = value;
				relaySettings.OnPropertyChanged(new PropertyChangedEventArgs(nameof(Frequency1)));
			}
		}
	}

	public XmlProperty<double> Frequency2
	{
		get
		{
			return frequency2;
		}
		set
		{
			RelaySettings1 relaySettings = this;
			if (!object.Equals(frequency2, value))
			{
				frequency2 = value;
				relaySettings.OnPropertyChanged(new PropertyChangedEventArgs(nameof(Frequency2)));
			}
		}
	}

	public XmlProperty<double> Setup1
	{
		get
		{
			return setup1;
		}
		set
		{
			RelaySettings1 relaySettings = this;
			if (!object.Equals(setup1, value))
			{
				setup1 = value;
				relaySettings.OnPropertyChanged(new PropertyChangedEventArgs(nameof(Setup1)));
			}
		}
	}

	public XmlProperty<double> Setup2
	{
		get
		{
			return setup2;
		}
		set
		{
			RelaySettings1 relaySettings = this;
			if (!object.Equals(setup2, value))
			{
				setup2 = value;
				relaySettings.OnPropertyChanged(new PropertyChangedEventArgs(nameof(Setup2)));
			}
		}
	}

	public ObservableCollection<DataPoint> Points
	{
		get
		{
			return points;
		}
		set
		{
			RelaySettings1 relaySettings = this;
			if (!object.Equals(points, value))
			{
				points = value;
				relaySettings.OnPropertyChanged(new PropertyChangedEventArgs(nameof(Points)));
			}
		}
	}

	public event PropertyChangedEventHandler? PropertyChanged;

	/// <summary>
	/// A new list is built on each call, so callers can change it without affecting the fields, but
	/// its entries are the same instances the properties hold.
	/// </summary>
	public List<XmlProperty<double>> GetAllProperties()
	{
		List<XmlProperty<double>> result = new List<XmlProperty<double>> { Frequency1, Frequency2, Setup1, Setup2 };
		return result;
	}

	public XmlElement[] GetAllXmlElements()
	{
		// If any property is still null, reading its XmlElement throws a NullReferenceException.
		XmlElement[] result = new XmlElement[4]
		{
			Frequency1.XmlElement,
			Frequency2.XmlElement,
			Setup1.XmlElement,
			Setup2.XmlElement
		};
		return result;
	}

	public void Serialize()
	{
		List<XmlProperty<double>>.Enumerator enumerator = GetAllProperties().GetEnumerator();
		while (enumerator.MoveNext())
		{
			enumerator.Current.Serialize("read");
		}
	}

	public void Deserialize()
	{
		List<XmlProperty<double>>.Enumerator enumerator = GetAllProperties().GetEnumerator();
		while (enumerator.MoveNext())
		{
			enumerator.Current.Deserialize("read");
		}
	}

	protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs)
	{
		// Copying the delegate to a local first means a handler removed between the null check and
		// the call cannot cause a null invocation.
		PropertyChangedEventHandler? handler = PropertyChanged;
		if (handler != null)
		{
			handler(this, eventArgs);
		}
	}
}
