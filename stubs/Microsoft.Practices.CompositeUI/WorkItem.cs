// Stand-in for the Composite UI Application Block (CAB) WorkItem, written from the calls in this
// project: services by type, items, named workspaces, event topics, [ServiceDependency] injection
// and the event broker wiring of [EventPublication]/[EventSubscription] when an object is added.
using System;
using System.Collections.Generic;
using System.Reflection;
using Microsoft.Practices.CompositeUI.EventBroker;
using Microsoft.Practices.CompositeUI.SmartParts;

namespace Microsoft.Practices.CompositeUI
{
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Parameter)]
    public class ServiceDependencyAttribute : Attribute
    {
        public bool Required { get; set; } = true;
    }

    public class ServiceMissingException : Exception
    {
        public ServiceMissingException(Type type) : base("Service " + type.FullName + " is not registered.") { }
    }

    public class WorkItem : IDisposable
    {
        bool _builtUp;

        public WorkItem()
        {
            Services = new ServiceCollection(this);
            Items = new ManagedObjectCollection(this);
            Workspaces = new WorkspaceCollection();
            EventTopics = new EventTopicCollection();
        }

        public ServiceCollection Services { get; }
        public ManagedObjectCollection Items { get; }
        public WorkspaceCollection Workspaces { get; }
        public EventTopicCollection EventTopics { get; }

        /// <summary>Injects the work item's own service dependencies and joins its own events to the broker.</summary>
        public void BuildUp()
        {
            if (_builtUp)
                return;
            _builtUp = true;
            BuildUp(this);
        }

        /// <summary>Injects [ServiceDependency] properties of an object and wires its event publications and subscriptions.</summary>
        internal object BuildUp(object item)
        {
            foreach (PropertyInfo p in item.GetType().GetProperties(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
            {
                var dep = (ServiceDependencyAttribute)Attribute.GetCustomAttribute(p, typeof(ServiceDependencyAttribute));
                if (dep == null || !p.CanWrite)
                    continue;
                Type type = p.PropertyType;
                object service = Services.Get(type);
                if (service == null && dep.Required)
                    throw new ServiceMissingException(type);
                p.SetValue(item, service, null);
            }
            EventTopics.Wire(item, this);
            return item;
        }

        public void Run()
        {
            BuildUp();
            OnRunStarted();
        }

        /// <summary>Overridden by the program's work item to build its views and menus.</summary>
        protected virtual void OnRunStarted()
        {
        }

        /// <summary>Called by the program's work item; nothing here keeps a state for it.</summary>
        public void Activate()
        {
        }

        public virtual void Dispose()
        {
            EventTopics.Unwire(this);
            foreach (object item in Items.ToArray())
                EventTopics.Unwire(item);
        }
    }

    /// <summary>Services registered by the type they are asked for.</summary>
    public class ServiceCollection
    {
        readonly WorkItem _owner;
        readonly Dictionary<Type, object> _services = new Dictionary<Type, object>();

        internal ServiceCollection(WorkItem owner) { _owner = owner; }

        public void Add<TService>(TService service) { Add(typeof(TService), service); }

        public void Add(Type serviceType, object service)
        {
            if (_services.ContainsKey(serviceType))
                throw new ArgumentException("A service of type " + serviceType.FullName + " is already registered.");
            _services[serviceType] = service;
        }

        public TRegisterAs AddNew<TService, TRegisterAs>() where TService : TRegisterAs, new()
        {
            var service = new TService();
            _owner.BuildUp(service);
            Add(typeof(TRegisterAs), service);
            return service;
        }

        public TService Get<TService>() { return (TService)Get(typeof(TService)); }

        public object Get(Type serviceType)
        {
            object service;
            return _services.TryGetValue(serviceType, out service) ? service : null;
        }
    }

    /// <summary>Objects owned by a work item; each one added is built up (dependencies and events).</summary>
    public class ManagedObjectCollection
    {
        readonly WorkItem _owner;
        readonly List<object> _items = new List<object>();

        internal ManagedObjectCollection(WorkItem owner) { _owner = owner; }

        public TItem Add<TItem>(TItem item)
        {
            _owner.BuildUp(item);
            _items.Add(item);
            return item;
        }

        internal object[] ToArray() { return _items.ToArray(); }
    }

    /// <summary>Workspaces by name.</summary>
    public class WorkspaceCollection
    {
        readonly Dictionary<string, IWorkspace> _workspaces = new Dictionary<string, IWorkspace>();

        public void Add(IWorkspace workspace, string name) { _workspaces.Add(name, workspace); }

        public IWorkspace this[string name]
        {
            get
            {
                IWorkspace workspace;
                return _workspaces.TryGetValue(name, out workspace) ? workspace : null;
            }
        }
    }
}

namespace Microsoft.Practices.CompositeUI.SmartParts
{
    /// <summary>A place in the shell where a smart part (control) is shown.</summary>
    public interface IWorkspace
    {
        object ActiveSmartPart { get; }
        void Show(object smartPart);
        void Close(object smartPart);
    }
}

namespace Microsoft.Practices.CompositeUI.Utility
{
    public class DataEventArgs<TData> : EventArgs
    {
        public DataEventArgs(TData data) { Data = data; }
        public TData Data { get; }
        public override string ToString() { return Data == null ? string.Empty : Data.ToString(); }
    }
}
