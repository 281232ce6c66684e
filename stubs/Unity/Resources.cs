// Stand-in for the engine's resources: Resources.Load reads the game's src/Resources folder (the
// GAME_RESOURCES setting, by default the src/Resources found above the program's folder), a WAV
// file as an AudioClip and any other file as a TextAsset; the path is given without extension.
using System;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        public string text { get; internal set; } = string.Empty;
    }

    public static class Resources
    {
        static string Folder
        {
            get
            {
                string folder = Environment.GetEnvironmentVariable("GAME_RESOURCES");
                for (DirectoryInfo d = new DirectoryInfo(AppContext.BaseDirectory); string.IsNullOrEmpty(folder) && d != null; d = d.Parent)
                    if (Directory.Exists(Path.Combine(d.FullName, "src", "Resources")))
                        folder = Path.Combine(d.FullName, "src", "Resources");
                return folder ?? string.Empty;
            }
        }

        public static Object Load(string path)
        {
            string dir = Path.Combine(Folder, Path.GetDirectoryName(path) ?? string.Empty);
            string file = Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(path) + ".*").FirstOrDefault() : null;
            if (file == null)
                return null;
            if (file.EndsWith(".wav", StringComparison.OrdinalIgnoreCase))
                return AudioClip.FromWav(Path.GetFileName(path), File.ReadAllBytes(file));
            return new TextAsset { name = Path.GetFileName(path), text = File.ReadAllText(file) };
        }
    }
}
