/*
 * Maps string keys to service objects. The Type and generic overloads key by assembly-qualified
 * type name, so AddService<T> and GetService<T> find the same entry.
 */
using System;
using System.Collections.Concurrent;

namespace JalneTro.DocumentEngine.Pipeline.Infrastructure
{
	public class ServiceContainer
	{
		ConcurrentDictionary<string, object> _services = new ConcurrentDictionary<string, object>();

		public bool AddService(Type key, object service)
		{
			return AddService(key.AssemblyQualifiedName, service);
		}

		public bool AddService<T>(object service)
		{
			return AddService(typeof(T), service);
		}

		public bool AddService(string key, object service)
		{
			// TryAdd keeps the first service for a key, and a second add with that key returns
			// false.
			return _services.TryAdd(key, service);
		}

		public T GetService<T>()
		{
			return GetService<T>(typeof(T).AssemblyQualifiedName);
		}

		public T GetService<T>(string key)
		{
			if (_services.TryGetValue(key, out object service))
			{
				return (T)service;
			}

			return default(T);
		}
	}
}
