using System;
using System.Collections.Generic;
using UnityEngine;

namespace GALDAVIA.Entities.Humanoid
{
    /// <summary>
    /// A humanoid's body parts from bottom to top, each up to a height in the body's local space
    /// (0 at the bottom, 1 at the top).
    /// </summary>
    public class BodyParts : ScriptableObject
    {
        [Serializable]
        public class BodyPartConfig
        {
            public string name;

            /// <summary>
            /// Local height up to which this part reaches.
            /// </summary>
            public float maxLocalHeight;
        }

        /// <summary>
        /// Ordered by rising maxLocalHeight.
        /// </summary>
        [SerializeField] private List<BodyPartConfig> configs = new List<BodyPartConfig>();

        /// <summary>
        /// The first part reaching up to the height; the top part above all of them.
        /// </summary>
        public BodyPartConfig GetMappedBodyPartConfig(float localHeight)
        {
            foreach (var config in configs)
            {
                if (localHeight <= config.maxLocalHeight)
                    return config;
            }

            return configs.Count > 0 ? configs[configs.Count - 1] : null;
        }
    }
}
