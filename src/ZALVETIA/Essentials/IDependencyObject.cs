using System;

namespace ZALVETIA.Essentials
{
    /// <summary>
    /// An object whose listeners are told through Changed when SetChanged is called.
    /// </summary>
    public interface IDependencyObject
    {
        event Action<IDependencyObject> Changed;

        void SetChanged();
    }

    /// <summary>
    /// A plain (non-component) IDependencyObject, e.g. a data model that services hand out.
    /// </summary>
    [Serializable]
    public class DependencyObject : IDependencyObject
    {
        public event Action<IDependencyObject> Changed;

        public void SetChanged()
        {
            Changed?.Invoke(this);
        }
    }
}
