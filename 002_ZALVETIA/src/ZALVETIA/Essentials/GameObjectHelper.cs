namespace ZALVETIA.Essentials
{
    public static class GameObjectHelper
    {
        /// <summary>
        /// The name of an object the framework creates itself: "Initializer" becomes "[Initializer]".
        /// </summary>
        public static string GetInstanceName(this string name)
        {
            return "[" + name + "]";
        }
    }
}
