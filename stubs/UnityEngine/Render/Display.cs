// Stand-in for UnityEngine's Screen, Resolution, QualitySettings, RenderSettings, Cursor and Gizmos (engine, not rebuilt): static values that keep what is set on them; Gizmos draw nothing.
using System.Runtime.CompilerServices;
using UnityEngine.Rendering;
namespace UnityEngine
{
    public enum FogMode { Linear = 1, Exponential = 2, ExponentialSquared = 3 }
    public enum AnisotropicFiltering { Disable, Enable, ForceEnable }
    public enum CursorLockMode { None, Locked, Confined }

    public struct Resolution
    {
        public int width, height, refreshRate;
        public override string ToString() => width + " x " + height + " @ " + refreshRate + "Hz";
    }

    public static class Screen
    {
        /// <summary>
        /// Unity's Screen.width and height are read-only and report the real window; here they are
        /// plain settable values that start at 1920 by 1080.
        /// </summary>
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
        public static bool fullScreen { get; set; } = true;
        /// <summary>
        /// This is a fixed list of three modes, where Unity lists the modes the monitor supports.
        /// </summary>
        public static Resolution[] resolutions { get; set; } =
        {
            new Resolution { width = 1280, height = 720, refreshRate = 60 },
            new Resolution { width = 1600, height = 900, refreshRate = 60 },
            new Resolution { width = 1920, height = 1080, refreshRate = 60 },
        };
        public static Resolution currentResolution => new Resolution { width = width, height = height, refreshRate = 60 };
        /// <summary>
        /// The change takes effect at once here, while Unity applies a resolution switch only after
        /// the current frame ends.
        /// </summary>
        public static void SetResolution(int w, int h, bool fullscreen) { width = w; height = h; fullScreen = fullscreen; }
    }

    public static class QualitySettings
    {
        public static int antiAliasing { get; set; }
        public static int masterTextureLimit { get; set; }
        public static AnisotropicFiltering anisotropicFiltering { get; set; } = AnisotropicFiltering.Enable;
        public static int vSyncCount { get; set; } = 1;
    }

    public static class RenderSettings
    {
        public static bool fog { get; set; }
        public static FogMode fogMode { get; set; } = FogMode.ExponentialSquared;
        public static Color fogColor { get; set; } = Color.gray;
        public static float fogDensity { get; set; } = 0.01f;
        public static AmbientMode ambientMode { get; set; } = AmbientMode.Skybox;
        public static Color ambientSkyColor { get; set; } = Color.gray;
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
        public static CursorLockMode lockState { get; set; }
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static void DrawIcon(Vector3 center, string name, bool allowScaling = true) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawRay(Ray r) { }
        public static void DrawRay(Vector3 from, Vector3 direction) { }
    }

    // EngineHost.Reset puts these statics back to their start values.
    static class RenderStaticsReset
    {
#pragma warning disable CA2255
        [ModuleInitializer]
        internal static void Init() => EngineHost.Resetting += () =>
        {
            Screen.width = 1920; Screen.height = 1080; Screen.fullScreen = true;
            QualitySettings.antiAliasing = 0; QualitySettings.masterTextureLimit = 0; QualitySettings.vSyncCount = 1; QualitySettings.anisotropicFiltering = AnisotropicFiltering.Enable;
            RenderSettings.fog = false; RenderSettings.fogColor = Color.gray; RenderSettings.fogDensity = 0.01f; RenderSettings.fogMode = FogMode.ExponentialSquared;
            RenderSettings.ambientMode = AmbientMode.Skybox; RenderSettings.ambientSkyColor = Color.gray;
            Cursor.visible = true; Cursor.lockState = CursorLockMode.None;
            AudioListener.volume = 1f; AudioListener.pause = false;
        };
#pragma warning restore CA2255
    }
}
