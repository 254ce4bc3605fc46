using System;
using System.Collections.Generic;

namespace Telnoren.Commerce
{
    /// <summary>
    /// A promotion set up in the shop: the IPromotion add-in named PromotionName runs it while it
    /// is enabled and in its date range. Rules run by ascending Priority; KillRules are the rules
    /// this one excludes once it has applied.
    /// </summary>
    public interface IPromotionRule
    {
        int Id { get; set; }
        string Name { get; set; }
        string PromotionName { get; set; }
        int Priority { get; set; }
        bool IsEnable { get; set; }
        DateTime? StartDate { get; set; }
        DateTime? EndDate { get; set; }
        List<IPromotionRule> KillRules { get; set; }
    }
}
