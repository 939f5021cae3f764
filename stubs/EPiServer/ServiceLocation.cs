// Stand-in for the EPiServer CMS host (not the real product): EPiServer.ServiceLocation, a small
// container that the host program fills and the add-on reads through ServiceLocator.Current.
using System;
using System.Collections.Generic;
using System.Linq;
using EPiServer.Search;

namespace EPiServer.ServiceLocation
{
    public interface IServiceLocator
    {
        object GetInstance(Type serviceType);
        TService GetInstance<TService>();
    }

    public static class ServiceLocator
    {
        public static IServiceLocator Current { get; private set; } = new ServiceContainer();

        public static void SetLocator(IServiceLocator locator)
        {
            Current = locator;
        }
    }

    /// <summary>
    /// Gives the instance registered for a service type, or makes one of the type registered for
    /// it (or of the asked type itself when it is a concrete class) through its public
    /// constructor with the most parameters, resolving them from the container; a made instance
    /// is kept and given again, as the host's services are single instances.
    /// </summary>
    public class ServiceContainer : IServiceLocator
    {
        private readonly Dictionary<Type, object> _instances = new Dictionary<Type, object>();
        private readonly Dictionary<Type, Type> _types = new Dictionary<Type, Type>();

        public ServiceContainer Register<TService>(TService instance)
        {
            lock (_instances)
                _instances[typeof(TService)] = instance;
            return this;
        }

        public ServiceContainer Register<TService, TImplementation>() where TImplementation : TService
        {
            _types[typeof(TService)] = typeof(TImplementation);
            return this;
        }

        public object GetInstance(Type serviceType)
        {
            if (TryGetExistingInstance(serviceType, out var instance))
                return instance;
            if (serviceType == typeof(IServiceLocator))
                return this;
            var type = _types.TryGetValue(serviceType, out var registered) ? registered : serviceType;
            if (type.IsAbstract || type.IsInterface)
                throw new ActivationException("No instance is registered for " + serviceType.FullName);
            var constructor = type.GetConstructors().OrderByDescending(c => c.GetParameters().Length).FirstOrDefault();
            if (constructor == null)
                throw new ActivationException("No public constructor on " + type.FullName);
            instance = constructor.Invoke(constructor.GetParameters().Select(p => GetInstance(p.ParameterType)).ToArray());
            lock (_instances)
                _instances[serviceType] = instance;
            return instance;
        }

        public TService GetInstance<TService>()
        {
            return (TService)GetInstance(typeof(TService));
        }

        public bool TryGetExistingInstance(Type serviceType, out object instance)
        {
            lock (_instances)
                return _instances.TryGetValue(serviceType, out instance);
        }
    }

    public class ActivationException : Exception
    {
        public ActivationException(string message) : base(message) { }
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface, AllowMultiple = true)]
    public class ServiceConfigurationAttribute : Attribute
    {
        public ServiceConfigurationAttribute() { }

        public ServiceConfigurationAttribute(Type serviceType)
        {
            ServiceType = serviceType;
        }

        public Type ServiceType { get; set; }
    }

    /// <summary>Short cuts to services the add-on asks the locator for.</summary>
    public class ServiceLocationHelper
    {
        private readonly IServiceLocator _locator;

        public ServiceLocationHelper(IServiceLocator locator)
        {
            _locator = locator;
        }

        public IContentRepository ContentRepository()
        {
            return _locator.GetInstance<IContentRepository>();
        }

        public SearchHandler SearchHandler()
        {
            return _locator.GetInstance<SearchHandler>();
        }
    }
}
