using System;
using UnityEngine;

namespace CS.BridgeGameSDK
{
    /// <summary>
    /// A link of a bridge: its length is its transform's x scale, so the children stretch with it.
    /// </summary>
    public class BridgeLink : MonoBehaviour
    {
        [SerializeField] private float length = 1f;

        /// <summary>
        /// True from Start, once the length has been applied.
        /// </summary>
        public bool IsInitialized { get; private set; }

        /// <summary>
        /// Raised after the length changed and was applied.
        /// </summary>
        public event Action LengthChanged;

        public float Length
        {
            get => length;
            set
            {
                if (length == value)
                    return;

                length = value;
                ApplyLength();
                LengthChanged?.Invoke();
            }
        }

        private void Start()
        {
            ApplyLength();
            IsInitialized = true;
        }

        private void ApplyLength()
        {
            Vector3 scale = transform.localScale;
            scale.x = length;
            transform.localScale = scale;
        }
    }
}
