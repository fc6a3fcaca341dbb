// Stand-in for UnityEngine.Events: events holding the persistent calls that a view wires.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;

namespace UnityEngine.Events
{
    /// <summary>A call set in a view: target object, method name, and a fixed argument or none
    /// (then the event's own value is passed).</summary>
    public class PersistentCall
    {
        public GameObject target;
        public string method;
        public JToken arg;

        /// <summary>Looks the method up on the target's components, then on the GameObject.</summary>
        internal void Invoke(object value, bool hasValue)
        {
            var given = arg != null ? 1 : hasValue ? 1 : 0;
            foreach (var owner in target.components.Cast<object>().Append(target))
            {
                // Takes the first public method of that name whose required parameters fit; Unity
                // binds the exact signature stored with the call.
                var m = owner.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public).FirstOrDefault(x =>
                    x.Name == method && x.GetParameters().Count(p => !p.IsOptional) <= given && (arg == null || x.GetParameters().Length > 0));
                if (m == null) continue;
                var ps = m.GetParameters();
                var args = new object[ps.Length];
                for (int i = 0; i < ps.Length; i++)
                {
                    if (i > 0 || given == 0) args[i] = ps[i].DefaultValue;
                    else if (arg != null) args[i] = arg.ToObject(ps[i].ParameterType);
                    else args[i] = Convert.ChangeType(value, ps[i].ParameterType);
                }
                PlayerLoop.Guard(() => m.Invoke(owner, args));
                return;
            }
            Debug.Log("No method " + method + " on " + target.name);
        }
    }

    /// <summary>
    /// Holds only persistent calls; Unity's events also take runtime listeners through AddListener,
    /// which is absent here.
    /// </summary>
    public abstract class UnityEventBase
    {
        public List<PersistentCall> calls = new List<PersistentCall>();

        protected void InvokeCalls(object value, bool hasValue)
        {
            foreach (var call in calls.ToList()) call.Invoke(value, hasValue);
        }

        internal UnityEventBase CloneWith(Func<GameObject, GameObject> remap)
        {
            var copy = (UnityEventBase)MemberwiseClone();
            copy.calls = calls.Select(c => new PersistentCall { target = remap(c.target), method = c.method, arg = c.arg }).ToList();
            return copy;
        }
    }

    public class UnityEvent : UnityEventBase
    {
        public void Invoke() => InvokeCalls(null, false);
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        public void Invoke(T0 value) => InvokeCalls(value, true);
    }
}
