// Stands in for the maker's Telnoren.Web.Mvc Url.Action<TController>(expression): a url built from a call
// to a controller action.
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Web.Mvc;
using System.Web.Routing;

namespace Telnoren.Web.Mvc
{
    public static class UrlHelperExtensions
    {
        private static readonly ConcurrentDictionary<Type, string> areas = new ConcurrentDictionary<Type, string>();

        /// <summary>
        /// The url of the action called in <paramref name="action"/>: controller = type name without
        /// "Controller", action = method name (or its [ActionName]), route values = the arguments by
        /// parameter name. Null arguments and UrlParameter&lt;T&gt;.Empty are left out.
        /// </summary>
        public static string Action<TController>(this UrlHelper helper, Expression<Action<TController>> action)
        {
            var call = action.Body as MethodCallExpression;
            if (call == null)
                throw new ArgumentException("The expression must call an action method.", "action");

            var values = new RouteValueDictionary();
            var parameters = call.Method.GetParameters();
            for (int i = 0; i < parameters.Length; i++)
            {
                var argument = call.Arguments[i];
                if (IsEmptyParameter(argument))
                    continue;
                var value = Evaluate(argument);
                if (value != null)
                    values[parameters[i].Name] = value;
            }
            values["area"] = AreaOf(typeof(TController));

            var nameAttribute = (ActionNameAttribute)Attribute.GetCustomAttribute(call.Method, typeof(ActionNameAttribute));
            var actionName = nameAttribute != null ? nameAttribute.Name : call.Method.Name;
            var controllerName = typeof(TController).Name;
            if (controllerName.EndsWith("Controller", StringComparison.OrdinalIgnoreCase))
                controllerName = controllerName.Substring(0, controllerName.Length - "Controller".Length);

            return helper.Action(actionName, controllerName, values);
        }

        private static bool IsEmptyParameter(Expression argument)
        {
            while (argument.NodeType == ExpressionType.Convert)
                argument = ((UnaryExpression)argument).Operand;
            var member = argument as MemberExpression;
            return member != null
                && member.Member.DeclaringType.IsGenericType
                && member.Member.DeclaringType.GetGenericTypeDefinition() == typeof(UrlParameter<>);
        }

        /// <summary>
        /// Constants and chains of fields/properties (captured variables) are read directly; anything
        /// else is compiled and run.
        /// </summary>
        private static object Evaluate(Expression expression)
        {
            switch (expression.NodeType)
            {
                case ExpressionType.Constant:
                    return ((ConstantExpression)expression).Value;
                case ExpressionType.MemberAccess:
                    var member = (MemberExpression)expression;
                    var target = member.Expression == null ? null : Evaluate(member.Expression);
                    var field = member.Member as FieldInfo;
                    if (field != null)
                        return field.GetValue(target);
                    var property = member.Member as PropertyInfo;
                    if (property != null)
                        return property.GetValue(target, null);
                    break;
                case ExpressionType.Convert:
                    // T to T? keeps the value as it is.
                    var operand = ((UnaryExpression)expression).Operand;
                    if (Nullable.GetUnderlyingType(expression.Type) == operand.Type)
                        return Evaluate(operand);
                    break;
            }
            return Expression.Lambda<Func<object>>(Expression.Convert(expression, typeof(object))).Compile()();
        }

        /// <summary>
        /// The area whose registration lies in the controller's namespace or above it (as MVC
        /// routes areas by namespace), else "".
        /// </summary>
        private static string AreaOf(Type controller)
        {
            return areas.GetOrAdd(controller, type =>
            {
                var ns = type.Namespace ?? "";
                Type[] types;
                try
                {
                    types = type.Assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = e.Types.Where(t => t != null).ToArray();
                }
                var registration = types
                    .Where(t => typeof(AreaRegistration).IsAssignableFrom(t) && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null)
                    .Where(t => t.Namespace != null && (ns == t.Namespace || ns.StartsWith(t.Namespace + ".")))
                    .OrderByDescending(t => t.Namespace.Length)
                    .FirstOrDefault();
                return registration != null ? ((AreaRegistration)Activator.CreateInstance(registration)).AreaName : "";
            });
        }
    }
}
