// Stand-in for Prism.Events.PubSubEvent<T> (Prism.Core): Publish calls each live subscriber on the publisher's thread; subscribers are held weakly.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Prism.Events
{
    public class PubSubEvent<TPayload>
    {
        private readonly List<Subscription> _subscriptions = new List<Subscription>();

        public void Subscribe(Action<TPayload> action)
        {
            lock (_subscriptions)
            {
                _subscriptions.Add(new Subscription(action));
            }
        }

        public void Publish(TPayload payload)
        {
            var actions = new List<Action<TPayload>>();
            lock (_subscriptions)
            {
                for (int i = _subscriptions.Count - 1; i >= 0; i--)
                {
                    if (_subscriptions[i].TryGetAction(out Action<TPayload> action))
                        actions.Insert(0, action);
                    else
                        _subscriptions.RemoveAt(i);
                }
            }

            foreach (Action<TPayload> action in actions)
                action(payload);
        }

        private class Subscription
        {
            private readonly WeakReference _target;
            private readonly MethodInfo _method;

            public Subscription(Action<TPayload> action)
            {
                _target = action.Target == null ? null : new WeakReference(action.Target);
                _method = action.Method;
            }

            public bool TryGetAction(out Action<TPayload> action)
            {
                action = null;
                if (_target == null)
                {
                    action = (Action<TPayload>)_method.CreateDelegate(typeof(Action<TPayload>));
                    return true;
                }

                object target = _target.Target;
                if (target == null)
                    return false;

                action = (Action<TPayload>)_method.CreateDelegate(typeof(Action<TPayload>), target);
                return true;
            }
        }
    }
}
