/*
 * Maps shipping methods and their weight-band cost rules for LINQ to SQL and exports both through
 * MEF. A method reaches its rules in two ways. One is the mapped EntitySet, tracked by LINQ to
 * SQL. The other is the interface list, which is queried once by ShippingId through DataContext
 * and then kept. Each cost rule points back to its method through ShippingId and the mapped
 * Shipping association.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Linq;

namespace Telnoren.Commerce.Repositories
{
    /// <summary>
    /// Row of dbo.Shipping: a shipping method, priced by the weight bands of its cost rules.
    /// </summary>
    [Table(Name = "dbo.Shipping")]
    [Export(typeof(IShipping))]
    public class Shipping : Entity, IShipping
    {
        /// <summary>
        /// Never null; the setter fills it with Assign rather than swapping the instance.
        /// </summary>
        private EntitySet<ShippingCostRule> _ShippingCostRules = new EntitySet<ShippingCostRule>();

        /// <summary>
        /// Independent of _ShippingCostRules: rules added to one list do not show up in the other.
        /// </summary>
        private List<IShippingCostRule> _ShippingCostRules_For_Entity;

        [Column(DbType = "Int NOT NULL IDENTITY", IsPrimaryKey = true, IsDbGenerated = true, AutoSync = AutoSync.OnInsert)]
        public int Id { get; set; }

        [Column(DbType = "NVarChar(255) NOT NULL", CanBeNull = false)]
        public string Name { get; set; }

        [Association(Name = "Shipping_ShippingCostRule", Storage = "_ShippingCostRules", ThisKey = "Id", OtherKey = "ShippingId")]
        public EntitySet<ShippingCostRule> ShippingCostRules
        {
            get { return _ShippingCostRules; }
            set { _ShippingCostRules.Assign(value); }
        }

        /// <summary>
        /// Loaded from the stored rules on first read; the setter replaces the list.
        /// </summary>
        List<IShippingCostRule> IShipping.ShippingCostRules
        {
            get
            {
                // Not reloaded when Id changes; assigning null through the setter makes the next
                // read query again.
                if (_ShippingCostRules_For_Entity == null)
                {
                    _ShippingCostRules_For_Entity = DataContext.ShippingCostRules.Where(i => i.ShippingId == this.Id).ToList<IShippingCostRule>();
                }
                return _ShippingCostRules_For_Entity;
            }
            set { _ShippingCostRules_For_Entity = value; }
        }
    }

    /// <summary>
    /// Row of dbo.ShippingCostRule: the cost for a weight from From to To (both included).
    /// </summary>
    [Table(Name = "dbo.ShippingCostRule")]
    [Export(typeof(IShippingCostRule))]
    public class ShippingCostRule : IShippingCostRule
    {
        /// <summary>
        /// ShippingCostRule does not derive from Entity and has no DataContext lookups, so it
        /// reaches its method only through this association.
        /// </summary>
        private EntityRef<Shipping> _Shipping;

        [Column(DbType = "Int NOT NULL IDENTITY", IsPrimaryKey = true, IsDbGenerated = true, AutoSync = AutoSync.OnInsert)]
        public int Id { get; set; }

        [Column(DbType = "Int NOT NULL")]
        public int ShippingId { get; set; }

        /// <summary>
        /// From and To are bracketed in the column names because both are SQL keywords.
        /// </summary>
        [Column(Name = "[From]", DbType = "Decimal(18,4) NOT NULL")]
        public decimal From { get; set; }

        [Column(Name = "[To]", DbType = "Decimal(18,4) NOT NULL")]
        public decimal To { get; set; }

        [Column(DbType = "Decimal(18,4) NOT NULL")]
        public decimal Cost { get; set; }

        [Association(Name = "Shipping_ShippingCostRule", Storage = "_Shipping", ThisKey = "ShippingId", OtherKey = "Id", IsForeignKey = true)]
        public Shipping Shipping
        {
            get { return _Shipping.Entity; }
            set
            {
                _Shipping.Entity = value;
                // Clearing the method stores 0 in ShippingId.
                ShippingId = value == null ? default(int) : value.Id;
            }
        }
    }
}
