/*
 * Two log levels; by declaration order Vorbose is 0 and Info is 1.
 */
namespace HyperCasual.Storages
{
    public enum LogLevel
    {
        Vorbose,
        Info,
    }
}   
