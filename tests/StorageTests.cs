/*
 * Tests KeyValueStore persistence against a new temporary folder per test. Each test points
 * Application.persistentDataPath at a unique directory, and Fresh loads the kvs store anew through
 * the repository, so assertions on it see only what was saved to disk. Covers typed set and get,
 * manual save, removal, clearing and batched writes.
 */
using System;
using System.IO;
using HyperCasual.Storages;
using UnityEngine;
using Xunit;

public class StorageTests : IDisposable
{
    [Serializable]
    public class Item
    {
        public string name;
        public int count;
    }

    /// <summary>
    /// Captured at construction so Dispose can restore it after deleting the temporary folder.
    /// </summary>
    private readonly string originalPath = Application.persistentDataPath;

    public StorageTests()
    {
        // A GUID in the folder name keeps each test's files apart.
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "kvs-" + Guid.NewGuid());
    }

    public void Dispose()
    {
        if (Directory.Exists(Application.persistentDataPath))
        {
            Directory.Delete(Application.persistentDataPath, true);
        }
        Application.persistentDataPath = originalPath;
    }

    /// <summary>
    /// The store as a new run of the program would load it.
    /// </summary>
    private static KeyValueStore Fresh() => new KeyValueStoreRepository(ObjectStorage.Default).Get("kvs");

    [Fact]
    public void SetAndGetKeepEachType()
    {
        var store = Fresh();
        store.Set("int", 3);
        store.Set("float", 1.5f);
        store.Set("bool", true);
        store.Set("string", "snow");
        store.Set("item", new Item { name = "ball", count = 2 });

        Assert.Equal(3, store.Get<int>("int"));
        Assert.Equal(1.5f, store.GetFloat("float"));
        Assert.True(store.GetBool("bool"));
        Assert.Equal("snow", store.GetString("string"));
        Assert.Equal(2, store.Get<Item>("item").count);
    }

    [Fact]
    public void SaveWritesThroughToANewlyLoadedStore()
    {
        var store = Fresh();
        // With AutoSave off, Set changes only this instance; a freshly loaded store sees the key
        // only after Save.
        store.AutoSave = false;
        store.Set("int", 3);
        Assert.False(Fresh().HasKey("int"));

        store.Save();
        Assert.Equal(3, Fresh().GetInt("int"));
    }

    [Fact]
    public void RemoveDropsOnlyThatKey()
    {
        var store = Fresh();
        store.Set("a", 1);
        store.Set("b", 2);

        // Remove returns true only when the key existed, so the second call returns false, and the
        // other key survives on disk.
        Assert.True(store.Remove("a"));
        Assert.False(store.Remove("a"));
        Assert.False(Fresh().HasKey("a"));
        Assert.True(Fresh().HasKey("b"));
    }

    [Fact]
    public void RemoveAllClearsMemoryAndFile()
    {
        var store = Fresh();
        store.Set("a", 1);
        // RemoveAll empties both this instance and the saved data.
        store.RemoveAll();

        Assert.False(store.HasKey("a"));
        Assert.False(Fresh().HasKey("a"));
    }

    [Fact]
    public void SetMultiKeysScopeSavesOnceAtTheEnd()
    {
        var store = Fresh();
        // Inside the scope the sets are not yet saved; they are written once at the end, and
        // AutoSave is on again afterwards.
        store.SetMultiKeysScope(() =>
        {
            store.Set("a", 1);
            store.Set("b", 2);
            Assert.False(Fresh().HasKey("a"));
        });

        Assert.Equal(2, Fresh().GetInt("b"));
        Assert.True(store.AutoSave);
    }
}
