// Stand-in for System.Windows.Interactivity (Interaction.Behaviors, BehaviorCollection): not served by any registry here.
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/expression/2010/interactivity", "System.Windows.Interactivity")]

namespace System.Windows.Interactivity
{
    /// <summary>The behaviours of one object; each one added is attached to it, each one removed is detached.</summary>
    public sealed class BehaviorCollection : FreezableCollection<Behavior>
    {
        private readonly DependencyObject m_owner;

        internal BehaviorCollection(DependencyObject owner)
        {
            m_owner = owner;
            ((INotifyCollectionChanged)this).CollectionChanged += OnCollectionChanged;
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                foreach (Behavior behavior in e.OldItems) behavior.Detach();
            }
            if (e.NewItems != null)
            {
                foreach (Behavior behavior in e.NewItems) behavior.Attach(m_owner);
            }
        }

        protected override Freezable CreateInstanceCore()
        {
            return new BehaviorCollection(m_owner);
        }
    }

    /// <summary>Holds the Behaviors attached property that XAML fills with &lt;i:Interaction.Behaviors&gt;.</summary>
    public static class Interaction
    {
        // Kept under its own name and created by GetBehaviors, so XAML always adds to an existing collection.
        private static readonly DependencyProperty BehaviorsStoreProperty =
            DependencyProperty.RegisterAttached("BehaviorsStore", typeof(BehaviorCollection), typeof(Interaction), new PropertyMetadata(null));

        /// <summary>The object's behaviours, created empty on first use.</summary>
        public static BehaviorCollection GetBehaviors(DependencyObject obj)
        {
            BehaviorCollection behaviors = (BehaviorCollection)obj.GetValue(BehaviorsStoreProperty);
            if (behaviors == null)
            {
                behaviors = new BehaviorCollection(obj);
                obj.SetValue(BehaviorsStoreProperty, behaviors);
            }
            return behaviors;
        }
    }
}
