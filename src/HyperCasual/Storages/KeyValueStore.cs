/*
 * Keeps string keys mapped to string values in memory and hands the whole object to an
 * ObjectStorage under its own key for persistence. Set, Remove and RemoveAll change the
 * dictionary; Save writes only when something changed. With AutoSave on, each Set or Remove saves
 * at once, while SetMultiKeysScope batches many writes into one save. The typed getters parse the
 * stored strings back and fall back to a default value or default(T). For Unity serialization the
 * dictionary is copied into two parallel lists before serializing and rebuilt from them after
 * deserializing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace HyperCasual.Storages
{
    /// <summary>
    /// キーと値のストレージ
    /// </summary>
    [Serializable]
    public class KeyValueStore : ISerializationCallbackReceiver
    {
        /// <summary>
        /// <see cref="IKeyValueStoreRepository"/>実装クラスの参照
        /// </summary>
        private static KeyValueStoreRepository repository;
        /// <summary>
        /// キーのリスト
        /// </summary>
        [SerializeField] private List<string> keys;
        /// <summary>
        /// 値のリスト
        /// </summary>
        [SerializeField] private List<string> values;
        /// <summary>
        /// ストレージを操作したか
        /// </summary>
        private bool isDirty;
        /// <summary>
        /// キー
        /// </summary>
        private string key;
        /// <summary>
        /// オブジェクトストレージ
        /// </summary>
        private ObjectStorage storage;
        /// <summary>
        /// キーバリューストアデータ
        /// </summary>
        private Dictionary<string, string> keyValues = new Dictionary<string, string>();

        /// <summary>
        /// <see cref="KeyValueStore"/>クラスの新しいインスタンスを初期化する
        /// </summary>
        private KeyValueStore() { }
        /// <summary>
        /// <see cref="KeyValueStore"/>クラスの新しいインスタンスを初期化する
        /// </summary>
        /// <param name="key">キー</param>
        /// <param name="storage">オブジェクトストレージ</param>
        protected internal KeyValueStore(string key, ObjectStorage storage)
        {
            this.key = key;
            this.storage = storage;

            // Stores made through this constructor save on every change by default. The
            // parameterless constructor leaves AutoSave false and leaves key and storage unset.
            AutoSave = true;
        }

        /// <summary>
        /// <see cref="KeyValueStore"/>を取得
        /// </summary>
        /// <param name="key">キー</param>
        /// <returns><see cref="KeyValueStore"/></returns>
        public static KeyValueStore Get(string key = "DefaultKVS")
        {
            // Delegates to the shared repository, which is created on first access. The name
            // "DefaultKVS" is used when no key is given.
            return Repo.Get(key);
        }

        /// <summary>
        /// <see cref="IKeyValueStoreRepository"/>実装クラスの参照
        /// </summary>
        public static IKeyValueStoreRepository Repo
        {
            get
            {
                // Created lazily on first use over ObjectStorage.Default, then reused for every
                // later call in the process.
                if (repository == null)
                {
                    repository = new KeyValueStoreRepository(ObjectStorage.Default);
                }
                return repository;
            }
        }

        /// <summary>
        /// Set<>()するたびに即時永続化を反映させるかどうか
        /// </summary>
        public bool AutoSave
        {
            get;
            set;
        }

        /// <summary>
        /// デシリアライズ後
        /// </summary>
        public void OnAfterDeserialize()
        {
            // The dictionary is cleared first so entries from before deserialization do not
            // survive. keys[i] pairs with values[i]. A key repeated in the list makes
            // Dictionary.Add throw, and values must be at least as long as keys.
            keyValues.Clear();

            for (int i = 0; i < keys.Count; i++)
            {
                keyValues.Add(keys[i], values[i]);
            }
        }

        /// <summary>
        /// シリアライズ(直列化)前
        /// </summary>
        public void OnBeforeSerialize()
        {
            // serialize keyValues

            keys = new List<string>();
            values = new List<string>();

            // Fresh lists are filled in the dictionary's enumeration order, so index i of keys and
            // values always describes the same entry.
            foreach (KeyValuePair<string, string> keyValue in keyValues)
            {
                keys.Add(keyValue.Key);
                values.Add(keyValue.Value);
            }
        }

        /// <summary>
        /// 値のセット。
        /// ジェネリクスを利用して様々な型のセットを可能にしている
        /// </summary>
        /// <typeparam name="T">型</typeparam>
        /// <param name="key">キー</param>
        /// <param name="value">値</param>
        public void Set<T>(string key, T value)
        {
            // Primitives and strings are stored as their ToString text, so Set("n", 5) stores "5".
            // Every other type, structs and classes alike, goes through JsonUtility, which Get<T>
            // reverses.
            if ((typeof(T)).IsPrimitive || typeof(T) == typeof(string))
            {
                keyValues[key] = value.ToString();
            }
            else
            {
                // 基本の型以外は強制的にJsonUtilityでJSON文字列化
                keyValues[key] = JsonUtility.ToJson(value);
            }

            // Marks the store as changed; without this flag Save skips the write.
            isDirty |= true; // mark as dirty.

            // With AutoSave on, each Set persists immediately. Inside SetMultiKeysScope AutoSave
            // is off, so the write is deferred until the scope ends.
            if (AutoSave)
            {
                Save();
            }

        }

        /// <summary>
        /// int型の値を受け取る
        /// </summary>
        /// <param name="key">キー</param>
        /// <param name="defaultValue">デフォルト値</param>
        /// <returns>int型の値</returns>
        public int GetInt(string key, int defaultValue = 0)
        {
            string value = null;
            // A missing key and text that int.TryParse rejects both yield defaultValue. A value
            // stored as "12" returns 12, while "abc" returns the default.
            if (!keyValues.TryGetValue(key, out value))
            {
                return defaultValue;
            }

            int intValue = 0;
            if (int.TryParse(value, out intValue))
            {
                return intValue;
            }

            return defaultValue;
        }

        /// <summary>
        /// string型の値を受け取る
        /// </summary>
        /// <param name="key">キー</param>
        /// <param name="defaultValue">デフォルト値</param>
        /// <returns>string型の値</returns>
        public string GetString(string key, string defaultValue = null)
        {
            string value = null;
            // Returns the raw stored text, which for non-primitive types is the JSON written by
            // Set.
            if (keyValues.TryGetValue(key, out value))
            {
                return value;
            }
            
            return defaultValue;
        }

        /// <summary>
        /// float型の値を受け取る
        /// </summary>
        /// <param name="key">キー</param>
        /// <param name="defaultValue">デフォルト値</param>
        /// <returns>float型の値</returns>
        public float GetFloat(string key, float defaultValue = 0.0f)
        {
            string value = null;
            if (!keyValues.TryGetValue(key, out value))
            {
                return defaultValue;
            }

            float floatValue = 0.0f;
            // Same fallback as GetInt: an absent key or unparseable text gives defaultValue.
            if (float.TryParse(value, out floatValue))
            {
                return floatValue;
            }

            return defaultValue;
        }

        /// <summary>
        /// bool型の値を受け取る
        /// </summary>
        /// <param name="key">キー</param>
        /// <param name="defaultValue">デフォルト値</param>
        /// <returns>bool型の値</returns>
        public bool GetBool(string key, bool defaultValue = false)
        {
            string value = null;
            if (!keyValues.TryGetValue(key, out value))
            {
                return defaultValue;
            }

            bool boolValue = false;
            // bool.TryParse accepts "True" or "False" in any letter case, which matches what Set
            // stores through bool.ToString.
            if (bool.TryParse(value, out boolValue))
            {
                return boolValue;
            }

            return defaultValue;
        }

        /// <summary>
        /// ゲームオブジェクトやインスタンスなどを取得
        /// ジェネリクスを利用して様々な型の取得を可能にしている
        /// </summary>
        /// <typeparam name="T">型</typeparam>
        /// <param name="key">キー</param>
        /// <returns>ゲームオブジェクトやインスタンスなど</returns>
        public T Get<T>(string key)
        {
            // A missing key returns default(T) without logging; a present key is converted
            // according to T.
            if (keyValues.ContainsKey(key))
            {

                var valueType = typeof(T);
                // Only int, long, float, double and bool are parsed. Any other primitive, such as
                // byte, logs an error and returns default(T). Parse failures are caught, logged
                // and also give default(T).
                if (valueType.IsPrimitive)
                {
                    // 基本の型を指定されたら、基本の型を変えるだけで戻す
                    try
                    {
                        if (valueType == typeof(int))
                        {
                            return (T)(object)int.Parse(keyValues[key]);
                        }

                        if (valueType == typeof(long))
                        {
                            return (T)(object)long.Parse(keyValues[key]);
                        }

                        if (valueType == typeof(float))
                        {
                            return (T)(object)float.Parse(keyValues[key]);
                        }

                        if (valueType == typeof(double))
                        {
                            return (T)(object)double.Parse(keyValues[key]);
                        }

                        if (valueType == typeof(bool))
                        {
                            return (T)(object)bool.Parse(keyValues[key]);
                        }

                        Debug.LogError("Unsupported primitive type:" + valueType);
                        return default(T);
                    }
                    catch (Exception e)
                    {
                        Debug.LogError(e);
                        return default(T);
                    }
                }

                // Strings are returned exactly as stored, with no parsing.
                if (valueType == typeof(string))
                {
                    // 強制的に文字列としてキャストしている
                    return (T)(object)keyValues[key];
                }

                // Every other type is read back as JSON; failures are logged and give default(T).
                try
                {
                    // 上記以外はJSON文字列から変換を試みる
                    return JsonUtility.FromJson<T>(keyValues[key]);
                }
                catch (Exception e)
                {
                    Debug.LogError(e);
                    return default(T);
                }
            }

            return default(T);
        }

        /// <summary>
        /// 複数書き込みする時のルーティン。<br/>
        /// scope引数は以下にある Action<T> 型
        /// <see cref="https://docs.microsoft.com/ja-jp/dotnet/api/system.action-1"/>
        /// </summary>
        /// <param name="scope">キーバリューデータの複数読み書きなどの処理</param>
        public void SetMultiKeysScope(Action scope)
        {
            // AutoSave is switched off while the scope runs, so each Set or Remove inside it only
            // marks the store dirty. A single Save then writes everything, and AutoSave is
            // restored. If AutoSave was already off, the scope still ends with a Save.
            if (AutoSave)
            {
                AutoSave = false;
                scope.Invoke();
                Save();
                AutoSave = true;
            }
            else
            {
                scope.Invoke();
                Save();
            }
        }

        /// <summary>
        /// キーリストを取得
        /// </summary>
        public System.Collections.Generic.IEnumerator<string> Keys => keyValues.Keys.GetEnumerator();

        /// <summary>
        /// 指定したキーの値が存在するか
        /// </summary>
        /// <param name="key">キー</param>
        /// <returns>指定したキーの値が存在する場合は<see langword="true"/></returns>
        public bool HasKey(string key)
        {
            return keyValues.ContainsKey(key);
        }

        /// <summary>
        /// 指定したキーの値を取り除く
        /// </summary>
        /// <param name="key">キー</param>
        /// <returns>キーが存在した場合は<see langword="true"/></returns>
        public bool Remove(string key)
        {
            // Removing an absent key changes nothing, returns false and does not save.
            if (keyValues.ContainsKey(key))
            {
                keyValues.Remove(key);

                isDirty |= true;
                if (AutoSave)
                {
                    Save(); // replace stored file
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// KSVを永続化する
        /// </summary>
        public void Save()
        {
            // 更新しているか
            if (isDirty)
            {
                // Skipped when nothing has changed since the last Save, Load or RemoveAll. The
                // dirty flag is cleared only after the storage call returns.
                storage.Save(key, this);
                isDirty = false;
            }
        }

        /// <summary>
        /// KSVを再読み込みする
        /// </summary>
        public void Load()
        {
            // Unsaved changes are only logged here. storage.Overwrite is then given this instance
            // under its key, and the dirty flag is cleared afterwards regardless.
            if (isDirty)
            {
                Debug.LogFormat("KVS:{0} is marked dirty", key);
            }

            // overwrite current data
            storage.Overwrite(key, this);
            isDirty = false;
        }

        /// <summary>
        /// KSVを削除する
        /// </summary>
        public void RemoveAll()
        {
            Debug.Log("Remove all keys of KVS:" + key);

            // Clears memory and asks the storage to remove the key. The dirty flag is reset, so a
            // later Save does not write the emptied store back.
            keyValues.Clear();
            storage.Remove(key);
            this.isDirty = false;
        }
    }
}
