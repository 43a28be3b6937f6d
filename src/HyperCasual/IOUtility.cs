using System;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace HyperCasual
{
    public static class IOUtility
    {
        /// <summary>
        /// Objects kept in PlayerPrefs as JsonUtility JSON, AES-encrypted with a key derived from
        /// Application.identifier; a random IV heads the data, and the whole is Base64.
        /// </summary>
        public static class PlayerPrefs
        {
            private const int IvLength = 16;

            public static void SaveEncryptedObject(string key, object obj)
            {
                using (var aes = CreateAes())
                {
                    var iv = aes.IV;
                    var data = aes.EncryptCbc(Encoding.UTF8.GetBytes(JsonUtility.ToJson(obj)), iv);
                    var stored = new byte[IvLength + data.Length];
                    iv.CopyTo(stored, 0);
                    data.CopyTo(stored, IvLength);
                    UnityEngine.PlayerPrefs.SetString(key, Convert.ToBase64String(stored));
                    UnityEngine.PlayerPrefs.Save();
                }
            }

            public static T LoadEncryptedObject<T>(string key)
            {
                if (!UnityEngine.PlayerPrefs.HasKey(key))
                {
                    return default(T);
                }

                var stored = Convert.FromBase64String(UnityEngine.PlayerPrefs.GetString(key));
                using (var aes = CreateAes())
                {
                    var json = aes.DecryptCbc(stored.AsSpan(IvLength), stored.AsSpan(0, IvLength));
                    return JsonUtility.FromJson<T>(Encoding.UTF8.GetString(json));
                }
            }

            public static void DeleteEncryptedKey(string key)
            {
                UnityEngine.PlayerPrefs.DeleteKey(key);
                UnityEngine.PlayerPrefs.Save();
            }

            private static Aes CreateAes()
            {
                // Aes.Create makes a fresh random IV each time.
                var aes = Aes.Create();
                aes.Key = SHA256.HashData(Encoding.UTF8.GetBytes(Application.identifier));
                return aes;
            }
        }
    }
}
