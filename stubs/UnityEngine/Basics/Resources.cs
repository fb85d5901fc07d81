// Stand-in for UnityEngine.Resources and TextAsset: Load<TextAsset> reads Resources/<path>.* next to the program.
using System.IO;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        public string text { get; private set; }

        public TextAsset(string text)
        {
            this.text = text;
        }
    }

    public static class Resources
    {
        public static T Load<T>(string path) where T : Object
        {
            // Any T other than TextAsset gives null in this stub, whereas Unity loads every asset
            // type from Resources.
            if (typeof(T) != typeof(TextAsset))
            {
                return null;
            }
            string dir = Path.Combine(System.AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path) ?? "");
            if (!Directory.Exists(dir))
            {
                return null;
            }
            string[] files = Directory.GetFiles(dir, Path.GetFileName(path) + ".*");
            if (files.Length == 0)
            {
                return null;
            }
            return new TextAsset(File.ReadAllText(files[0])) { name = Path.GetFileName(path) } as T;
        }
    }
}
