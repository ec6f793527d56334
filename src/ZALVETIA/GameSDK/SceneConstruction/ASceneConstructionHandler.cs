using UnityEngine;

namespace ZALVETIA.GameSDK.SceneConstruction
{
    /// <summary>
    /// One part of a savegame: stores its data as bytes under its ConstructionHandlerType and
    /// restores or clears it.
    /// </summary>
    public abstract class ASceneConstructionHandler : MonoBehaviour
    {
        public abstract string ConstructionHandlerType { get; }

        public abstract bool HasDataToSave { get; }

        public byte[] Store()
        {
            return _Store();
        }

        public void Restore(byte[] data)
        {
            _Restore(data);
        }

        public void Clear(bool undoable)
        {
            _Clear(undoable);
        }

        protected abstract byte[] _Store();

        protected abstract void _Restore(byte[] data);

        protected abstract void _Clear(bool undoable);
    }
}
