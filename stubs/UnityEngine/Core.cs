// Stand-in for the game engine's Time, Screen, Application, Debug, LayerMask and PlayerPrefs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        /// <summary>The loop's fixed step.</summary>
        public static float deltaTime { get { return 1f / 30f; } }
        public static float time { get; private set; }
        public static int frameCount { get; private set; }
        /// <summary>
        /// Kept but never read: time and deltaTime advance by the fixed step whatever its value. In
        /// Unity both scale with timeScale, and a value of 0 pauses them.
        /// </summary>
        public static float timeScale = 1f;
        internal static void Reset() { time = 0; frameCount = 0; timeScale = 1f; }
        internal static void Advance() { frameCount++; time = frameCount * deltaTime; }
    }

    public static class Screen
    {
        public static int width = 480;
        public static int height = 800;
    }

    public static class Application
    {
        public static int targetFrameRate = 30;
        /// <summary>
        /// Gives the working directory, unlike Unity, where the path points into the game's own
        /// data folder.
        /// </summary>
        public static string dataPath { get { return Directory.GetCurrentDirectory(); } }
        public static string loadedLevelName { get { return Engine.LoadedLevel; } }
        public static bool isPlaying { get { return true; } }
        /// <summary>The level loads at the end of the frame; the operation is done from then on.</summary>
        public static AsyncOperation LoadLevelAsync(string name)
        {
            Engine.RequestLevel(name);
            return new AsyncOperation(Time.frameCount);
        }
        public static void Quit() { Engine.Quit(); }
    }

    public class AsyncOperation : YieldInstruction, IAsyncWait
    {
        readonly int mFrame;
        internal AsyncOperation(int frame) { mFrame = frame; }
        public bool isDone { get { return Time.frameCount > mFrame; } }
        /// <summary>
        /// Only 0 or 1 here, while Unity reports progress values in between as the load runs.
        /// </summary>
        public float progress { get { return isDone ? 1f : 0f; } }
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        public static void Log(object message) { Write(LogType.Log, message); }
        public static void LogWarning(object message) { Write(LogType.Warning, message); }
        public static void LogError(object message) { Write(LogType.Error, message); }
        static void Write(LogType type, object message)
        {
            string lText = type + ": " + message;
            Engine.Log.Add(lText);
            if (type == LogType.Error) Console.Error.WriteLine(lText);
        }
    }

    public struct LayerMask
    {
        int mMask;
        public int value { get { return mMask; } set { mMask = value; } }
        public static implicit operator int(LayerMask mask) { return mask.mMask; }
        public static implicit operator LayerMask(int mask) { return new LayerMask { mMask = mask }; }

        /// <summary>The project's layer names (its tag manager settings), set by the host.</summary>
        public static readonly string[] Names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water" };
        public static int NameToLayer(string layerName) { return Array.IndexOf(Names, layerName); }
    }

    /// <summary>Values kept in a JSON file, read at first use, written by Save.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, JsonElement> sValues;
        static string sPath = "PlayerPrefs.json";

        /// <summary>Host and test setting: the file the values live in.</summary>
        public static string FilePath
        {
            get { return sPath; }
            set { sPath = value; sValues = null; }
        }

        static Dictionary<string, JsonElement> Values
        {
            get
            {
                if (sValues == null)
                    sValues = File.Exists(sPath) ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(sPath)) : new Dictionary<string, JsonElement>();
                return sValues;
            }
        }

        static void Set(string key, object value) { Values[key] = JsonSerializer.SerializeToElement(value); }
        static bool TryGet(string key, JsonValueKind kind, out JsonElement value)
        {
            return Values.TryGetValue(key, out value) && (value.ValueKind == kind || kind == JsonValueKind.Number && value.ValueKind == JsonValueKind.Number);
        }

        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetFloat(string key, float value) { Set(key, value); }
        /// <summary>A null value is kept as no value.</summary>
        public static void SetString(string key, string value) { if (value == null) Values.Remove(key); else Set(key, value); }
        public static int GetInt(string key, int defaultValue = 0)
        {
            JsonElement lValue;
            return TryGet(key, JsonValueKind.Number, out lValue) && lValue.TryGetInt32(out int i) ? i : defaultValue;
        }
        public static int GetInt(string key) { return GetInt(key, 0); }
        public static float GetFloat(string key, float defaultValue = 0f)
        {
            JsonElement lValue;
            return TryGet(key, JsonValueKind.Number, out lValue) ? lValue.GetSingle() : defaultValue;
        }
        public static float GetFloat(string key) { return GetFloat(key, 0f); }
        public static string GetString(string key, string defaultValue = "")
        {
            JsonElement lValue;
            return TryGet(key, JsonValueKind.String, out lValue) ? lValue.GetString() : defaultValue;
        }
        public static string GetString(string key) { return GetString(key, ""); }
        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { Values.Remove(key); }
        public static void DeleteAll() { Values.Clear(); }
        public static void Save() { File.WriteAllText(sPath, JsonSerializer.Serialize(Values)); }
    }
}
