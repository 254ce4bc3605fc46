/*
 * Deletes ValidationRule rows by id through the base class's single DELETE statement.
 */
using System;
using System.Linq;
using Telnoren.Commerce;
using System.ComponentModel.Composition;
using Telnoren.Domain;
using Telnoren.IoC;

namespace Telnoren.Commerce.Repositories
{
    [Export(typeof(IEntityDeleteCommand<IValidationRule>))]
    public class ValidationRuleDeleteCommand : EntityDeleteCommand<IValidationRule>
    {
        protected override string TableName
        {
            get { return "ValidationRule"; }
        }

        protected override string BuildCondition()
        {
            var ids = this.EntitySet.Select(i => i.Id).ToArray();
            var condition = string.Empty;
            // An empty set yields " 1=2 ", which matches no row, so the DELETE removes nothing
            // instead of running with an empty WHERE clause; ids 4 and 7 give " Id in (4, 7) ".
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
    }
}
