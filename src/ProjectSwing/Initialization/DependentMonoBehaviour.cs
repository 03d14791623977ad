/*
 * Splits Unity's lifecycle callbacks into Normal hooks, which run as Unity calls them, and Delayed
 * hooks, which wait until D is initialized. At Awake it either runs DelayedAwake at once or queues
 * OnDInitialized with D. After that, _didDelayedAwake gates DelayedOnEnable, DelayedStart, the
 * three update hooks and OnDestroyedAfterAwake. OnDInitialized catches up on OnEnable or Start
 * calls made before initialization, so every delayed hook runs after DelayedAwake.
 */
using UnityEngine;

namespace ProjectSwing.Initialization
{
    // Normal hooks run at once; Delayed hooks wait until D is initialized.
    public abstract class DependentMonoBehaviour : MonoBehaviour
    {
        private bool _didDelayedAwake;
        private bool _startCalled;

        private void Awake()
        {
            NormalAwake();
            if (D.didInit)
            {
                RunDelayedAwake();
            }
            else
            {
                D.InvokeWhenInitialized(OnDInitialized);
            }
        }

        private void OnDInitialized()
        {
            // Unity's == reports a destroyed object as null, so a component destroyed before D
            // initialized ignores the late callback.
            if (this == null)
            {
                return;
            }

            RunDelayedAwake();
            // OnEnable and Start already happened before init, so their delayed halves run now.
            if (isActiveAndEnabled)
            {
                DelayedOnEnable();
            }
            if (_startCalled)
            {
                DelayedStart();
            }
        }

        private void RunDelayedAwake()
        {
            DelayedAwake();
            _didDelayedAwake = true;
        }

        private void OnEnable()
        {
            NormalOnEnable();
            if (_didDelayedAwake)
            {
                DelayedOnEnable();
            }
        }

        private void Start()
        {
            _startCalled = true;
            if (_didDelayedAwake)
            {
                DelayedStart();
            }
        }

        private void Update()
        {
            if (_didDelayedAwake) DelayedUpdate();
        }

        private void FixedUpdate()
        {
            if (_didDelayedAwake) DelayedFixedUpdate();
        }

        private void LateUpdate()
        {
            if (_didDelayedAwake) DelayedLateUpdate();
        }

        private void OnDestroy()
        {
            // Cleanup of delayed setup runs only if DelayedAwake ran, and it runs before
            // NormalOnDestroy.
            if (_didDelayedAwake)
            {
                OnDestroyedAfterAwake();
            }
            NormalOnDestroy();
        }

        protected virtual void NormalAwake() { }
        protected virtual void DelayedAwake() { }
        protected virtual void DelayedStart() { }
        protected virtual void DelayedUpdate() { }
        protected virtual void DelayedFixedUpdate() { }
        protected virtual void DelayedLateUpdate() { }
        protected virtual void NormalOnEnable() { }
        protected virtual void DelayedOnEnable() { }
        protected virtual void NormalOnDestroy() { }
        protected virtual void OnDestroyedAfterAwake() { }
    }
}
