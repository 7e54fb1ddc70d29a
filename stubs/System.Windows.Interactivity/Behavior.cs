// Stand-in for System.Windows.Interactivity (Behavior, Behavior<T>): not served by any registry here.
using System;
using System.Windows;
using System.Windows.Media.Animation;

namespace System.Windows.Interactivity
{
    /// <summary>
    /// Adds behaviour to the object it is attached to (its AssociatedObject). A Freezable, so
    /// that bindings on a behaviour's properties see the data and names of the element it sits on.
    /// </summary>
    public abstract class Behavior : Animatable
    {
        private DependencyObject m_associatedObject;
        private readonly Type m_associatedType;

        internal Behavior(Type associatedType)
        {
            m_associatedType = associatedType;
        }

        protected DependencyObject AssociatedObjectBase
        {
            get { return m_associatedObject; }
        }

        public void Attach(DependencyObject associatedObject)
        {
            if (associatedObject == m_associatedObject) return;
            if (m_associatedObject != null)
                throw new InvalidOperationException("A behavior can be attached to one object only.");
            if (associatedObject != null && !m_associatedType.IsInstanceOfType(associatedObject))
                throw new InvalidOperationException(GetType().Name + " cannot be attached to " + associatedObject.GetType().Name + ".");
            m_associatedObject = associatedObject;
            OnAttached();
        }

        public void Detach()
        {
            if (m_associatedObject == null) return;
            OnDetaching();
            m_associatedObject = null;
        }

        protected virtual void OnAttached()
        {
        }

        protected virtual void OnDetaching()
        {
        }

        protected override Freezable CreateInstanceCore()
        {
            return (Freezable)Activator.CreateInstance(GetType());
        }
    }

    /// <summary>A behaviour for objects of type T.</summary>
    public abstract class Behavior<T> : Behavior where T : DependencyObject
    {
        protected Behavior()
            : base(typeof(T))
        {
        }

        protected T AssociatedObject
        {
            get { return (T)AssociatedObjectBase; }
        }
    }
}
