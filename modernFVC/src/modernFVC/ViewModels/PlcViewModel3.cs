/*
 * Takes the logic list built by the base PLC view model and overwrites event and action ids for
 * each logic kind. Timers, comparators and logic circuits are each filtered in collection order
 * and given ids from fixed tables. Comparators and circuits get an empty action table, so their
 * action ids stay as the base set them.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;
using Configurator;
using modernFVC.Common.PLC;

namespace modernFVC.ViewModels
{
    public class PlcViewModel3 : PlcViewModel
    {
        public PlcViewModel3(Device dev, ListBox lv) : base(dev, lv)
        {
        }

        protected override ObservableCollection<ILogic> InitLogic()
        {
            ObservableCollection<ILogic> result = base.InitLogic();

            ILogic[] timers = result.Where(x => x is Timer).ToArray();
            UpdateIds(timers, new[] {30, 31, 32, 70, 71, 72, 73, 74}, new[] {29, 30, 31, 70, 71, 72, 73, 74});

            ILogic[] comparators = result.Where(x => x is Comparator).ToArray();
            UpdateIds(comparators, new[] {22, 23, 24, 25, 50, 51}, new int[0]);

            ILogic[] circuits = result.Where(x => x is LogicCircuit).ToArray();
            UpdateIds(circuits, new[] {26, 27, 28, 29, 60, 61}, new int[0]);

            return result;
        }

        /// <summary>
        /// Gives the i-th element the i-th table entry, and elements past the table's end get the
        /// first entry; for example, a ninth timer gets event 30 and action 29.
        /// </summary>
        private void UpdateIds(ILogic[] logics, int[] eventIds, int[] actionIds)
        {
            for (var i = 0; i < logics.Length; i++)
            {
                if (actionIds.Length != 0)
                    if (i < actionIds.Length)
                        logics[i].ActionId = actionIds[i];
                    else
                        logics[i].ActionId = actionIds[0];

                if (eventIds.Length != 0)
                    if (i < eventIds.Length)
                        logics[i].EventId = eventIds[i];
                    else
                        logics[i].EventId = eventIds[0];
            }
        }
    }
}
