/*
 * Chooses whether the highest or the least value counts as the best.
 */
namespace HyperCasual.User
{
	public enum BestIs
	{
		Highest,
		Least
	}
}
