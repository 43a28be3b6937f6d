/*
 * Contract that looks up a KeyValueStore by a string key.
 */
namespace HyperCasual.Storages
{
    public interface IKeyValueStoreRepository
    {
        KeyValueStore Get(string key);
    }
}
