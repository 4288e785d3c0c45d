/*
 * A tree view item that carries a device, port or XML group, plus a link to its parent node. Plain
 * properties raise PropertyChanged only when the value really changes; the dependency-backed flags
 * also store through SetValue. Flipping IsSelectionChanged on any node re-runs highlighting across
 * the whole tree: highlights are cleared from the root down, then set on the device nodes along
 * the path from that node up to the root.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Xml;
using Configurator;

namespace modernFVC
{
    public class Node : TreeViewItem, INotifyPropertyChanged
    {
        /// <summary>
        /// The callback runs on every real change of the value, false to true or true to false, so
        /// toggling the flag either way triggers re-highlighting.
        /// </summary>
        public static readonly DependencyProperty IsSelectionChangedProperty = DependencyProperty.Register(
            "IsSelectionChanged", typeof(bool), typeof(Node),
            new UIPropertyMetadata(false, IsSelectionChangedPropertyChanged));

        public static readonly DependencyProperty IsHighlightedProperty = DependencyProperty.Register(
            "IsHighlighted", typeof(bool), typeof(Node),
            new UIPropertyMetadata(false));

        /// <summary>
        /// Highlighting uses this flag to pick which nodes on the selected path light up.
        /// </summary>
        public static readonly DependencyProperty IsDeviceProperty = DependencyProperty.Register("IsDevice",
            typeof(bool), typeof(Node), new UIPropertyMetadata(false));

        private Device _device;
        private XmlElement[] _group;
        private bool _isPort;
        private Port _port;
        private Node parentNode;
        private bool isProject;

        public Device Device
        {
            get => _device;
            set
            {
                if (Equals(_device, value))
                {
                    return;
                }

                _device = value;
                NotifyPropertyChanged();
            }
        }

        public XmlElement[] Group
        {
            get => _group;
            set
            {
                if (Equals(_group, value))
                {
                    return;
                }

                _group = value;
                NotifyPropertyChanged();
            }
        }

        public bool IsPort
        {
            get => _isPort;
            set
            {
                if (_isPort == value)
                {
                    return;
                }

                _isPort = value;
                NotifyPropertyChanged();
            }
        }

        public Port Port
        {
            get => _port;
            set
            {
                if (Equals(_port, value))
                {
                    return;
                }

                _port = value;
                NotifyPropertyChanged();
            }
        }

        public Node ParentNode
        {
            get => parentNode;
            set
            {
                if (Equals(parentNode, value))
                {
                    return;
                }

                parentNode = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// ParentNode is an explicit link kept apart from the visual tree, and the highlight walks
        /// rely on it being set for every non-root node.
        /// </summary>
        public Node(string header, Node parentNode, Port port, Device device, bool isProject = false,
            XmlElement[] group = null,
            bool isExpanded = true)
        {
            IsExpanded = isExpanded;
            Header = header;
            Device = device;
            Group = group;
            Port = port;
            ParentNode = parentNode;
            IsProject = isProject;
        }

        /// <summary>
        /// Assigning the current value returns early, so no notification is raised.
        /// </summary>
        public bool IsSelectionChanged
        {
            get => (bool) GetValue(IsSelectionChangedProperty);
            set
            {
                if (IsSelectionChanged == value)
                {
                    return;
                }

                SetValue(IsSelectionChangedProperty, value);
                NotifyPropertyChanged(nameof(IsSelectionChanged));
            }
        }

        /// <summary>
        /// The dependency object is always a Node, because the property is registered on Node.
        /// </summary>
        private static void IsSelectionChangedPropertyChanged(DependencyObject depObj,
            DependencyPropertyChangedEventArgs args)
        {
            var node = (Node) depObj;
            // Ancestors are cleared on the way up, but the loop stops at the root without clearing
            // it; the root is reset later by the path loop.
            while (node.ParentNode != null)
            {
                node.IsHighlighted = false;
                node = node.ParentNode;
            }

            var nodeChild = node.Items.Cast<Node>();
            // Visit yields every descendant of the root, and SelectMany takes their children,
            // which covers depth two and below. Adding the root's direct children covers depth
            // one. Repeats in the list only cause harmless extra assignments.
            var lstNode = node.Visit(x => x.Items.Cast<Node>(), null)
                .SelectMany(x => x.Items.Cast<Node>()).ToList();
            lstNode.AddRange(nodeChild);
            foreach (var child in lstNode)
            {
                child.IsHighlighted = false;
            }

            node = (Node) depObj;
            // Each node from the changed one up to the root gets IsHighlighted equal to its
            // IsDevice flag, so only device nodes on that path stay lit.
            for (; node != null; node = node.ParentNode)
            {
                node.IsHighlighted = node.IsDevice;
            }
        }

        /// <summary>
        /// The search starts at the item's visual parent, not at the item itself. If the walk runs
        /// past the top of the visual tree, GetParent is handed null and throws, and the catch
        /// turns that into a null result.
        /// </summary>
        public static ItemsControl GetSelectedTreeViewItemParent(TreeViewItem item)
        {
            try
            {
                var parent = VisualTreeHelper.GetParent(item);
                while (!(parent is TreeViewItem || parent is TreeView))
                {
                    parent = VisualTreeHelper.GetParent(parent);
                }

                return parent as ItemsControl;
            }
            catch (Exception)
            {
                return null;
            }
        }

        public bool IsHighlighted
        {
            get => (bool) GetValue(IsHighlightedProperty);
            set
            {
                if (IsHighlighted == value)
                {
                    return;
                }

                SetValue(IsHighlightedProperty, value);
                NotifyPropertyChanged();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the calling property's name, so setters can call this without
        /// arguments.
        /// </summary>
        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public bool IsDevice
        {
            get => (bool) GetValue(IsDeviceProperty);
            set
            {
                if (IsDevice == value)
                {
                    return;
                }

                SetValue(IsDeviceProperty, value);
                NotifyPropertyChanged();
            }
        }

        public bool IsProject
        {
            get => isProject;
            set
            {
                if (isProject == value)
                {
                    return;
                }

                isProject = value;
                NotifyPropertyChanged();
            }
        }
    }
}
