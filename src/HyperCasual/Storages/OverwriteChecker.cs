/*
 * Contract that decides whether the stored value should be replaced by the passed one.
 */
namespace HyperCasual.Storages
{
    public interface OverwriteChecker<T>
    {
        bool NeedOverwrite(T onStorage, T passed);
    }
}
