/*
 * Holds one object per type argument; a later Set for the same type replaces the earlier one, and
 * Clear forgets all of them.
 */
using System;
using System.Collections.Generic;

namespace Aratog.GameServices.Common
{
    /// <summary>
    /// Keeps one object per service type.
    /// </summary>
    public class SimpleIocContainer
    {
        private readonly Dictionary<Type, object> _services = new Dictionary<Type, object>();

        public void Set<T>(T service)
        {
            // The key is T as written at the call, not the object's runtime type.
            _services[typeof(T)] = service;
        }

        public void Clear()
        {
            _services.Clear();
        }
    }
}
