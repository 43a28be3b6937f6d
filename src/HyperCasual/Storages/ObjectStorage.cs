using System.IO;
using UnityEngine;

namespace HyperCasual.Storages
{
    /// <summary>
    /// Objects kept as JsonUtility JSON, one file per key under Application.persistentDataPath.
    /// </summary>
    public class ObjectStorage
    {
        public static ObjectStorage Default { get; } = new ObjectStorage();

        public void Save(string key, object obj)
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(GetPath(key), JsonUtility.ToJson(obj));
        }

        /// <summary>
        /// Fills obj from the stored file; a missing file leaves obj as it is.
        /// </summary>
        public void Overwrite(string key, object obj)
        {
            var path = GetPath(key);
            if (File.Exists(path))
            {
                JsonUtility.FromJsonOverwrite(File.ReadAllText(path), obj);
            }
        }

        public void Remove(string key)
        {
            var path = GetPath(key);
            if (File.Exists(path))
            {
                File.Delete(path);
            }
        }

        private string GetPath(string key)
        {
            return Path.Combine(Application.persistentDataPath, key + ".json");
        }
    }
}
