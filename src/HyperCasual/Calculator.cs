using System;

namespace HyperCasual
{
    /// <summary>
    /// Compares a with b under a <see cref="CompareOperation"/>.
    /// </summary>
    public static class Calculator
    {
        public static bool Calculate(TimeSpan a, CompareOperation compare, TimeSpan b)
        {
            return Calculate(a.CompareTo(b), compare);
        }

        public static bool Calculate(double a, CompareOperation compare, double b)
        {
            return Calculate(a.CompareTo(b), compare);
        }

        private static bool Calculate(int order, CompareOperation compare)
        {
            switch (compare)
            {
                case CompareOperation.LessThan:
                    return order < 0;
                case CompareOperation.LessThanOrEqualTo:
                    return order <= 0;
                case CompareOperation.EqualTo:
                    return order == 0;
                case CompareOperation.NotEqualTo:
                    return order != 0;
                case CompareOperation.GreaterThanOrEqualTo:
                    return order >= 0;
                case CompareOperation.GreaterThan:
                    return order > 0;
                default:
                    throw new ArgumentOutOfRangeException(nameof(compare));
            }
        }

        public static string ToMarkString(CompareOperation compare)
        {
            switch (compare)
            {
                case CompareOperation.LessThan:
                    return "<";
                case CompareOperation.LessThanOrEqualTo:
                    return "<=";
                case CompareOperation.EqualTo:
                    return "==";
                case CompareOperation.NotEqualTo:
                    return "!=";
                case CompareOperation.GreaterThanOrEqualTo:
                    return ">=";
                case CompareOperation.GreaterThan:
                    return ">";
                default:
                    throw new ArgumentOutOfRangeException(nameof(compare));
            }
        }
    }
}
