/*
 * Converts an integer device code into a choice among five signal sources, and converts the chosen
 * source back into a code. ValueToSource marks the entry for a code and SourceToValue reads back
 * the code of the selected entry. Both methods depend on the list order that InitSourceTypes
 * builds.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Configurator;

namespace modernFVC.ViewModels
{
    public class TaskViewModel3 : TaskViewModel
    {
        public TaskViewModel3(Device cfg, UiThread uiThread) : base(cfg, uiThread)
        {
        }

        protected override ObservableCollection<Source> InitSourceTypes()
        {
            return new ObservableCollection<Source>()
            {
                new Source() {Title = "AI1 Кл.53"},
                new Source() {Title = "AI2 Кл.54"},
                new Source() {Title = "II Кл.29"},
                new Source() {Title = "RS-485"},
                new Source() {Title = "Выкл.", IsSelected = true},
            };
        }

        protected override ObservableCollection<Source>
            ValueToSource(int value, ObservableCollection<Source> sources)
        {
            // Clears every flag first so that only one entry ends up selected. The collection is
            // changed in place and the same instance is returned.
            foreach (var s in sources)
                s.IsSelected = false;

            // Codes 1, 2, 7 and 11 select entries 0 to 3. Code 0 and any other code, for example
            // 5, fall back to the last entry, so an unknown code reads back as 0.
            switch (value)
            {
                case 1:
                    sources[0].IsSelected = true;
                    break;
                case 2:
                    sources[1].IsSelected = true;
                    break;
                case 7:
                    sources[2].IsSelected = true;
                    break;
                case 11:
                    sources[3].IsSelected = true;
                    break;
                case 0:
                    sources[4].IsSelected = true;
                    break;
                default:
                    sources[4].IsSelected = true;
                    break;
            }

            return sources;
        }

        protected override int SourceToValue(ObservableCollection<Source> sources)
        {
            // If nothing is selected, FirstOrDefault yields null, IndexOf returns -1 and the
            // default branch returns 0.
            switch (sources.IndexOf(sources.FirstOrDefault(x => x.IsSelected)))
            {
                case 0:
                    return 1;
                case 1:
                    return 2;
                case 2:
                    return 7;
                case 3:
                    return 11;
                default:
                    return 0;
            }
        }
    }
}
