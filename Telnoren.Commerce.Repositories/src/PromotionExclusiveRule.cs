/*
 * Maps a link between two promotion rules, where the first excludes the second, as a LINQ to SQL
 * row keyed by both rule ids.
 */
using System.Data.Linq;
using System.Data.Linq.Mapping;

namespace Telnoren.Commerce.Repositories
{
    /// <summary>
    /// Row of dbo.PromotionExclusiveRule: once rule PromotionRuleId1 has applied, rule
    /// PromotionRuleId2 does not run.
    /// </summary>
    [Table(Name = "dbo.PromotionExclusiveRule")]
    public class PromotionExclusiveRule
    {
        /// <summary>
        /// Both fields point at PromotionRule rows: this one through PromotionRuleId1 and _KillRule
        /// through PromotionRuleId2. They use two distinct association names so LINQ to SQL keeps
        /// them apart.
        /// </summary>
        private EntityRef<PromotionRule> _PromotionRule;

        private EntityRef<PromotionRule> _KillRule;

        /// <summary>
        /// The two rule ids together form the primary key, so each ordered pair can be stored once;
        /// the reverse pair is a separate row.
        /// </summary>
        [Column(DbType = "Int NOT NULL", IsPrimaryKey = true)]
        public int PromotionRuleId1 { get; set; }

        [Column(DbType = "Int NOT NULL", IsPrimaryKey = true)]
        public int PromotionRuleId2 { get; set; }

        [Association(Name = "PromotionRule_PromotionExclusiveRule", Storage = "_PromotionRule", ThisKey = "PromotionRuleId1", OtherKey = "Id", IsForeignKey = true)]
        public PromotionRule PromotionRule
        {
            get { return _PromotionRule.Entity; }
            set
            {
                _PromotionRule.Entity = value;
                PromotionRuleId1 = value == null ? default(int) : value.Id;
            }
        }

        [Association(Name = "PromotionRule_PromotionExclusiveRule2", Storage = "_KillRule", ThisKey = "PromotionRuleId2", OtherKey = "Id", IsForeignKey = true)]
        public PromotionRule KillRule
        {
            get { return _KillRule.Entity; }
            set
            {
                _KillRule.Entity = value;
                // Clearing KillRule writes 0 into a key column, since the id is a non-nullable
                // int.
                PromotionRuleId2 = value == null ? default(int) : value.Id;
            }
        }
    }
}
