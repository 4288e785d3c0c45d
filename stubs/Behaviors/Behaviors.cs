// Stand-in for the XAML behaviors library (Behavior<T>, Interaction.Behaviors, Core.ActionCommand),
// which no served registry has: a behavior attaches to the element whose Interaction.Behaviors
// collection holds it and detaches when it is removed.
using System;
using System.Windows;
using System.Windows.Input;

namespace Microsoft.Xaml.Behaviors
{
    public abstract class Behavior : Freezable
    {
        /// <summary>
        /// This property is public in this stub, whereas the library declares AssociatedObject
        /// protected.
        /// </summary>
        public DependencyObject AssociatedObject { get; private set; }

        /// <summary>
        /// This stub attaches without checks, unlike the library, where attaching a
        /// Behavior&lt;T&gt; to an object that is not a T throws, as does attaching a behavior
        /// already attached to another object.
        /// </summary>
        public void Attach(DependencyObject associatedObject)
        {
            AssociatedObject = associatedObject;
            OnAttached();
        }

        public void Detach()
        {
            OnDetaching();
            AssociatedObject = null;
        }

        protected virtual void OnAttached() { }
        protected virtual void OnDetaching() { }

        protected override Freezable CreateInstanceCore() => (Freezable)Activator.CreateInstance(GetType());
    }

    public abstract class Behavior<T> : Behavior where T : DependencyObject
    {
        public new T AssociatedObject => (T)base.AssociatedObject;
    }

    /// <summary>Behaviors of one element; adding one attaches it, removing one detaches it.</summary>
    public class BehaviorCollection : FreezableCollection<Behavior>
    {
        internal DependencyObject Owner;

        public BehaviorCollection()
        {
            ((System.Collections.Specialized.INotifyCollectionChanged)this).CollectionChanged += (s, e) =>
            {
                if (e.OldItems != null)
                    foreach (Behavior b in e.OldItems) b.Detach();
                if (e.NewItems != null && Owner != null)
                    foreach (Behavior b in e.NewItems) b.Attach(Owner);
            };
        }

        protected override Freezable CreateInstanceCore() => new BehaviorCollection();
    }

    public static class Interaction
    {
        private static readonly DependencyProperty BehaviorsProperty = DependencyProperty.RegisterAttached(
            "ShadowBehaviors", typeof(BehaviorCollection), typeof(Interaction), new PropertyMetadata(null));

        public static BehaviorCollection GetBehaviors(DependencyObject obj)
        {
            var behaviors = (BehaviorCollection)obj.GetValue(BehaviorsProperty);
            if (behaviors == null)
            {
                behaviors = new BehaviorCollection { Owner = obj };
                obj.SetValue(BehaviorsProperty, behaviors);
            }
            return behaviors;
        }
    }
}

namespace Microsoft.Xaml.Behaviors.Core
{
    /// <summary>Command that runs the action it was made with.</summary>
    public class ActionCommand : ICommand
    {
        private readonly Action action;

        public ActionCommand(Action action)
        {
            this.action = action;
        }

        public event EventHandler CanExecuteChanged { add { } remove { } }

        public bool CanExecute(object parameter) => true;

        public void Execute(object parameter) => action();
    }
}
