// Stand-in for the CAB event broker: joins [EventPublication] events and [EventSubscription]
// methods by topic name when their objects are added to a work item. UserInterface subscriptions
// run through the SynchronizationContext of the thread that added them (the UI thread).
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;

namespace Microsoft.Practices.CompositeUI.EventBroker
{
    public enum PublicationScope { Global, WorkItem, Descendants }

    public enum ThreadOption { Publisher, Background, UserInterface }

    [AttributeUsage(AttributeTargets.Event, AllowMultiple = true)]
    public class EventPublicationAttribute : Attribute
    {
        public EventPublicationAttribute(string topic) : this(topic, PublicationScope.Global) { }
        public EventPublicationAttribute(string topic, PublicationScope scope) { Topic = topic; Scope = scope; }
        public string Topic { get; }
        public PublicationScope Scope { get; }
    }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public class EventSubscriptionAttribute : Attribute
    {
        public EventSubscriptionAttribute(string topic) { Topic = topic; }
        public string Topic { get; }
        public ThreadOption Thread { get; set; }
    }

    public class EventTopicException : Exception
    {
        /// <summary>
        /// Of the failures passed in, only the first is kept, as the message and the inner
        /// exception; CAB's EventTopicException also keeps the whole list in its Exceptions
        /// property.
        /// </summary>
        public EventTopicException(string topic, IList<Exception> exceptions)
            : base("Subscribers of " + topic + " failed: " + exceptions[0].Message, exceptions[0])
        {
        }
    }

    public class EventTopic
    {
        class Subscription
        {
            public object Target;
            public MethodInfo Method;
            public ThreadOption Thread;
            public SynchronizationContext Context;
            public WorkItem WorkItem;
        }

        readonly List<Subscription> _subscriptions = new List<Subscription>();
        readonly Dictionary<object, List<Action>> _publications = new Dictionary<object, List<Action>>();

        public EventTopic(string name) { Name = name; }

        public string Name { get; }

        internal void AddSubscription(object target, MethodInfo method, ThreadOption thread, WorkItem workItem)
        {
            var s = new Subscription { Target = target, Method = method, Thread = thread, WorkItem = workItem };
            if (thread == ThreadOption.UserInterface)
                s.Context = SynchronizationContext.Current;
            lock (_subscriptions) _subscriptions.Add(s);
        }

        internal void AddPublication(object publisher, EventInfo ev, PublicationScope scope, WorkItem workItem)
        {
            var relay = new Relay { Topic = this, Scope = scope, WorkItem = workItem };
            Delegate handler = Delegate.CreateDelegate(ev.EventHandlerType, relay, typeof(Relay).GetMethod("Handle"));
            ev.AddEventHandler(publisher, handler);
            lock (_publications)
            {
                List<Action> removers;
                if (!_publications.TryGetValue(publisher, out removers))
                    _publications[publisher] = removers = new List<Action>();
                removers.Add(() => ev.RemoveEventHandler(publisher, handler));
            }
        }

        internal void Remove(object owner)
        {
            lock (_subscriptions) _subscriptions.RemoveAll(s => ReferenceEquals(s.Target, owner));
            lock (_publications)
            {
                List<Action> removers;
                if (_publications.TryGetValue(owner, out removers))
                {
                    removers.ForEach(r => r());
                    _publications.Remove(owner);
                }
            }
        }

        /// <summary>Calls every subscriber within the scope; failures are gathered and thrown together after all have run.</summary>
        public void Fire(object sender, EventArgs e, WorkItem workItem, PublicationScope scope)
        {
            Subscription[] targets;
            lock (_subscriptions) targets = _subscriptions.ToArray();
            var errors = new List<Exception>();
            foreach (Subscription s in targets)
            {
                // WorkItem and Descendants scopes are treated alike here: only subscribers added
                // through the very work item that published are called, whereas CAB's Descendants
                // scope also reaches subscribers in child work items.
                if (scope != PublicationScope.Global && workItem != null && !ReferenceEquals(s.WorkItem, workItem))
                    continue;
                Subscription sub = s;
                SendOrPostCallback call = state =>
                {
                    try { sub.Method.Invoke(sub.Target, new object[] { sender, e }); }
                    catch (TargetInvocationException ex) { lock (errors) errors.Add(ex.InnerException); }
                };
                if (sub.Thread == ThreadOption.Background)
                    ThreadPool.QueueUserWorkItem(state => call(state));
                else if (sub.Thread == ThreadOption.UserInterface && sub.Context != null && SynchronizationContext.Current != sub.Context)
                    sub.Context.Send(call, null);
                else
                    call(null);
            }
            if (errors.Count > 0)
                throw new EventTopicException(Name, errors);
        }

        class Relay
        {
            public EventTopic Topic;
            public PublicationScope Scope;
            public WorkItem WorkItem;

            public void Handle(object sender, EventArgs e) { Topic.Fire(sender, e, WorkItem, Scope); }
        }
    }

    /// <summary>Topics by name; a topic is made the first time it is named.</summary>
    public class EventTopicCollection
    {
        readonly Dictionary<string, EventTopic> _topics = new Dictionary<string, EventTopic>();

        public EventTopic this[string topic]
        {
            get
            {
                lock (_topics)
                {
                    EventTopic t;
                    if (!_topics.TryGetValue(topic, out t))
                        _topics[topic] = t = new EventTopic(topic);
                    return t;
                }
            }
        }

        internal void Wire(object item, WorkItem workItem)
        {
            const BindingFlags all = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
            Type type = item.GetType();
            foreach (EventInfo ev in type.GetEvents(all))
                foreach (EventPublicationAttribute a in ev.GetCustomAttributes(typeof(EventPublicationAttribute), true))
                    this[a.Topic].AddPublication(item, ev, a.Scope, workItem);
            foreach (MethodInfo m in type.GetMethods(all))
                foreach (EventSubscriptionAttribute a in m.GetCustomAttributes(typeof(EventSubscriptionAttribute), true))
                    this[a.Topic].AddSubscription(item, m, a.Thread, workItem);
        }

        internal void Unwire(object item)
        {
            EventTopic[] topics;
            lock (_topics) topics = new List<EventTopic>(_topics.Values).ToArray();
            foreach (EventTopic t in topics)
                t.Remove(item);
        }
    }
}
