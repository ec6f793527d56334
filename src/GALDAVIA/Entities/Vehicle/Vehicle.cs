using ZALVETIA.Essentials;

namespace GALDAVIA.Entities.Vehicle
{
    /// <summary>
    /// A vehicle of the level; the HUD shows when its engine is destroyed.
    /// </summary>
    public class Vehicle : InitializationBehaviour
    {
        private bool isEngineDestroyed;

        public bool IsEngineDestroyed
        {
            get { return isEngineDestroyed; }
            set
            {
                if (isEngineDestroyed == value)
                    return;
                isEngineDestroyed = value;
                SetChanged();
            }
        }
    }
}
