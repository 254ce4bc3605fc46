using System;
using System.Collections;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Web.Mvc;

namespace Telnoren.Web
{
    /// <summary>
    /// The controllers hand anonymous objects to the views (in ViewData and as models), and views,
    /// compiled into an assembly of their own, cannot read their members through dynamic. Before a
    /// view runs, this filter turns every anonymous object in ViewData and the model - also inside
    /// arrays, lists and lazy sequences of them, and in their members - into an ExpandoObject.
    /// </summary>
    public class AnonymousToExpandoFilter : IResultFilter
    {
        public void OnResultExecuting(ResultExecutingContext filterContext)
        {
            var result = filterContext.Result as ViewResultBase;
            if (result == null)
            {
                return;
            }

            var viewData = result.ViewData;
            foreach (var key in viewData.Keys.ToList())
            {
                viewData[key] = ToExpando(viewData[key]);
            }
            if (viewData.Model != null)
            {
                viewData.Model = ToExpando(viewData.Model);
            }
        }

        public void OnResultExecuted(ResultExecutedContext filterContext)
        {
        }

        private static object ToExpando(object value)
        {
            if (value == null)
            {
                return null;
            }

            var type = value.GetType();
            if (IsAnonymous(type))
            {
                IDictionary<string, object> expando = new ExpandoObject();
                foreach (var property in type.GetProperties())
                {
                    expando[property.Name] = ToExpando(property.GetValue(value, null));
                }
                return expando;
            }

            // Only sequences whose items may be anonymous are copied; queries of entities and
            // strings stay as they are.
            var itemType = ItemType(type);
            if (itemType != null && (IsAnonymous(itemType) || (itemType == typeof(object) && !(value is IQueryable))))
            {
                return ((IEnumerable)value).Cast<object>().Select(ToExpando).ToList();
            }
            return value;
        }

        private static bool IsAnonymous(Type type)
        {
            return type.IsGenericType && type.Name.Contains("AnonymousType")
                && Attribute.IsDefined(type, typeof(CompilerGeneratedAttribute), false);
        }

        private static Type ItemType(Type type)
        {
            if (type == typeof(string))
            {
                return null;
            }
            if (type.IsArray)
            {
                return type.GetElementType();
            }
            var sequence = type.GetInterfaces().Concat(new[] { type })
                .FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IEnumerable<>));
            return sequence == null ? null : sequence.GetGenericArguments()[0];
        }
    }
}
