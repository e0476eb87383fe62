// Part of a plain stand-in for the Unity engine: Resources.Load, answered from the placeholder files under
// EngineHost.ResourcesPath (sounds become AudioClips, images Texture2Ds).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        /// <summary>The asset at that path (any extension), the same object each time; null where there is none.</summary>
        public static Object Load(string path)
        {
            if (EngineHost.ResourcesPath == null) return null;
            string full = Path.GetFullPath(Path.Combine(EngineHost.ResourcesPath, path));
            if (loaded.TryGetValue(full, out var found) && found) return found;
            string dir = Path.GetDirectoryName(full), stem = Path.GetFileName(full);
            if (!Directory.Exists(dir)) return null;
            foreach (string file in Directory.GetFiles(dir, stem + ".*").OrderBy(f => f, StringComparer.Ordinal))
            {
                if (Path.GetFileNameWithoutExtension(file) != stem) continue;
                switch (Path.GetExtension(file).ToLowerInvariant())
                {
                    case ".wav": case ".ogg": case ".mp3":
                        return loaded[full] = new AudioClip(stem, WavSeconds(file));
                    case ".png": case ".jpg": case ".jpeg":
                        return loaded[full] = new Texture2D { name = stem };
                }
            }
            return null;
        }

        public static void UnloadUnusedAssets() { }

        /// <summary>The length of a WAV file from its header (data size / bytes per second); 1 s otherwise.</summary>
        static float WavSeconds(string file)
        {
            try
            {
                byte[] b = File.ReadAllBytes(file);
                int byteRate = 0;
                if (b.Length < 12 || BitConverter.ToInt32(b, 0) != 0x46464952) return 1f; // "RIFF"
                for (int at = 12; at + 8 <= b.Length; at += 8 + ((BitConverter.ToInt32(b, at + 4) + 1) & ~1))
                {
                    string id = System.Text.Encoding.ASCII.GetString(b, at, 4);
                    if (id == "fmt ") byteRate = BitConverter.ToInt32(b, at + 16);
                    else if (id == "data" && byteRate > 0) return BitConverter.ToInt32(b, at + 4) / (float)byteRate;
                }
            }
            catch (IOException) { }
            return 1f;
        }
    }
}
