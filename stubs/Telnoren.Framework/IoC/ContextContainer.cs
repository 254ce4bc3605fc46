// Stands in for the maker's Telnoren.IoC context container: one instance of each resolved type
// per web request (kept in HttpContext.Items) or per scope outside the web.
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Security.Principal;
using System.Threading;
using System.Web;
using Telnoren.Connect;
using Telnoren.Domain;

namespace Telnoren.IoC
{
    /// <summary>
    /// Resolve gives the same object for a type throughout one request or scope, and Dispose ends
    /// the scope: an open transaction is rolled back, then every disposable object it made is
    /// disposed. A web application calls ContextContainer.Current.Dispose() at the end of each
    /// request; code outside the web uses "using (ContextContainer.BeginScope()) { ... }".
    /// Interfaces are made from their MEF export, classes with their constructor. A class marked
    /// [PartCreationPolicy(CreationPolicy.NonShared)] is made anew on each Resolve. Telnoren.Connect.User
    /// resolves to the signed-in user, or null for a guest.
    /// </summary>
    public class ContextContainer : IDisposable
    {
        private const string HttpItemKey = "Telnoren.IoC.ContextContainer";

        [ThreadStatic]
        private static Stack<ContextContainer> scopes;

        [ThreadStatic]
        private static ContextContainer threadContainer;

        private static readonly Dictionary<Type, Func<object>> factories = new Dictionary<Type, Func<object>>
        {
            { typeof(User), FindSignedInUser }
        };

        private readonly Dictionary<Type, object> instances = new Dictionary<Type, object>();
        private readonly List<object> created = new List<object>();
        private TransactionState transactions;
        private bool isScope;

        public static ContextContainer Current
        {
            get
            {
                var http = HttpContext.Current;
                if (http != null)
                {
                    var container = http.Items[HttpItemKey] as ContextContainer;
                    if (container == null)
                    {
                        container = new ContextContainer();
                        http.Items[HttpItemKey] = container;
                    }
                    return container;
                }
                if (scopes != null && scopes.Count > 0)
                {
                    return scopes.Peek();
                }
                if (threadContainer == null)
                {
                    threadContainer = new ContextContainer();
                }
                return threadContainer;
            }
        }

        /// <summary>
        /// Starts a scope on this thread that is Current until it is disposed.
        /// </summary>
        public static ContextContainer BeginScope()
        {
            if (scopes == null)
            {
                scopes = new Stack<ContextContainer>();
            }
            var container = new ContextContainer { isScope = true };
            scopes.Push(container);
            return container;
        }

        internal TransactionState Transactions
        {
            get
            {
                if (transactions == null)
                {
                    transactions = new TransactionState();
                }
                return transactions;
            }
        }

        public T Resolve<T>()
        {
            return (T)Resolve(typeof(T));
        }

        private object Resolve(Type type)
        {
            object value;
            if (instances.TryGetValue(type, out value))
            {
                return value;
            }

            if (IsNonShared(type))
            {
                return Create(type);
            }

            value = Create(type);
            instances[type] = value;
            if (value != null)
            {
                created.Add(value);
                var unitOfWork = value as IUnitOfWork;
                if (unitOfWork != null)
                {
                    Transactions.Enlist(unitOfWork);
                }
            }
            return value;
        }

        private static bool IsNonShared(Type type)
        {
            var policy = (PartCreationPolicyAttribute)Attribute.GetCustomAttribute(type, typeof(PartCreationPolicyAttribute));
            return policy != null && policy.CreationPolicy == CreationPolicy.NonShared;
        }

        private static object Create(Type type)
        {
            Func<object> factory;
            if (factories.TryGetValue(type, out factory))
            {
                return factory();
            }
            return ObjectContainer.CreateInstance(type);
        }

        private static object FindSignedInUser()
        {
            IPrincipal principal = HttpContext.Current != null ? HttpContext.Current.User : Thread.CurrentPrincipal;
            if (principal == null || principal.Identity == null || !principal.Identity.IsAuthenticated
                || string.IsNullOrEmpty(principal.Identity.Name))
            {
                return null;
            }
            return UserServices.FindUser(principal.Identity.Name);
        }

        public void Dispose()
        {
            try
            {
                if (transactions != null)
                {
                    transactions.Dispose();
                    transactions = null;
                }
                for (var i = created.Count - 1; i >= 0; i--)
                {
                    var disposable = created[i] as IDisposable;
                    if (disposable != null)
                    {
                        disposable.Dispose();
                    }
                }
            }
            finally
            {
                created.Clear();
                instances.Clear();
                if (isScope && scopes != null && scopes.Count > 0 && scopes.Peek() == this)
                {
                    scopes.Pop();
                }
                var http = HttpContext.Current;
                if (http != null && http.Items[HttpItemKey] == this)
                {
                    http.Items.Remove(HttpItemKey);
                }
                if (threadContainer == this)
                {
                    threadContainer = null;
                }
            }
        }
    }
}
