// Stands in for the CMS's service locator (Telnoren.CMS.Common.Runtime.EngineContext).
using System;
using System.Collections.Generic;

namespace Telnoren.CMS.Common.Runtime
{
    public class EngineContext
    {
        private static readonly EngineContext current = new EngineContext();
        private readonly Dictionary<Type, object> services = new Dictionary<Type, object>();

        public static EngineContext Current
        {
            get { return current; }
        }

        /// <summary>
        /// One shared instance of each service type.
        /// </summary>
        public T Resolve<T>()
        {
            object service;
            if (!services.TryGetValue(typeof(T), out service))
                services[typeof(T)] = service = Activator.CreateInstance(typeof(T));
            return (T)service;
        }
    }
}
