using Telnoren.Commerce;
using Telnoren.Domain;
using Telnoren.IoC;
using System;
using System.ComponentModel.Composition;
using System.Linq;


namespace Telnoren.Commerce.Repositories
{
    [Export(typeof(IEntityDeleteCommand<IProductType>))]
    public class ProductTypeDeleteCommand : EntityDeleteCommand<IProductType>
    {
        protected override string TableName
        {
            get { return "ProductType"; }
        }

        protected override string BuildCondition()
        {
            var ids = this.EntitySet.Select(i => i.Id).ToArray();
            var condition = string.Empty;
            if (ids.Length == 0)
            {
                condition = " 1=2 ";
            }
            else
            {
                condition = " Id in (" + String.Join(", ", ids) + ") ";
            }
            return condition;
        }

        /// <summary>
        /// Deletes the ProductAttribute rows (custom fields and variations, with their validation
        /// rules) that reference the product types first, and the ProductType rows last, so the
        /// rows that point at a type are gone before the type itself.
        /// </summary>
        public override void Execute()
        {

            String condition = BuildCondition();

            // Replacing "Id" in the condition gives " ProductTypeId in (3, 7) " for Ids 3 and 7.
            // The empty-set condition " 1=2 " passes through unchanged, so nothing is deleted.
            var sql = " DELETE FROM ProductAttribute WHERE " + condition.Replace("Id" ,"ProductTypeId");
            
            var context = ContextContainer.Current.Resolve<DataWriterContext>();
            context.ExecuteCommand(sql);


            sql = " DELETE FROM " + TableName + " WHERE " + condition;
            context.ExecuteCommand(sql);
            
        }
    }
}
