// Stand-in for the shadow toolkit's ShowSharpShadows component: its settings with the shadow intensity, kept as set.
using System;

namespace SharpShadowsToolkit
{
    public class ShowSharpShadows : UnityEngine.MonoBehaviour
    {
        [Serializable]
        public class Settings
        {
            public float shadowIntensity = 1f;
        }

        public Settings settings = new Settings();
    }
}
