// Plain stand-in for the engine's UnityEngine.AssetBundle.
using System.IO;
using System.Text;

namespace UnityEngine
{
    /// <summary>
    /// No bundle can be read here: loading gives null unless the file starts like a bundle
    /// ("UnityFS"), and then an empty bundle.
    /// </summary>
    public sealed class AssetBundle : Object
    {
        private AssetBundle()
        {
        }

        public static AssetBundle LoadFromFile(string path)
        {
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                return null;
            }
            byte[] head = new byte[7];
            int read;
            try
            {
                using (FileStream fs = File.OpenRead(path))
                {
                    read = fs.Read(head, 0, head.Length);
                }
            }
            catch (IOException)
            {
                return null;
            }
            if (read < head.Length || Encoding.ASCII.GetString(head) != "UnityFS")
            {
                return null;
            }
            AssetBundle bundle = new AssetBundle();
            bundle.name = Path.GetFileName(path);
            return bundle;
        }

        public string[] GetAllAssetNames()
        {
            return new string[0];
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
            m_Destroyed = true;
        }
    }
}
