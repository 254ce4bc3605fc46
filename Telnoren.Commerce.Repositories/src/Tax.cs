using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Linq;

namespace Telnoren.Commerce.Repositories
{
    /// <summary>
    /// Row of dbo.Tax: the default rate, with the rates for a country or state in SubTaxes.
    /// </summary>
    [Table(Name = "dbo.Tax")]
    [Export(typeof(ITax))]
    public class Tax : Entity, ITax
    {
        private EntitySet<SubTax> _SubTaxes = new EntitySet<SubTax>();

        private List<ISubTax> _SubTaxes_For_Entity;

        [Column(DbType = "Int NOT NULL IDENTITY", IsPrimaryKey = true, IsDbGenerated = true, AutoSync = AutoSync.OnInsert)]
        public int Id { get; set; }

        [Column(DbType = "NVarChar(255) NOT NULL", CanBeNull = false)]
        public string Name { get; set; }

        [Column(Name = "[Percent]", DbType = "Decimal(18,4) NOT NULL")]
        public decimal Percent { get; set; }

        [Association(Name = "Tax_SubTax", Storage = "_SubTaxes", ThisKey = "Id", OtherKey = "TaxId")]
        public EntitySet<SubTax> SubTaxes
        {
            get { return _SubTaxes; }
            set { _SubTaxes.Assign(value); }
        }

        /// <summary>
        /// Loaded from the stored sub-taxes on first read; the setter replaces the list.
        /// </summary>
        List<ISubTax> ITax.SubTaxes
        {
            get
            {
                if (_SubTaxes_For_Entity == null)
                {
                    _SubTaxes_For_Entity = DataContext.SubTaxes.Where(i => i.TaxId == this.Id).ToList<ISubTax>();
                }
                return _SubTaxes_For_Entity;
            }
            set { _SubTaxes_For_Entity = value; }
        }
    }
}
