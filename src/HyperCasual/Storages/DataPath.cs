/*
 * Contract that exposes a single storage path string.
 */
namespace HyperCasual.Storages
{
    public interface DataPath
    {
        string Path { get; }
    }
}
