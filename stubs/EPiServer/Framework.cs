// Stand-in for the EPiServer CMS host (not the real product): EPiServer.Framework (initialization
// modules and the engine that runs them, blobs, localization).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace EPiServer.Framework
{
    [AttributeUsage(AttributeTargets.Class)]
    public class InitializableModuleAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class ModuleDependencyAttribute : Attribute
    {
        public ModuleDependencyAttribute(params Type[] dependencies)
        {
            Dependencies = dependencies;
        }

        public Type[] Dependencies { get; }
    }

    public interface IInitializableModule
    {
        void Initialize(Initialization.InitializationEngine context);
        void Uninitialize(Initialization.InitializationEngine context);
    }
}

namespace EPiServer.Framework.Initialization
{
    /// <summary>
    /// Runs Initialize of every [InitializableModule] class in the given assemblies, each after
    /// the modules it depends on ([ModuleDependency]); Uninitialize runs them in reverse order.
    /// </summary>
    public class InitializationEngine
    {
        private readonly List<IInitializableModule> _modules = new List<IInitializableModule>();

        public InitializationEngine(IEnumerable<Assembly> assemblies)
        {
            var types = assemblies.SelectMany(a => a.GetTypes())
                .Where(t => t.IsDefined(typeof(InitializableModuleAttribute), false) && typeof(IInitializableModule).IsAssignableFrom(t) && !t.IsAbstract)
                .ToList();
            var ordered = new List<Type>();
            void Visit(Type type)
            {
                if (ordered.Contains(type) || !types.Contains(type))
                    return;
                foreach (var dependency in type.GetCustomAttributes<ModuleDependencyAttribute>().SelectMany(d => d.Dependencies))
                    Visit(dependency);
                ordered.Add(type);
            }
            types.ForEach(Visit);
            _modules.AddRange(ordered.Select(t => (IInitializableModule)Activator.CreateInstance(t)));
        }

        public IEnumerable<IInitializableModule> Modules => _modules;

        public void Initialize()
        {
            foreach (var module in _modules)
                module.Initialize(this);
        }

        public void Uninitialize()
        {
            foreach (var module in Enumerable.Reverse(_modules))
                module.Uninitialize(this);
        }
    }
}

namespace EPiServer.Framework.Blobs
{
    /// <summary>
    /// EPiServer's Blob can also be written through OpenWrite, but this stub's Blob only reads,
    /// through OpenRead.
    /// </summary>
    public abstract class Blob
    {
        protected Blob(Uri id)
        {
            ID = id;
        }

        public Uri ID { get; }
        public abstract Stream OpenRead();

        public byte[] ReadAllBytes()
        {
            using (var stream = OpenRead())
            using (var memory = new MemoryStream())
            {
                stream.CopyTo(memory);
                return memory.ToArray();
            }
        }
    }

    /// <summary>
    /// This stub's IBlobFactory declares only GetBlob, while EPiServer's factory can also create
    /// and delete blobs.
    /// </summary>
    public interface IBlobFactory
    {
        Blob GetBlob(Uri id);
    }

    /// <summary>Blobs held in memory.</summary>
    public class MemoryBlobFactory : IBlobFactory
    {
        private readonly Dictionary<Uri, byte[]> _data = new Dictionary<Uri, byte[]>();

        public Blob GetBlob(Uri id)
        {
            return new MemoryBlob(this, id);
        }

        private class MemoryBlob : Blob
        {
            private readonly MemoryBlobFactory _factory;

            public MemoryBlob(MemoryBlobFactory factory, Uri id) : base(id)
            {
                _factory = factory;
            }

            public override Stream OpenRead()
            {
                lock (_factory._data)
                    return new MemoryStream(_factory._data.TryGetValue(ID, out var bytes) ? bytes : throw new FileNotFoundException(ID.ToString()), false);
            }
        }
    }
}
