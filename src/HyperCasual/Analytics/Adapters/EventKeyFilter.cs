/*
 * Contract that decides whether a given analytics event key is targeted.
 */
namespace HyperCasual.Analytics.Adapters
{
    public interface EventKeyFilter
    {
        bool IsTargetEventKey(IEventKey eventKey);
    }
}
