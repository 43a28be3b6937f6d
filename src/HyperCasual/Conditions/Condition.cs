/*
 * Abstract base for checks that report whether a condition currently holds.
 */
namespace HyperCasual.Conditions
{
    public abstract class Condition
    {
        public abstract bool IsSatisfied();
    }
}
