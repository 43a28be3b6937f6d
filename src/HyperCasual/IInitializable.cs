/*
 * Contract for objects that are set up by Init and report whether that has happened.
 */
namespace HyperCasual
{
    public interface IInitializable
    {
        void Init();
        bool IsInitialized { get; }
    }
}
