/*
 * Edits a device's PLC program as a list of event/action blocks plus comparator, timer and
 * logic-circuit elements, all backed by XmlElements selected from the device settings document by
 * item number. Init builds the blocks, the logic elements and four single settings from that XML,
 * then wires the commands whose handlers work on Blocks and Logics. A block counts as empty when
 * its action index is 0. The add, remove and sort operations keep the used blocks packed at the
 * front by moving Event and Action values between fixed block objects, not by moving the objects.
 * After each change, UpdateBlockVisibility recomputes the enable flags, the logic links and the
 * two summary flags, and edits are saved to both the "read" and "read1" tags. ReadData, WriteData
 * and Reset exchange the XML elements with the device through a DataFeeder opened for each call.
 */
using Configurator;
using modernFVC.Common;
using modernFVC.Common.PLC;
using modernFVC.Models;
using modernFVC.Views;
using modernFVC.Views.PLC;
using Jalmenex.Base;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Xml;
using Timer = modernFVC.Common.PLC.Timer;

namespace modernFVC.ViewModels
{
    /// <summary>
    /// The index-based operations assume that each block's Number equals its position in Blocks, as
    /// InitPlcBlocks sets it up.
    /// </summary>
    public class PlcViewModel : BaseViewModel
    {
        private ObservableCollection<PlcBlock> blocks;
        private ObservableCollection<ILogic> logics;

        /// <summary>
        /// Replacing the collection raises a change notification, but add, remove and sort never
        /// replace it; they change values inside the existing blocks.
        /// </summary>
        public ObservableCollection<PlcBlock> Blocks
        {
            get => blocks;
            set
            {
                if (Equals(blocks, value))
                    return;
                blocks = value;
                OnPropertyChanged(nameof(Blocks));
            }
        }

        /// <summary>
        /// Holds comparators first, then timers, then logic circuits, in the order InitLogic adds
        /// them. Lookups by id return the first match in that order.
        /// </summary>
        public ObservableCollection<ILogic> Logics
        {
            get => logics;
            set
            {
                if (Equals(logics, value))
                    return;
                logics = value;
                OnPropertyChanged(nameof(Logics));
            }
        }

        private bool isNoBlocks = true;
        /// <summary>
        /// Stays true until UpdateBlockVisibility finds at least one block whose action is not 0.
        /// </summary>
        public bool IsNoBlocks
        {
            get => isNoBlocks;
            set
            {
                if (isNoBlocks == value)
                    return;
                isNoBlocks = value;
                OnPropertyChanged("IsNoBlocks");
            }
        }

        private bool isHaveEmptyBlocks = true;
        /// <summary>
        /// True while any block is disabled, which is where AddPlcBlock places a new block. It
        /// starts true before the first refresh.
        /// </summary>
        public bool IsHaveEmptyBlocks
        {
            get => isHaveEmptyBlocks;
            set
            {
                if (isHaveEmptyBlocks == value)
                    return;
                isHaveEmptyBlocks = value;
                OnPropertyChanged("IsHaveEmptyBlocks");
            }
        }

        /// <summary>
        /// The four single-valued PLC settings come from items 13-00 to 13-03 in InitPlcSettings.
        /// </summary>
        private XmlPropertyCombo plcMode;
        public XmlPropertyCombo PlcMode
        {
            get => plcMode;
            set
            {
                if (Equals(plcMode, value))
                    return;
                plcMode = value;
                OnPropertyChanged(nameof(PlcMode));
            }
        }

        private XmlPropertyCombo startEvent;
        public XmlPropertyCombo StartEvent
        {
            get => startEvent;
            set
            {
                if (Equals(startEvent, value))
                    return;
                startEvent = value;
                OnPropertyChanged(nameof(StartEvent));
            }
        }

        private XmlPropertyCombo stopEvent;
        public XmlPropertyCombo StopEvent
        {
            get => stopEvent;
            set
            {
                if (Equals(stopEvent, value))
                    return;
                stopEvent = value;
                OnPropertyChanged(nameof(StopEvent));
            }
        }

        private XmlPropertyCombo resetPlc;

