using System.ComponentModel;
using System.Xml;

namespace modernFVC.Pages
{
    /// <summary>
    /// One row of a parameter page: the item's number and name, the shown values of both setups,
    /// and whether the values equal the default and may be changed.
    /// </summary>
    public class Data : INotifyPropertyChanged
    {
        private string number, name, setup1, setup2;
        private bool isDefault, changable, isTwoSetups;

        public string Number { get => number; set { number = value; OnPropertyChanged(nameof(Number)); } }
        public string Name { get => name; set { name = value; OnPropertyChanged(nameof(Name)); } }
        public string Setup1 { get => setup1; set { setup1 = value; OnPropertyChanged(nameof(Setup1)); } }
        public string Setup2 { get => setup2; set { setup2 = value; OnPropertyChanged(nameof(Setup2)); } }
        public XmlElement XmlElement { get; set; }
        public bool IsDefault { get => isDefault; set { isDefault = value; OnPropertyChanged(nameof(IsDefault)); } }
        public bool Changable { get => changable; set { changable = value; OnPropertyChanged(nameof(Changable)); } }
        public bool IsTwoSetups { get => isTwoSetups; set { isTwoSetups = value; OnPropertyChanged(nameof(IsTwoSetups)); } }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
