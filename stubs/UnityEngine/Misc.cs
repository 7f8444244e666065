// Stand-in for Unity's UnityEngine.Time, Screen, Input, LayerMask, their enums and the script attributes (Unity is not available on this machine).
using System;

namespace UnityEngine
{
    // A frame is 1/30 s (Host.Step).
    public static class Time
    {
        internal static int frame;

        public static float deltaTime
        {
            get { return 1f / 30f; }
        }

        public static float time
        {
            get { return frame / 30f; }
        }
    }

    public enum ScreenOrientation
    {
        Unknown,
        Portrait,
        PortraitUpsideDown,
        LandscapeLeft,
        LandscapeRight,
        AutoRotation
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1536 by 2048 here, and setting orientation changes neither, where Unity reports
        /// the current resolution, with width and height swapping as the screen turns.
        /// </summary>
        public static int width
        {
            get { return 1536; }
        }

        public static int height
        {
            get { return 2048; }
        }

        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
    }

    public enum DeviceOrientation
    {
        Unknown,
        Portrait,
        PortraitUpsideDown,
        LandscapeLeft,
        LandscapeRight,
        FaceUp,
        FaceDown
    }

    public static class Input
    {
        public static DeviceOrientation deviceOrientation
        {
            // Always Portrait here, where Unity reads it from the device.
            get { return DeviceOrientation.Portrait; }
        }
    }

    public struct LayerMask
    {
        private static readonly string[] layers = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null, "Model", "GroundPlane" };

        public static int NameToLayer(string layerName)
        {
            return layerName == null ? -1 : Array.IndexOf(layers, layerName);
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        internal readonly Type[] types;

        public RequireComponent(params Type[] types)
        {
            this.types = types;
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class DisallowMultipleComponent : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute
    {
    }
}
