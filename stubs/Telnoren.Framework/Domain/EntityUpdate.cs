// Stands in for the maker's Telnoren.Domain set-based update: items.ToUpdate().Set(...).Execute().
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace Telnoren.Domain
{
    public static class EntityUpdateExtensions
    {
        public static EntityUpdate<T> ToUpdate<T>(this IEnumerable<T> items)
        {
            return new EntityUpdate<T>(items);
        }
    }

    /// <summary>
    /// Collects property assignments and applies them to every item on Execute, then submits the
    /// units of work enlisted in the current scope, so entities they track are written in the
    /// ambient transaction.
    /// </summary>
    public class EntityUpdate<T>
    {
        private readonly IEnumerable<T> items;
        private readonly List<Action<T>> assignments = new List<Action<T>>();

        public EntityUpdate(IEnumerable<T> items)
        {
            if (items == null)
            {
                throw new ArgumentNullException("items");
            }
            this.items = items;
        }

        public EntityUpdate<T> Set<TProperty>(Expression<Func<T, TProperty>> property, TProperty value)
        {
            var body = property.Body;
            var unary = body as UnaryExpression;
            if (unary != null && unary.NodeType == ExpressionType.Convert)
            {
                body = unary.Operand;
            }
            var member = body as MemberExpression;
            var propertyInfo = member == null ? null : member.Member as PropertyInfo;
            if (propertyInfo == null || !propertyInfo.CanWrite)
            {
                throw new ArgumentException("The expression must name a writable property.", "property");
            }
            assignments.Add(item => propertyInfo.SetValue(item, value, null));
            return this;
        }

        public void Execute()
        {
            foreach (var item in items.ToList())
            {
                foreach (var assign in assignments)
                {
                    assign(item);
                }
            }
            TransactionContext.SubmitChanges();
        }
    }
}
