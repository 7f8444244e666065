// Stand-in for Unity's UnityEngine.Resources and TextAsset: files in Resources/ beside the program (Unity is not available on this machine).
using System;
using System.IO;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        public string text { get; private set; }

        internal TextAsset(string text)
        {
            this.text = text;
        }

        public override string ToString()
        {
            return text;
        }
    }

    public static class Resources
    {
        // path.txt -> TextAsset, path.png / path.jpg -> Texture2D, else null.
        public static Object Load(string path)
        {
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            if (File.Exists(file + ".txt"))
            {
                return new TextAsset(File.ReadAllText(file + ".txt")) { name = Path.GetFileName(path) };
            }
            foreach (string ext in new[] { ".png", ".jpg" })
            {
                if (File.Exists(file + ext))
                {
                    Texture2D texture = new Texture2D(2, 2);
                    texture.LoadImage(File.ReadAllBytes(file + ext));
                    texture.name = Path.GetFileName(path);
                    return texture;
                }
            }
            // A .json or .bytes file, which Unity loads as a TextAsset, gives null here.
            return null;
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            // Unloads nothing and is done at once.
            return new AsyncOperation { isDone = true };
        }
    }
}
