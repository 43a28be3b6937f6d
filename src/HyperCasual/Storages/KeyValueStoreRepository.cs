using System.Collections.Generic;

namespace HyperCasual.Storages
{
    /// <summary>
    /// Hands out one store per key, loaded from the storage the first time it is asked for.
    /// </summary>
    public class KeyValueStoreRepository : IKeyValueStoreRepository
    {
        private readonly ObjectStorage storage;
        private readonly Dictionary<string, KeyValueStore> stores = new Dictionary<string, KeyValueStore>();

        public KeyValueStoreRepository(ObjectStorage storage)
        {
            this.storage = storage;
        }

        public KeyValueStore Get(string key)
        {
            KeyValueStore store;
            if (!stores.TryGetValue(key, out store))
            {
                store = new KeyValueStore(key, storage);
                store.Load();
                stores.Add(key, store);
            }
            return store;
        }
    }
}
