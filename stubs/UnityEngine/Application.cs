// Stands in for Unity's engine: the application, PlayerPrefs kept in a text file, audio with no sound device,
// and the garbage collector's control.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, LinuxPlayer = 13 }

    // Every value is the host's to set.
    public static class Application
    {
        public static string version { get; set; } = Assembly.GetEntryAssembly()?.GetName().Version?.ToString(2) ?? "";
        public static bool isEditor { get; set; }
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;
        public static string dataPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "Data");

        // host's part: Quit() was called; the host ends its loop
        public static bool isQuitting { get; internal set; }

        public static void Quit() => isQuitting = true;
    }

    // Kept in a plain key=value text file at path (set by the host), read at first use and written on each change.
    public static class PlayerPrefs
    {
        static string m_Path;
        static Dictionary<string, string> m_Values;

        // host's part
        public static string path
        {
            get => m_Path;
            set
            {
                m_Path = value;
                m_Values = null;
            }
        }

        static Dictionary<string, string> Values
        {
            get
            {
                if (m_Values == null)
                {
                    m_Values = new Dictionary<string, string>();
                    if (File.Exists(m_Path))
                        foreach (string line in File.ReadAllLines(m_Path).Where(l => l.Contains('=')))
                            m_Values[line.Substring(0, line.IndexOf('='))] = line.Substring(line.IndexOf('=') + 1);
                }
                return m_Values;
            }
        }

        public static int GetInt(string key, int defaultValue) => Values.TryGetValue(key, out string v) && int.TryParse(v, out int n) ? n : defaultValue;
        public static string GetString(string key, string defaultValue) => Values.TryGetValue(key, out string v) ? v : defaultValue;
        public static void SetInt(string key, int value) => Set(key, value.ToString());
        public static void SetString(string key, string value) => Set(key, value);

        public static void DeleteAll()
        {
            Values.Clear();
            Save();
        }

        static void Set(string key, string value)
        {
            Values[key] = value;
            Save();
        }

        static void Save()
        {
            if (m_Path == null) return;
            Directory.CreateDirectory(Path.GetDirectoryName(m_Path));
            File.WriteAllLines(m_Path, Values.Select(p => p.Key + "=" + p.Value));
        }
    }

    // Silent: only its length in samples and its rate.
    public sealed class AudioClip : Object
    {
        [SerializeField] int m_Samples, m_Frequency;

        public int samples => m_Samples;
        public int frequency => m_Frequency;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, m_Samples = lengthSamples, m_Frequency = frequency };
    }

    // No sound device: playing is only a position in the clip that runs with time and wraps at its end.
    public sealed class AudioSource : Behaviour
    {
        [SerializeField] AudioClip m_Clip;
        [SerializeField] float m_Volume = 1f;
        double m_Start = double.NaN;

        public AudioClip clip { get => m_Clip; set => m_Clip = value; }
        public float volume { get => m_Volume; set => m_Volume = Mathf.Clamp01(value); }
        public bool isPlaying => !double.IsNaN(m_Start);
        public int timeSamples => isPlaying && m_Clip && m_Clip.samples > 0 ? (int)((long)((Time.now - m_Start) * m_Clip.frequency) % m_Clip.samples) : 0;

        public void Play() => m_Start = Time.now;
        public void Stop() => m_Start = double.NaN;

        // A one-shot is mixed into the device's output: there is none here, so only Unity's check on the clip is left.
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (!clip) Debug.Log("PlayOneShot was called with a null AudioClip.");
        }
    }

    public sealed class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
    }
}

namespace UnityEngine.Scripting
{
    public static class GarbageCollector
    {
        // Hands on to .NET's collector; false: nothing is left to collect afterwards.
        public static bool CollectIncremental(ulong nanoseconds = 0)
        {
            GC.Collect(0, GCCollectionMode.Optimized, false);
            return false;
        }
    }
}

namespace UnityEngine.Assertions
{
    // src only names this namespace in a using directive.
    public static class Assert { }
}
