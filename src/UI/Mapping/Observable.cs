/*
 * Wraps a value and raises OnValueChanged only when an assignment differs from the stored value,
 * with an optional callback attached at construction. ObservaleSubscription attaches a handler and
 * detaches that same delegate on Unsubscribe.
 */
using System;
using ElteVan.Mimicry.Utility.Events.Subscriptions;

namespace ElteVan.Mimicry.UI.Mapping
{
    public class Observable<T>
    {
        private T currentValue;

        private Action<T> changeAction;

        public event Action<T> OnValueChanged;

        public Observable(T value, Action<T> onCalueChanged = null)
        {
            currentValue = value;
            changeAction = onCalueChanged;

            OnValueChanged += changeAction;
        }

        public void Dispose()
        {
            // Detaches only the constructor callback; handlers added by other code stay attached.
            OnValueChanged -= changeAction;
        }

        public T Value
        {
            get => currentValue;
            set
            {
                // The static object.Equals treats two nulls as equal and otherwise uses the stored
                // value's Equals, so reassigning an equal value raises nothing.
                if (!Equals(currentValue, value))
                {
                    currentValue = value;
                    OnValueChanged?.Invoke(currentValue);
                }
            }
        }
    }

    public class ObservaleSubscription<T> : ISubscription
    {
        private readonly Observable<T> observable;
        private readonly Action<T> action;

        public ObservaleSubscription(Observable<T> observable, Action<T> action)
        {
            this.observable = observable;
            this.action = action;
            this.observable.OnValueChanged += action;
        }

        public void Unsubscribe()
        {
            observable.OnValueChanged -= action;
        }
    }
}
