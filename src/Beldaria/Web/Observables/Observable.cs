/*
 * Observable keeps one value and a multicast callback. The setter skips values the default
 * comparer calls equal, so subscribers hear only real changes.
 */
using System;
using System.Collections.Generic;

namespace Beldaria.Web.Observables
{
    public interface IObservable<T>
    {
        T value { get; }
        void Subscribe(Action<T> onChange);
    }

    // A value that tells its subscribers when it changes; subscribing calls back at once with the current value.
    public class Observable<T> : IObservable<T>
    {
        private T _value;
        private Action<T> _changed;

        public Observable(T value)
        {
            _value = value;
        }

        public T value
        {
            get { return _value; }
            set
            {
                // For classes without their own Equals this is identity, so reassigning a mutated
                // object notifies no one.
                if (EqualityComparer<T>.Default.Equals(_value, value))
                {
                    return;
                }
                _value = value;
                if (_changed != null)
                {
                    _changed(value);
                }
            }
        }

        public void Subscribe(Action<T> onChange)
        {
            // The handler is added before the first call, so a handler that sets a new value there
            // is called again.
            _changed += onChange;
            onChange(_value);
        }
    }
}
