using System;

namespace ZALVETIA.Essentials
{
    /// <summary>
    /// A service that holds a piece of data; it is bound while that data is set.
    /// </summary>
    public interface IBinding : IDependencyObject
    {
        bool IsBound { get; }

        /// <summary>
        /// Raised when the data changed; the argument tells whether it was bound before.
        /// </summary>
        event Action<bool> OnDataChanged;
    }

    public interface IBinding<T> : IBinding
    {
        T Data { get; }
    }

    /// <summary>
    /// A binding whose data comes from GetData, read again on each OnServiceChanged. A change of
    /// the data raises DataChanges, OnDataChanged and SetChanged; a data that is itself an
    /// IDependencyObject passes its changes on.
    /// </summary>
    public class Binding<T> : InitializationBehaviour, IBinding<T>
    {
        private T data;

        public T Data => data;

        public bool IsBound => !GenericEqualityComparer.Equals(data, default(T));

        public event Action<bool> OnDataChanged;

        protected virtual T GetData()
        {
            return data;
        }

        protected virtual void DataChanges(T before, T after)
        {
        }

        protected override void OnServiceChanged()
        {
            base.OnServiceChanged();
            UpdateBindingImmediate();
        }

        protected override void OnDestroyEx()
        {
            if (data is IDependencyObject dependency)
                dependency.Changed -= OnDataObjectChanged;
            base.OnDestroyEx();
        }

        /// <summary>
        /// Reads GetData now and, if the data differs, tells the listeners.
        /// </summary>
        public void UpdateBindingImmediate()
        {
            var newData = GetData();
            if (GenericEqualityComparer.Equals(data, newData))
                return;

            var before = data;
            var wasBound = IsBound;
            if (before is IDependencyObject oldDependency)
                oldDependency.Changed -= OnDataObjectChanged;
            data = newData;
            if (newData is IDependencyObject newDependency)
                newDependency.Changed += OnDataObjectChanged;

            DataChanges(before, newData);
            OnDataChanged?.Invoke(wasBound);
            SetChanged();
        }

        private void OnDataObjectChanged(IDependencyObject dependency)
        {
            SetChanged();
        }
    }

    /// <summary>
    /// A binding whose data is set from outside.
    /// </summary>
    public class RootBinding<T> : Binding<T>
    {
        private T rootData;

        protected override T GetData()
        {
            return rootData;
        }

        public void SetImmediate(T value)
        {
            rootData = value;
            UpdateBindingImmediate();
        }

        /// <summary>
        /// Sets the data; the binding takes it over later in the frame, on the change queue.
        /// </summary>
        public void Set(T value)
        {
            rootData = value;
            Dependency.DependencySynchronizer.Add(UpdateBindingImmediate);
        }
    }

    /// <summary>
    /// A binding whose data is derived from another binding's data, found by name.
    /// </summary>
    public class BindingToBinding<TSource, TData> : Binding<TData>
    {
        [UnityEngine.SerializeField]
        private string SourceName;
        [Injected]
        protected IBinding<TSource> Source;

        protected override System.Collections.IEnumerable AwakeEx()
        {
            yield return WaitAll(
                base.AwakeEx(),
                this.GetService(out Source, SourceName)
            );
        }

        protected override TData GetData()
        {
            return GetData(Source.Data);
        }

        protected virtual TData GetData(TSource source)
        {
            throw new NotImplementedException();
        }
    }
}
