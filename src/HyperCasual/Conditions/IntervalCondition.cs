using static HyperCasual.Calculator;

namespace HyperCasual.Conditions
{
    /// <summary>
    /// 時間経過をもとにする<see cref="Condition"/>
    /// </summary>
    public abstract class IntervalCondition : Condition
    {
        /// <summary>
        /// 経過時間
        /// </summary>
        protected UnityTimeSpan span = UnityTimeSpan.CreateFromTotalSeconds(0);
        /// <summary>
        /// 比較方法
        /// </summary>
        protected CompareOperation compare = CompareOperation.LessThanOrEqualTo;

        /// <summary>
        /// 指定時間間隔をもとにする<see cref="Condition"/>クラスの新しいインスタンスを初期化
        /// </summary>
        /// <param name="span">時間</param>
        /// <param name="compare">比較方法</param>
        public IntervalCondition(UnityTimeSpan span, CompareOperation compare)
        {
            // These values always replace the field defaults of a zero span and LessThanOrEqualTo.
            this.span = span;
            this.compare = compare;
        }

        /// <summary>
        /// 文字列を返す
        /// </summary>
        /// <returns>文字列</returns>
        public override string ToString()
        {
            return $"[{nameof(IntervalCondition)}{Calculator.ToMarkString(compare)}{span}]";
        }
    }

    /// <summary>
    /// インストールからの時間経過をもとにする
    /// </summary>
    public class IntervalFromInstallCondition : IntervalCondition
    {
        /// <summary>
        /// 指定時間間隔をもとにするクラスの新しいインスタンスを初期化
        /// </summary>
        /// <param name="span">時間</param>
        /// <param name="compare">比較方法</param>
        public IntervalFromInstallCondition(UnityTimeSpan span, CompareOperation compare)
            : base(span, compare)
        {
        }

        /// <summary>
        /// 条件を満たしているか
        /// </summary>
        /// <returns>条件を満たしている場合は<see langword="true"/></returns>
        public override bool IsSatisfied()
        {
            // The time since install is passed first and the span second, both as TimeSpan, under
            // the chosen comparison.
            return Calculate(SettingsObject<User.UserDataManager>.Instance.GetTimeSpanFromInstall(), compare, span.ToTimeSpan());
        }
    }

    /// <summary>
    /// 起動からの時間経過をもとにする
    /// </summary>
    public class IntervalFromOpenCondition : IntervalCondition
    {
        /// <summary>
        /// 指定時間間隔をもとにするクラスの新しいインスタンスを初期化
        /// </summary>
        /// <param name="span">時間</param>
        /// <param name="compare">比較方法</param>
        public IntervalFromOpenCondition(UnityTimeSpan span, CompareOperation compare)
            : base(span, compare)
        {
        }

        /// <summary>
        /// 条件を充足しているか
        /// </summary>
        /// <returns>条件を充足している場合は<see langword="true"/></returns>
        public override bool IsSatisfied()
        {
            // Time.time is seconds since launch and follows Time.timeScale, so the span is
            // compared in scaled seconds. A 30 s span is compared as 30.0.
            return Calculate(UnityEngine.Time.time, compare, span.ToTotalSeconds());
        }
    }
}
