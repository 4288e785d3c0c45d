/*
 * Exercises the source pickers of the task pages and the relay characteristic conversion. Task3
 * and Task subclass the view models only to reach their protected conversions. A register code
 * becomes a list of choices with one selected, and the selected choice becomes a code again. Task
 * builds its source list from a device whose settings come from an embedded template, which Drive
 * loads.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml;
using Configurator;
using modernFVC.ViewModels;
using Xunit;

namespace ModernFVC.Tests
{
    /// <summary>Rules of the fvc1/fvc3 digital and task pages.</summary>
    public class PageRuleTests
    {
        private static Device Drive(string template)
        {
            var device = new Device(null) { settings = new XmlDocument() };
            using (var stream = typeof(TaskViewModel).Assembly.GetManifestResourceStream("Templates." + template + ".xml"))
                device.settings.Load(stream);
            return device;
        }

        private class Task3 : TaskViewModel3
        {
            public Task3() : base(null, null) { }
            /// <summary>
            /// InitSourceTypes supplies a fresh choice list on each call, which ValueToSource then
            /// marks for the given code.
            /// </summary>
            public ObservableCollection<Source> Choice(int code) => ValueToSource(code, InitSourceTypes());
            public int Code(ObservableCollection<Source> sources) => SourceToValue(sources);
        }

        private class Task : TaskViewModel
        {
            /// <summary>
            /// Init must run before Tasks is read, since it fills the list from the device
            /// settings.
            /// </summary>
            public Task(Device device) : base(device, null) { Init(); }
            public ObservableCollection<Source> Choice(XmlPropertySource<int> task, int code)
            {
                task.Value = code;
                task.ValueToSource(ValueToSource);
                return task.Sources;
            }
            public int Code(XmlPropertySource<int> task)
            {
                // Value is first set to -1 so the check proves SourceToValue wrote the code rather
                // than leaving the earlier one in place.
                task.Value = -1;
                task.SourceToValue(SourceToValue);
                return task.Value;
            }
        }

        [Fact]
        public void RelayCharacteristicGoesToTheRegistersInRoundedThousandths()
        {
            // The value is multiplied by 1000 and rounded to an integer, keeping its sign: -2.5
            // gives -2500.
            Assert.Equal(700, RelaySettings.ToRegister(0.7));
            Assert.Equal(1130, RelaySettings.ToRegister(1.13));
            Assert.Equal(-2500, RelaySettings.ToRegister(-2.5));
        }

        [Theory]
        [InlineData(7, 2)]
        [InlineData(0, 4)]
        public void ReferenceSourceCodeSelectsOneChoiceAndComesBack(int code, int choice)
        {
            var vm = new Task3();
            var sources = vm.Choice(code);

            // Exactly one choice is selected. Code 7 marks the choice at index 2 and code 0 the
            // one at index 4, and converting back yields the same code.
            Assert.Equal(new[] { choice }, Enumerable.Range(0, sources.Count).Where(i => sources[i].IsSelected));
            Assert.Equal(code, vm.Code(sources));
        }

        [Fact]
        public void UnknownReferenceSourceShowsOffAndIsWrittenAsZero()
        {
            var vm = new Task3();
            var sources = vm.Choice(21);

            // A code with no matching choice selects the last one, which is written back as 0.
            Assert.True(sources.Last().IsSelected);
            Assert.Equal(0, vm.Code(sources));
        }

        [Fact]
        public void TaskPageOffersTheSourcesOfTheDriveTemplate()
        {
            var vm = new Task(Drive("template3"));
            var source2 = vm.Tasks[1];

            // The three titles come from the template3 settings. Code 7 on the second source
            // selects the choice titled "Импульсный вход 33".
            Assert.Equal(new[] { "Источник задания 1", "Источник задания 2", "Источник задания 3" }, vm.Tasks.Select(t => t.Title));
            Assert.Equal("Импульсный вход 33", vm.Choice(source2, 7).Single(s => s.IsSelected).Title);
            Assert.Equal(7, vm.Code(source2));
        }
    }
}
