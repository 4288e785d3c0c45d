/*
 * Translates between a numeric source code and a choice in a fixed list of five sources. The
 * overrides let the base TaskViewModel show and edit the code as a single-choice list.
 */
using Configurator;
using modernFVC.Models;
using System.Collections.ObjectModel;
using System.Linq;

namespace modernFVC.ViewModels
{
    public class TaskViewModel3 : TaskViewModel
    {
        public TaskViewModel3(Device cfg, UiThread uiThread) : base(cfg, uiThread)
        {
        }

        /// <summary>
        /// List order matters because ValueToSource and SourceToValue address entries by index.
        /// Reordering the list changes the mapping. The last entry starts out selected.
        /// </summary>
        protected override ObservableCollection<Source> InitSourceTypes()
        {
            return new ObservableCollection<Source>
            {
                new Source(){Title = "AI1 Кл.53"},
                new Source(){Title = "AI2 Кл.54"},
                new Source(){Title = "II Кл.29"},
                new Source(){Title = "RS-485"},
                new Source(){Title = "Выкл.", IsSelected = true},
            };
        }

        /// <summary>
        /// Clears every flag and then selects exactly one entry, changing and returning the same
        /// collection. Codes 1, 2, 7 and 11 select indexes 0 to 3. Code 0 and any other code select
        /// the last entry: for example, 5 selects index 4.
        /// </summary>
        protected override ObservableCollection<Source> ValueToSource(int i, ObservableCollection<Source> sources)
        {
            foreach (var source in sources)
                source.IsSelected = false;

            switch (i)
            {
                case 1: sources[0].IsSelected = true; break;
                case 2: sources[1].IsSelected = true; break;
                case 7: sources[2].IsSelected = true; break;
                case 11: sources[3].IsSelected = true; break;
                case 0: sources[4].IsSelected = true; break;
                default: sources[4].IsSelected = true; break;
            }

            return sources;
        }

        /// <summary>
        /// Inverse mapping. With no selected entry, FirstOrDefault yields null, IndexOf gives -1
        /// and the result is 0, the same as selecting index 4.
        /// </summary>
        protected override int SourceToValue(ObservableCollection<Source> sources)
        {
            switch (sources.IndexOf(sources.FirstOrDefault(x => x.IsSelected)))
            {
                case 0: return 1;
                case 1: return 2;
                case 2: return 7;
                case 3: return 11;

                default: return 0;
            }
        }
    }
}
