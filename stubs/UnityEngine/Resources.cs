// Stand-in for UnityEngine.Resources: objects the Host registers by path (prefabs built in code), else text files under Data/Resources.
using System;
using System.IO;
using System.Linq;
using StandIn;

namespace UnityEngine
{
    public static class Resources
    {
        public static Object Load(string path) => Load(path, typeof(Object));

        // The objects of the scenes, inactive ones too.
        public static T[] FindObjectsOfTypeAll<T>() where T : Object => Engine.FindAll(typeof(T), true).Cast<T>().ToArray();

        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (Engine.Resources.TryGetValue(path, out Object registered))
                return systemTypeInstance.IsInstanceOfType(registered) ? registered : null;
            string folder = Path.Combine(Application.dataPath, "Resources", Path.GetDirectoryName(path) ?? "");
            string file = Directory.Exists(folder)
                ? Directory.GetFiles(folder, Path.GetFileName(path) + ".*").FirstOrDefault()
                : null;
            // A file found on disk comes back only as a TextAsset, whatever its extension; Unity
            // also loads textures, prefabs and other asset types.
            if (file == null || !systemTypeInstance.IsAssignableFrom(typeof(TextAsset)))
                return null;
            return new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(path) };
        }
    }

    public class TextAsset : Object
    {
        public TextAsset(byte[] bytes)
        {
            this.bytes = bytes;
        }

        public byte[] bytes { get; }
        public string text => System.Text.Encoding.UTF8.GetString(bytes);
    }
}
