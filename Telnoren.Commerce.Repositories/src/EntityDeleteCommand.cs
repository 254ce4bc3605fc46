/*
 * Base for delete commands. Execute joins the subclass's table name and WHERE condition into one
 * DELETE statement and runs it as raw SQL on the DataWriterContext resolved from the current
 * ContextContainer; EntitySet supplies the entities a subclass's condition selects.
 */
using System;
using System.Linq;
using Telnoren.Domain;
using System.ComponentModel.Composition;
using Telnoren.IoC;

namespace Telnoren.Commerce.Repositories
{
    public abstract class EntityDeleteCommand<TEntity> : IEntityDeleteCommand<TEntity>
    {
        public IQueryable<TEntity> EntitySet { get; set; }

        public virtual void Execute()
        {
            var sql = String.Format("DELETE FROM [{0}] WHERE {1}", TableName, BuildCondition());
            var context = ContextContainer.Current.Resolve<DataWriterContext>();
            context.ExecuteCommand(sql);
        }

        protected abstract string TableName { get; }

        protected abstract string BuildCondition();
    }
}