        /// <summary>
        /// Unlike the other three settings, this one is private and is left out of SaveSettings and
        /// WriteData. Only Reset sends it to the device.
        /// </summary>
        private XmlPropertyCombo ResetPlc
        {
            get => resetPlc;
            set
            {
                if (Equals(resetPlc, value))
                    return;
                resetPlc = value;
                OnPropertyChanged(nameof(ResetPlc));
            }
        }

        private System.Windows.Input.ICommand eventLogicCheckCommand;
        public System.Windows.Input.ICommand EventLogicCheckCommand
        {
            get => eventLogicCheckCommand;
            set
            {
                if (Equals(eventLogicCheckCommand, value))
                    return;
                eventLogicCheckCommand = value;
                OnPropertyChanged(nameof(EventLogicCheckCommand));
            }
        }

        private System.Windows.Input.ICommand actionLogicCheckCommand;
        public System.Windows.Input.ICommand ActionLogicCheckCommand
        {
            get => actionLogicCheckCommand;
            set
            {
                if (Equals(actionLogicCheckCommand, value))
                    return;
                actionLogicCheckCommand = value;
                OnPropertyChanged(nameof(ActionLogicCheckCommand));
            }
        }

        private System.Windows.Input.ICommand logicCommand;
        public System.Windows.Input.ICommand LogicCommand
        {
            get => logicCommand;
            set
            {
                if (Equals(logicCommand, value))
                    return;
                logicCommand = value;
                OnPropertyChanged(nameof(LogicCommand));
            }
        }

        private System.Windows.Input.ICommand addBlockCommand;
        public System.Windows.Input.ICommand AddBlockCommand
        {
            get => addBlockCommand;
            set
            {
                if (Equals(addBlockCommand, value))
                    return;
                addBlockCommand = value;
                OnPropertyChanged(nameof(AddBlockCommand));
            }
        }

        private System.Windows.Input.ICommand removeBlockCommand;
        public System.Windows.Input.ICommand RemoveBlockCommand
        {
            get => removeBlockCommand;
            set
            {
                if (Equals(removeBlockCommand, value))
                    return;
                removeBlockCommand = value;
                OnPropertyChanged(nameof(RemoveBlockCommand));
            }
        }

        /// <summary>
        /// Supplies the settings XmlDocument and opens the DataFeeder connections.
        /// </summary>
        private Device dev;
        /// <summary>
        /// List control showing Blocks; it is used only to scroll a newly inserted block into view.
        /// </summary>
        private ListBox lv;

        /// <summary>
        /// Nothing is built here. Init must run before the commands, LoadSettings or the data
        /// methods are used, because they all dereference Blocks, Logics and the settings created
        /// there.
        /// </summary>
        public PlcViewModel(Device dev, ListBox lv) : base(null)
        {
            this.dev = dev;
            this.lv = lv;
        }

