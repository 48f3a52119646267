using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace ObvaVex
{
    /// <summary>
    /// The container of the services and view models. Registered types map a service to an
    /// implementation; a type never registered is built as it is asked for: a concrete class
    /// through its constructor, whose parameters are resolved in turn, an interface or abstract
    /// class through its implementation in the known assemblies (the one named "Default..." when
    /// there are several), kept as a single instance.
    /// </summary>
    public sealed class IoC
    {
        private static IoC instance;

        private readonly ConcurrentDictionary<Type, Registration> registrations = new ConcurrentDictionary<Type, Registration>();
        private readonly List<Assembly> assemblies = new List<Assembly> { typeof(IoC).Assembly };
        private readonly object syncRoot = new object();

        /// <summary>
        /// The container
        /// </summary>
        public static IoC Instance
        {
            get { return instance ?? (instance = new IoC()); }
        }

        /// <summary>
        /// Drops every registration and instance
        /// </summary>
        public static void Reset()
        {
            instance = null;
        }

        /// <summary>
        /// Adds an assembly whose types can be resolved by name or as implementations
        /// </summary>
        public void AddCustomAssembly(Assembly assembly)
        {
            lock (this.syncRoot)
            {
                if (!this.assemblies.Contains(assembly))
                    this.assemblies.Add(assembly);
            }
        }

        /// <summary>
        /// Registers <typeparamref name="TImplementation"/> for <typeparamref name="TService"/>
        /// </summary>
        /// <param name="singleton">When true, one instance answers every resolve</param>
        public void Register<TService, TImplementation>(bool singleton = false)
            where TImplementation : TService
        {
            this.registrations[typeof(TService)] = new Registration(typeof(TImplementation), singleton);
            this.AddCustomAssembly(typeof(TImplementation).Assembly);
        }

        /// <summary>
        /// Registers <typeparamref name="T"/> as its own implementation
        /// </summary>
        /// <param name="singleton">When true, one instance answers every resolve</param>
        public void Register<T>(bool singleton = false)
        {
            this.Register<T, T>(singleton);
        }

        /// <summary>
        /// Resolves an instance of <typeparamref name="T"/>
        /// </summary>
        public T Resolve<T>()
        {
            return (T)this.Resolve(typeof(T));
        }

        /// <summary>
        /// Resolves an instance of the given type, cast to <typeparamref name="T"/>
        /// </summary>
        public T Resolve<T>(Type type)
        {
            return (T)this.Resolve(type);
        }

        /// <summary>
        /// Gets the type of the given full name from the known assemblies; null when unknown
        /// </summary>
        public Type ResolveType(string fullName)
        {
            foreach (var assembly in this.GetAssemblies())
            {
                var type = assembly.GetType(fullName, false);
                if (type != null)
                    return type;
            }
            return Type.GetType(fullName, false);
        }

        /// <summary>
        /// Gets the concrete types of the known assemblies that implement <paramref name="service"/>
        /// </summary>
        public IEnumerable<Type> ResolveTypes(Type service)
        {
            return this.GetAssemblies()
                .SelectMany(GetLoadableTypes)
                .Where(t => t.IsClass && !t.IsAbstract && !t.ContainsGenericParameters && service.IsAssignableFrom(t))
                .ToList();
        }

        private object Resolve(Type type)
        {
            Registration registration;
            if (!this.registrations.TryGetValue(type, out registration))
            {
                if (type.IsInterface || type.IsAbstract)
                {
                    registration = new Registration(this.FindImplementation(type), true);
                    registration = this.registrations.GetOrAdd(type, registration);
                }
                else
                {
                    return this.Create(type);
                }
            }
            if (!registration.Singleton)
                return this.Create(registration.Implementation);
            lock (registration)
            {
                return registration.Instance ?? (registration.Instance = this.Create(registration.Implementation));
            }
        }

        private Type FindImplementation(Type service)
        {
            var candidates = this.ResolveTypes(service).ToList();
            var byDefault = candidates.Where(t => t.Name.StartsWith("Default")).ToList();
            if (byDefault.Count == 1)
                return byDefault[0];
            if (candidates.Count == 1)
                return candidates[0];
            throw new InvalidOperationException($"No implementation registered for '{service.FullName}'");
        }

        private object Create(Type type)
        {
            var constructor = type.GetConstructors()
                .OrderByDescending(c => c.GetParameters().Length)
                .FirstOrDefault();
            if (constructor == null)
                return Activator.CreateInstance(type, true);
            var arguments = constructor.GetParameters()
                .Select(p => p.HasDefaultValue && (p.ParameterType.IsValueType || p.ParameterType == typeof(string))
                    ? p.DefaultValue
                    : this.Resolve(p.ParameterType))
                .ToArray();
            return constructor.Invoke(arguments);
        }

        private List<Assembly> GetAssemblies()
        {
            lock (this.syncRoot)
            {
                return this.assemblies.ToList();
            }
        }

        private static IEnumerable<Type> GetLoadableTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null);
            }
        }

        private sealed class Registration
        {
            public Registration(Type implementation, bool singleton)
            {
                this.Implementation = implementation;
                this.Singleton = singleton;
            }

            public Type Implementation { get; }

            public bool Singleton { get; }

            public object Instance { get; set; }
        }
    }
}
