using System.Linq;

namespace Telnoren.Commerce
{
    /// <summary>
    /// Storage contract for promotion rules and the rules each one excludes.
    /// </summary>
    public interface IPromotionRuleRepository
    {
        IQueryable<IPromotionRule> PromotionRules { get; }
        void Post(IPromotionRule promotionRule);
        void Put(IPromotionRule promotionRule);
        void Delete(IPromotionRule promotionRule);
    }
}
