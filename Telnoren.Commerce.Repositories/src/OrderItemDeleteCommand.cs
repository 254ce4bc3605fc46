/*
 * Supplies the OrderItem table name and a WHERE condition for the base delete command, built from
 * the Id of every entity in EntitySet.
 */
using Telnoren.Domain;
using System.ComponentModel.Composition;
using System.Linq;

namespace Telnoren.Commerce.Repositories
{
    [Export(typeof(IEntityDeleteCommand<IOrderItem>))]
    public class OrderItemDeleteCommand : EntityDeleteCommand<IOrderItem>
    {
        protected override string TableName
        {
            get { return "OrderItem"; }
        }

        protected override string BuildCondition()
        {
            var condition = string.Empty; // The ids are system-generated integers, so they are written into the command text directly.

            int[] ids = this.EntitySet.Select(i => i.Id).ToArray();

            // An empty set gives the always-false 1=2, so the condition matches no row; ids 4 and
            // 9 give " Id in (4, 9) ".
            if (ids.Length == 0)
                condition = " 1=2 ";
            else condition = " Id in (" + string.Join(", ", ids) + ") ";

            return condition;
        }
    }
}
