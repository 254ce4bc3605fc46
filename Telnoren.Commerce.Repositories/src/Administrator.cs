using System.ComponentModel.Composition;
using System.Data.Linq.Mapping;

namespace Telnoren.Commerce.Repositories
{
    /// <summary>
    /// Row of dbo.Administrator: a login name that may use the shop's admin area.
    /// </summary>
    [Table(Name = "dbo.Administrator")]
    [Export(typeof(IAdministrator))]
    public class Administrator : Entity, IAdministrator
    {
        [Column(DbType = "Int NOT NULL IDENTITY", IsPrimaryKey = true, IsDbGenerated = true, AutoSync = AutoSync.OnInsert)]
        public int Id { get; set; }

        [Column(DbType = "NVarChar(256) NOT NULL", CanBeNull = false)]
        public string UserName { get; set; }
    }
}
