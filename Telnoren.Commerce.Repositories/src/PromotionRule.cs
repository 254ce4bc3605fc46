using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Data.Linq.Mapping;
using System.Linq;

namespace Telnoren.Commerce.Repositories
{
    /// <summary>
    /// Row of dbo.PromotionRule: one use of the IPromotion add-in named PromotionName. Rules run
    /// by ascending Priority within their dates.
    /// </summary>
    [Table(Name = "dbo.PromotionRule")]
    [Export(typeof(IPromotionRule))]
    public class PromotionRule : Entity, IPromotionRule
    {
        private List<IPromotionRule> _KillRules;

        [Column(DbType = "Int NOT NULL IDENTITY", IsPrimaryKey = true, IsDbGenerated = true, AutoSync = AutoSync.OnInsert)]
        public int Id { get; set; }

        [Column(DbType = "NVarChar(255) NOT NULL", CanBeNull = false)]
        public string Name { get; set; }

        [Column(DbType = "NVarChar(255) NOT NULL", CanBeNull = false)]
        public string PromotionName { get; set; }

        [Column(DbType = "Int NOT NULL")]
        public int Priority { get; set; }

        [Column(DbType = "Bit NOT NULL")]
        public bool IsEnable { get; set; }

        [Column(DbType = "DateTime")]
        public DateTime? StartDate { get; set; }

        [Column(DbType = "DateTime")]
        public DateTime? EndDate { get; set; }

        /// <summary>
        /// The rules this one excludes (PromotionExclusiveRule rows with this rule first), loaded
        /// on first read; the setter replaces the list.
        /// </summary>
        public List<IPromotionRule> KillRules
        {
            get
            {
                if (_KillRules == null)
                {
                    _KillRules = DataContext.PromotionExclusiveRules
                        .Where(i => i.PromotionRuleId1 == this.Id)
                        .Select(i => i.KillRule)
                        .ToList<IPromotionRule>();
                }
                return _KillRules;
            }
            set { _KillRules = value; }
        }
    }
}