        public override void Init()
        {
            base.Init();

            // Logics must be built before any check command runs, because those commands resolve
            // links through it. InitPlcSettings must run before LoadSettings, which dereferences
            // PlcMode and the other settings.
            Blocks = InitPlcBlocks();
            Logics = InitLogic();

            InitPlcSettings();

            EventLogicCheckCommand = new ActionCommand((b) =>
            {
                if (!(b is PlcBlock block))
                    return;

                // Event.Value is the selected index into Items, and that item's own Value is the
                // id matched against EventId. For example, an item value of 23 links comparator 1,
                // whose EventId is 22 + 1.
                int eventValue = block.Event.Items[block.Event.Value].Value;
                block.Event.Logic = CheckEventLogicType(eventValue);
            }, true);

            ActionLogicCheckCommand = new ActionCommand((b) =>
            {
                if (!(b is PlcBlock block))
                    return;

                // Same lookup against ActionId, which InitLogic assigns only for timers; an item
                // value of 29 links timer 0.
                int actionValue = block.Action.Items[block.Action.Value].Value;
                block.Action.Logic = CheckActionLogicType(actionValue);

                // Choosing index 0 empties the block, so the list is compacted to close the gap
                // and the flags are refreshed.
                if (block.Action.Value == 0)
                {
                    SortPlcBlocks(Blocks.ToArray());
                    UpdateBlockVisibility(Blocks);
                }
                
            }, true);

            LogicCommand = new ActionCommand((l) =>
            {
                if (!(l is ILogic logic))
                    return;

                // Opens a modal editor for the element's type, bound to the "read" tag. The three
                // type checks are independent, so an element of none of these types opens nothing.
                if (logic is Timer)
                    new TimerWindow((Timer)logic, "read").ShowDialog(App.GetLastWindow());

                if (logic is Comparator)
                    new ComparatorWindow((Comparator)logic, "read").ShowDialog(App.GetLastWindow());

                if (logic is LogicCircuit)
                    new LogicCircuitWindow((LogicCircuit)logic, "read").ShowDialog(App.GetLastWindow());

            }, true);

            AddBlockCommand = new ActionCommand((l) =>
            {
                // Without a block parameter, the first empty slot is used. With one, a new block
                // is inserted right after it.
                PlcBlock block = l as PlcBlock;
                if (block == null)
                {
                    AddPlcBlock(Blocks.ToArray());
                    return;
                }

                AddPlcBlock(block.Number, Blocks.ToArray());

                // The inserted block takes the position, and so the Number, one past the
                // parameter. When the parameter is the last block, no insertion happens and
                // nothing is scrolled.
                PlcBlock insertedBlock = Blocks.LastOrDefault(x => x.Number == block.Number + 1);
                if (insertedBlock != null)
                {
                    lv.ScrollIntoView(insertedBlock);
                }
                
            }, true);

            RemoveBlockCommand = new ActionCommand((l) =>
            {
                // Parameters that are not blocks are ignored.
                if (l is PlcBlock block)
                    RemovePlcBlock(block.Number, Blocks.ToArray());

            }, true);


        }     


        protected override void VisibleChanged(bool visible)
        {
            base.VisibleChanged(visible);
            // Showing the view reloads everything from the XML, and hiding it writes the edits
            // back.
            if (visible)
                LoadSettings();
            else
                SaveSettings();
        }

        public void LoadSettings()
        {
            foreach (var item in Blocks)
            {
                // Blocks and logic elements load from the "read" tag only, even though
                // SaveSettings writes both tags.
                item.Event.Deserialize("read");
                item.Action.Deserialize("read");
            }
            foreach (var item in Logics)
            {
                item.Deserialize("read");
            }

            // Loaded values may contain gaps, so the blocks are compacted before the flags and
            // logic links are computed.
            SortPlcBlocks(Blocks.ToArray());
            UpdateBlockVisibility(Blocks);

            PlcMode.Deserialize("read");
            StartEvent.Deserialize("read");
            StopEvent.Deserialize("read");
            ResetPlc.Deserialize("read");

        }

        public void SaveSettings()
        {
            // Local helper that writes every block, every logic element and the three public
            // settings to one tag. ResetPlc is not included.
            void write(string tag)
            {
                foreach (var item in Blocks)
                {
                    item.Action.Serialize(tag);
                    item.Event.Serialize(tag);
                }
                foreach (var item in Logics)
                {
                    item.Serialize(tag);
                }

                PlcMode.Serialize(tag);
                StartEvent.Serialize(tag);
                StopEvent.Serialize(tag);
            }

            // Both setup tags receive the same current values.
            write("read");
            write("read1");
        }

        private void UpdateBlockVisibility(IList<PlcBlock> blocks)
        {
            // Starts true and is cleared by the first enabled block, so an empty list leaves it
            // true.
            IsNoBlocks = true;
            foreach (var item in blocks)
            {
                // Enablement depends only on the action index; the event value plays no part.
                item.IsEnable = item.Action.Value != 0;
                // Values move between blocks when the list is compacted, so the links follow them.
                item.Event.Logic = CheckEventLogicType(item.Event.Items[item.Event.Value].Value);
                // A lookup returns null when no logic element has the id, which clears the link.
                item.Action.Logic = CheckActionLogicType(item.Action.Items[item.Action.Value].Value);

                if (item.IsEnable)
                    IsNoBlocks = false;
            }

            // Uses the Blocks property rather than the parameter. Every caller passes Blocks, so
            // the two agree.
            IsHaveEmptyBlocks = CheckEmptyBlocks(Blocks);
        }

