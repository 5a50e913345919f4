/*
 * Provides a string-keyed property store whose changes are pushed to subscribers held through weak
 * references. SetProperty stores the value, then calls each still-alive subscriber registered for
 * that key and drops those whose target has been collected. WeakSubscribeToExtProperty records a
 * delegate's target and method, and by default calls it at once with the current value.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using MagnuM.Services.UserData;

namespace MagnuM.ViewModels
{
    public abstract class ExtendedObservableObject : IExtendedPropertyChanged, IWeakSubscribable
    {
        /// <summary>
        /// Only the delegate's target is held weakly; the MethodInfo is kept strongly and invoked
        /// again on that target for each change.
        /// </summary>
        private sealed class WeakCallHelper
        {
            public WeakReference WeakRef { get; set; }

            public MethodInfo Method { get; set; }
        }

        private readonly IDictionary<string, List<WeakCallHelper>> _callbacksWeakReferences = new Dictionary<string, List<WeakCallHelper>>();
        private readonly Dictionary<string, object> _properties = new Dictionary<string, object>();


        public T GetProperty<T>(string key)
        {
            var result = default(T);
            if (_properties != null)
            {
                bool isValueExist = _properties.ContainsKey(key);
                if (isValueExist)
                {
                    // A missing key returns default(T); a stored value of another type makes this
                    // cast throw InvalidCastException.
                    result = (T)_properties[key];
                }
            }
            return result;
        }
        public void SetProperty<T>(string key, T value)
        {
                var oldValue = GetProperty<T>(key); 

                // Written before the callbacks run, so a handler that re-reads the key through
                // GetProperty sees the new value.
                _properties[key] = value;

                // Callbacks fire only when EqualityComparer<T>.Default reports a change. Setting
                // the same value twice notifies once, and for a reference type without an Equals
                // override, every new instance counts as a change.
                if (!EqualityComparer<T>.Default.Equals(oldValue, value) && _callbacksWeakReferences.ContainsKey(key))
                {
                    List<WeakCallHelper> callbacksList = _callbacksWeakReferences[key];
                    for (int i = 0; i < callbacksList.Count; i++)
                    {
                        WeakCallHelper weakRefHelper = callbacksList[i];
                        var target = weakRefHelper.WeakRef.Target;
                        if (target == null)
                        {
                            // weak ref is null, instance is Gc-ed, remove weak reference
                            callbacksList.Remove(weakRefHelper);
                            // Steps back after the removal so that the element shifted into slot i
                            // is not skipped.
                            i--;
                        }
                        else
                        {
                            // Instance is still alive
                            weakRefHelper.Method.Invoke(target, new object[] { value });
                        }
                    }
                }
        }
        public void WeakSubscribeToExtProperty<TProp>(string propName, Action<TProp> action, bool raseChangesAfterSubscribe = true)
        {
            List<WeakCallHelper> callbacksList;
            if (_callbacksWeakReferences.ContainsKey(propName))
            {
                callbacksList = _callbacksWeakReferences[propName];
            }
            else
            {
                callbacksList = new List<WeakCallHelper>();
                _callbacksWeakReferences.Add(propName, callbacksList);
            }

            callbacksList.Add(new WeakCallHelper
            {
                WeakRef = new WeakReference(action.Target),
                Method = action.Method,
            });

            if (raseChangesAfterSubscribe == true)
            {
                // With the default true, the action runs immediately with the current value, or
                // with default(TProp) when the key is unset.
                action.Invoke(GetProperty<TProp>(propName));
            }

        }
        public void ClearPropertiesDictionary()
        {
            // Removes only the stored values; subscriptions stay registered and fire on the next
            // change.
            _properties.Clear();
        }
    }
}
