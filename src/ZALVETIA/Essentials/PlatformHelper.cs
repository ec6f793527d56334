/*
 * Answers questions about the running Unity platform: coarse input and device categories, and a
 * mapping from Unity's RuntimePlatform to this class's own Platform enum. Most queries read
 * Application.platform at call time. GetPlatform also accepts an explicit RuntimePlatform, so it
 * can map values other than the current one.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ZALVETIA.Essentials
{
    public static class PlatformHelper
    {
        /// <summary>
        /// Numeric values follow declaration order starting with Editor at 0, so inserting a member
        /// shifts every later value.
        /// </summary>
        public enum Platform
        {
            Editor,
            Ios,
            Android,
            WP8,
            Windows,
            Mac,
            Linux,
            WebGL,
            XBoxOne,
            PS4,
            Vita,
            Switch,
            WSA,
            XBoxOne_GDK,
            XBoxScarlett_GDK,
            PS5,
        }

        /// <summary>
        /// Returns a new list holding every Platform value, in declaration order.
        /// </summary>
        public static List<Platform> PlatfomStrings()
        {
            return ((Platform[]) System.Enum.GetValues(typeof(Platform))).ToList();
        }


        /// <summary>
        /// True for desktop players and editors, WebGL and the three WSA architectures; mobile,
        /// console and any other platform give false.
        /// </summary>
        public static bool IsPlatformWithMouse()
        {
            switch (Application.platform)
            {
                case RuntimePlatform.WindowsPlayer:
                case RuntimePlatform.WindowsEditor:
                case RuntimePlatform.OSXPlayer:
                case RuntimePlatform.OSXEditor:
                case RuntimePlatform.LinuxEditor:
                case RuntimePlatform.WebGLPlayer:
                case RuntimePlatform.WSAPlayerX64:
                case RuntimePlatform.WSAPlayerX86:
                case RuntimePlatform.WSAPlayerARM:
                case RuntimePlatform.LinuxPlayer:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// iOS and Android players only; an editor gives false here.
        /// </summary>
        public static bool IsPlatformWithTouchPad()
        {
            switch (Application.platform)
            {
                case RuntimePlatform.IPhonePlayer:
                case RuntimePlatform.Android:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Checks the same two platforms as IsPlatformWithTouchPad.
        /// </summary>
        public static bool IsMobilePlatform()
        {
            switch (Application.platform)
            {
                case RuntimePlatform.IPhonePlayer:
                case RuntimePlatform.Android:
                    return true;
                default:
                    return false;
            }
        }

        public static bool IsStandalonePlatform()
        {
            return true;
        }

        /// <summary>
        /// False in every built player, desktop ones included; only the three editor values count.
        /// </summary>
        public static bool IsEditorPlatform()
        {
            return Application.platform == RuntimePlatform.OSXEditor ||
                   Application.platform == RuntimePlatform.WindowsEditor ||
                   Application.platform == RuntimePlatform.LinuxEditor;
        }

        public static Platform GetPlatform()
        {
            return GetPlatform(Application.platform);
        }

        /// <summary>
        /// The three WSA architectures collapse to WSA. Platform values with no case here, such as
        /// WP8, Vita or PS5, are never returned. Any RuntimePlatform not listed is logged as an
        /// error and then throws NotImplementedException, so callers on such a platform get an
        /// exception instead of a default.
        /// </summary>
        public static Platform GetPlatform(RuntimePlatform runtimePlatform)
        {
            switch (runtimePlatform)
            {
                // All three editors map to Editor, not to their host OS.
                case RuntimePlatform.OSXEditor:
                case RuntimePlatform.WindowsEditor:
                case RuntimePlatform.LinuxEditor:
                    return Platform.Editor;
                case RuntimePlatform.Android:
                    return Platform.Android;
                case RuntimePlatform.IPhonePlayer:
                    return Platform.Ios;
                case RuntimePlatform.WSAPlayerARM:
                case RuntimePlatform.WSAPlayerX64:
                case RuntimePlatform.WSAPlayerX86:
                    return Platform.WSA;
                case RuntimePlatform.WindowsPlayer:
                    return Platform.Windows;
                case RuntimePlatform.OSXPlayer:
                    return Platform.Mac;
                case RuntimePlatform.LinuxPlayer:
                    return Platform.Linux;
                case RuntimePlatform.WebGLPlayer:
                    return Platform.WebGL;
                case RuntimePlatform.XboxOne:
                    return Platform.XBoxOne;
                case RuntimePlatform.Switch:
                    return Platform.Switch;
                case RuntimePlatform.PS4:
                    return Platform.PS4;
            }

            Debug.LogError("Runtime platform " + runtimePlatform + " is not mapped to a platform!");
            throw new System.NotImplementedException();
        }

        public static Platform GetBuildTargetPlatform()
        {
            return Platform.Windows;
        }
    }
}