        /// <summary>
        /// Returns true at the first disabled block; an empty list returns false.
        /// </summary>
        private bool CheckEmptyBlocks(IList<PlcBlock> blocks)
        {
            foreach (var block in blocks)
            {
                if (!block.IsEnable)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the first element in Logics order whose EventId matches, or null if none does.
        /// </summary>
        private ILogic CheckEventLogicType(int value)
        {
            return Logics.FirstOrDefault(x => x.EventId == value);
        }

        private ILogic CheckActionLogicType(int value)
        {
            return Logics.FirstOrDefault(x => x.ActionId == value);
        }

        protected virtual ObservableCollection<PlcBlock> InitPlcBlocks()
        {
            ObservableCollection<PlcBlock> blocks = new ObservableCollection<PlcBlock>();

            // Event items (13-51) and action items (13-52) are paired by position. The event
            // list's count decides how many blocks exist, so each one needs a matching action
            // node.
            XmlNodeList logicNodes = this.dev.settings.SelectNodes("//item[@number='13-51']");
            XmlNodeList actionNodes = this.dev.settings.SelectNodes("//item[@number='13-52']");

            for (int i = 0; i < logicNodes.Count; i++)
            {
                // Number is set to the position, which the add, remove and GetFirstNotEmpty logic
                // relies on.
                blocks.Add(new PlcBlock()
                {
                    Number = i,

                    Event = new PlcPropety(GetItemValues1(logicNodes[i] as XmlElement))
                    {
                        XmlElement = logicNodes[i] as XmlElement,
                        Serializer = XmlSerializers.ComboSerializer,
                        Deserializer = XmlSerializers.ComboDeserializer
                    },
                    Action = new PlcPropety(GetItemValues1(actionNodes[i] as XmlElement))
                    {
                        XmlElement = actionNodes[i] as XmlElement,
                        Serializer = XmlSerializers.ComboSerializer,
                        Deserializer = XmlSerializers.ComboDeserializer
                    }
                });
            }

            return blocks;
        }

        protected virtual ObservableCollection<ILogic> InitLogic()
        {
            ObservableCollection<ILogic> _logics = new ObservableCollection<ILogic>();

            // The three comparator lists are paired by index, and the operand list sets the count.
            var operand = this.dev.settings.SelectNodes("//item[@number='13-10']");
            var op = this.dev.settings.SelectNodes("//item[@number='13-11']");
            var compareVal = this.dev.settings.SelectNodes("//item[@number='13-12']");

            for (int i = 0; i < operand.Count; i++)
            {
                // Comparator i answers to event id 22 + i; for example, comparators 0 to 3 get 22
                // to 25, just below the logic circuits' 26.
                _logics.Add(new Comparator()
                {
                    Operand = new PlcPropety(GetItemValues1(operand[i] as XmlElement))
                    {
                        XmlElement = operand[i] as XmlElement,
                        Serializer = XmlSerializers.ComboSerializer,
                        Deserializer = XmlSerializers.ComboDeserializer
                    },
                    Operator = new PlcPropety(GetItemValues1(op[i] as XmlElement))
                    {
                        XmlElement = op[i] as XmlElement,
                        Serializer = XmlSerializers.ComboSerializer,
                        Deserializer = XmlSerializers.ComboDeserializer
                    },

                    CompareValue = new XmlProperty<double>()
                    {
                        XmlElement = compareVal[i] as XmlElement,
                        Serializer = XmlSerializers.DoubleSerializer,
                        Deserializer = XmlSerializers.DoubleDeserializer
                    },

                    EventId = 22 + i,
                    Number = i
                });
            }

            // Each timer uses one 13-20 item for its timeout and gets event id 30 + i and action
            // id 29 + i. So timer 0 answers to action 29 and event 30, and timer 1 to action 30
            // and event 31.
            var timeOut = this.dev.settings.SelectNodes("//item[@number='13-20']");

            for (int i = 0; i < timeOut.Count; i++)
            {
                _logics.Add(new Timer()
                {
                    TimeOut = new XmlProperty<double>()
                    {
                        XmlElement = timeOut[i] as XmlElement,
                        Serializer = XmlSerializers.DoubleSerializer,
                        Deserializer = XmlSerializers.DoubleDeserializer
                    },

                    EventId = 30 + i,
                    ActionId = 29 + i,
                    Number = i
                });
            }

            // Five item lists are paired by index for the logic circuits, and the 13-40 list sets
            // the count. Circuit i answers to event id 26 + i.
            var variable1 = this.dev.settings.SelectNodes("//item[@number='13-40']");
            var operator1 = this.dev.settings.SelectNodes("//item[@number='13-41']");
            var variable2 = this.dev.settings.SelectNodes("//item[@number='13-42']");
            var operator2 = this.dev.settings.SelectNodes("//item[@number='13-43']");
            var variable3 = this.dev.settings.SelectNodes("//item[@number='13-44']");

            for (int i = 0; i < variable1.Count; i++)
            {
                _logics.Add(new LogicCircuit()
                {
                    Variable1 = new PlcPropety(GetItemValues1(variable1[i] as XmlElement))
                    {
                        XmlElement = variable1[i] as XmlElement,
                        Serializer = XmlSerializers.ComboSerializer,
                        Deserializer = XmlSerializers.ComboDeserializer
                    },
                    Variable2 = new PlcPropety(GetItemValues1(variable2[i] as XmlElement))
                    {
                        XmlElement = variable2[i] as XmlElement,
                        Serializer = XmlSerializers.ComboSerializer,
                        Deserializer = XmlSerializers.ComboDeserializer
                    },
                    Variable3 = new PlcPropety(GetItemValues1(variable3[i] as XmlElement))
                    {
                        XmlElement = variable3[i] as XmlElement,
                        Serializer = XmlSerializers.ComboSerializer,
                        Deserializer = XmlSerializers.ComboDeserializer
                    },

                    Operator1 = new PlcPropety(GetItemValues1(operator1[i] as XmlElement))
                    {
                        XmlElement = operator1[i] as XmlElement,
                        Serializer = XmlSerializers.ComboSerializer,
                        Deserializer = XmlSerializers.ComboDeserializer
                    },

                    Operator2 = new PlcPropety(GetItemValues1(operator2[i] as XmlElement))
                    {
                        XmlElement = operator2[i] as XmlElement,
                        Serializer = XmlSerializers.ComboSerializer,
                        Deserializer = XmlSerializers.ComboDeserializer
                    },

                    EventId = 26 + i,
                    Number = i
                });
            }

            // Because id lookups take the first match, a comparator wins over a timer or logic
            // circuit with the same event id, and a timer wins over a logic circuit.
            return _logics;
        }

        protected virtual void InitPlcSettings()
        {
            // The direct cast throws InvalidCastException if the selected node is not an element.
            // A missing node passes through as null.
            var node = (XmlElement)this.dev.settings.SelectSingleNode("//item[@number='13-00']");
            this.PlcMode = new XmlPropertyCombo(GetItemValues1(node))
            {
                XmlElement = node,
                Serializer = XmlSerializers.ComboSerializer,
                Deserializer = XmlSerializers.ComboDeserializer
            };

            node = (XmlElement)this.dev.settings.SelectSingleNode("//item[@number='13-01']");
            this.StartEvent = new XmlPropertyCombo(GetItemValues1(node))
            {
                XmlElement = node,
                Serializer = XmlSerializers.ComboSerializer,
                Deserializer = XmlSerializers.ComboDeserializer
            };

            node = (XmlElement)this.dev.settings.SelectSingleNode("//item[@number='13-02']");
            this.StopEvent = new XmlPropertyCombo(GetItemValues1(node))
            {
                XmlElement = node,
                Serializer = XmlSerializers.ComboSerializer,
                Deserializer = XmlSerializers.ComboDeserializer
            };

            node = (XmlElement)this.dev.settings.SelectSingleNode("//item[@number='13-03']");
            this.ResetPlc = new XmlPropertyCombo(GetItemValues1(node))
            {
                XmlElement = node,
                Serializer = XmlSerializers.ComboSerializer,
                Deserializer = XmlSerializers.ComboDeserializer
            };
        }

        /// <summary>
        /// Moves every block with a non-zero action toward the front, keeping their relative order.
        /// In each pass, an empty block takes the next block's event and action and leaves that
        /// block empty, and Length passes close any pattern of gaps. For example, actions [0,5,0,7]
        /// become [5,0,7,0] after the first pass and [5,7,0,0] after the second.
        /// </summary>
        public void SortPlcBlocks(PlcBlock[] blocks)
        {
            for (int i = 0; i < blocks.Length; i++)
            {
                for (int j = 0; j < blocks.Length - 1; j++)
                {
                    // The empty block's own event value is overwritten, so an event chosen on a
                    // block without an action is discarded.
                    if (blocks[j].Action.Value == 0)
                    {
                        blocks[j].Event.Value = blocks[j + 1].Event.Value;
                        blocks[j].Action.Value = blocks[j + 1].Action.Value;

                        blocks[j + 1].Event.Value = 0;
                        blocks[j + 1].Action.Value = 0;
                    }
                }
            }
            // Refreshes IsEnable and the logic links, because the values may now sit on different
            // block objects.
            UpdateBlockVisibility(Blocks);
        }

        /// <summary>
        /// Добавляет первый доступный блок
        /// </summary>
        private void AddPlcBlock(PlcBlock[] blocks)
        {
            // Since the list is kept compacted, the first disabled block follows the last used
            // one. When no block is disabled, nothing changes, but the refresh and save still run.
            foreach (var block in blocks)
            {
                if (!block.IsEnable)
                {
                    // Action index 1 is the first non-zero choice, which marks the block as used.
                    block.Action.Value = 1;
                    block.IsEnable = true;
                    break;
                }
            }
            UpdateBlockVisibility(Blocks);
            SaveSettings();
        }

        private void AddPlcBlock(int previvousBlockNumber, PlcBlock[] blocks)
        {
            // Walks from the second-to-last block down to the one after the insertion point,
            // copying each block's values one slot later and resetting it to event 0, action 1.
            // The last block's previous values are overwritten. For example, with four blocks and
            // previvousBlockNumber 0, block 3 takes block 2's values, block 2 takes block 1's, and
            // block 1 ends up as the new block.
            for (int i = blocks.Length - 2; i > previvousBlockNumber; i--)
            {
                blocks[i + 1].Event.Value = blocks[i].Event.Value;
                blocks[i + 1].Action.Value = blocks[i].Action.Value;
                blocks[i].Event.Value = 0;
                blocks[i].Action.Value = 1;
            }

            // When inserting after the second-to-last block, the loop does not run, so the last
            // block becomes the new one here. Inserting after the last block changes nothing.
            if (previvousBlockNumber == blocks.Length - 2)
            {
                int ind = blocks.Length - 1;
                blocks[ind].Event.Value = 0;
                blocks[ind].Action.Value = 1;
            }

            UpdateBlockVisibility(Blocks);
            SaveSettings();
        }

        /// <summary>
        /// Removes block blockId by pulling the next used block into each position from blockId
        /// onward and clearing the source. The first position with no used block after it is
        /// cleared and disabled, which ends the walk. For example, with actions [3,4,0,6] and
        /// blockId 1, block 1 takes 6 from block 3, then block 2 finds nothing and is cleared,
        /// giving [3,6,0,0].
        /// </summary>
        private void RemovePlcBlock(int blockId, PlcBlock[] blocks)
        {
            for (int i = blockId; i < blocks.Length; i++)
            {
                var block = GetFirstNotEmpty(i + 1, blocks);
                if (block == null)
                {
                    blocks[i].Event.Value = 0;
                    blocks[i].Action.Value = 0;
                    blocks[i].IsEnable = false;
                    break;
                }
                else
                {
                    blocks[i].Event.Value = block.Event.Value;
                    blocks[i].Action.Value = block.Action.Value;
                    block.Event.Value = 0;
                    block.Action.Value = 0;
                }
            }

            UpdateBlockVisibility(Blocks);
            SaveSettings();
        }

        private PlcBlock GetFirstNotEmpty(int start,PlcBlock[] blocks)
        {
            // Matches by Number rather than array index, which is equivalent because Number equals
            // the position. Returns null when no later block has a non-zero action.
            return blocks.FirstOrDefault(x => x.Number >= start && x.Action.Value != 0);
        }

        public bool Reset()
        {
            // A null feeder makes the method return false without touching ResetPlc.
            DataFeeder feeder = this.dev.OpenFeeder();

            bool resetStatus = false;
            if (feeder != null)
            {
                try
                {
                    // Only the reset element is sent, with value 1. The following 0 is stored only
                    // in the XML and is not written to the device here.
                    ResetPlc.Value = 1;
                    ResetPlc.Serialize("read");

                    // The token comes from a source that nothing keeps, so this write cannot be
                    // cancelled.
                    feeder.WriteXmlData(new[] { ResetPlc.XmlElement }, new CancellationTokenSource().Token, null, true);
                    ResetPlc.Value = 0;
                    ResetPlc.Serialize("read");

                    resetStatus = true;
                }
                catch (Exception ex)
                {
                    // Failures are shown in a message box and leave resetStatus false, and the
                    // feeder is released on both paths.
                    MessageWindow.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                }
                feeder.Uninit();
            }
            return resetStatus;
        }

        public void ReadData(SetupN setupNumber, Progress<int> progress, CancellationToken token)
        {
            DataFeeder feeder = this.dev.OpenFeeder();

            // Setup1 uses the "read" tag and any other setup uses "read1". The same choice is
            // passed to the feeder as a boolean.
            string xmlTag = setupNumber == SetupN.Setup1 ? "read" : "read1";

            if (feeder != null)
            {
                try
                {
                    // Collects the event and action elements of every block, then the four
                    // settings. Logic elements are not transferred.
                    var elements = new List<XmlElement>();
                    foreach (var item in Blocks)
                    {
                        elements.Add(item.Event.XmlElement);
                        elements.Add(item.Action.XmlElement);
                    }
                    elements.Add(PlcMode.XmlElement);
                    elements.Add(StartEvent.XmlElement);
                    elements.Add(StopEvent.XmlElement);
                    elements.Add(ResetPlc.XmlElement);


                    feeder.ReadXmlData(elements.ToArray(), progress, setupNumber == SetupN.Setup1, token);

                    foreach (var item in Blocks)
                    {
                        // Block values come from the chosen setup's tag, while the four settings
                        // are always taken from "read".
                        item.Action.Deserialize(xmlTag);
                        item.Event.Deserialize(xmlTag);
                    }

                    PlcMode.Deserialize("read");
                    StartEvent.Deserialize("read");
                    StopEvent.Deserialize("read");
                    ResetPlc.Deserialize("read");
                }
                catch (Exception ex)
                {
                    MessageWindow.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                }
                feeder.Uninit();
            }
            // Runs even when there is no feeder or the read failed, so the flags and links match
            // whatever the blocks now hold.
            UpdateBlockVisibility(Blocks);


        }

        public void WriteData(SetupN setupNumber, Progress<int> progress, CancellationToken token)
        {
            DataFeeder feeder = this.dev.OpenFeeder();

            string xmlTag = setupNumber == SetupN.Setup1 ? "read" : "read1";

            if (feeder != null)
            {
                try
                {
                    var elements = new List<XmlElement>();
                    foreach (var item in Blocks)
                    {
                        // Each block is serialized into the setup's tag before its element is
                        // queued, so the device receives the current edits.
                        item.Action.Serialize(xmlTag);
                        item.Event.Serialize(xmlTag);

                        elements.Add(item.Event.XmlElement);
                        elements.Add(item.Action.XmlElement);

                    }
                    // The three public settings are serialized to "read" whatever the setup is,
                    // and ResetPlc is not sent.
                    PlcMode.Serialize("read");
                    StartEvent.Serialize("read");
                    StopEvent.Serialize("read");
                    elements.Add(PlcMode.XmlElement);
                    elements.Add(StartEvent.XmlElement);
                    elements.Add(StopEvent.XmlElement);

                    feeder.WriteXmlData(elements.ToArray(), progress, setupNumber == SetupN.Setup1, token, null);
                    
                }
                catch (Exception ex)
                {
                    MessageWindow.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                }
                // Released both after success and after a handled failure; no refresh follows,
                // since nothing is read back.
                feeder.Uninit();
            }
        }

    }
}
