/*
 * Lazily creates one persistent GameObject that carries this component and starts coroutines on
 * it, so code without its own MonoBehaviour can run coroutines that survive scene loads. RunAfter
 * wraps an action in a timed wait, and Stop acts only while the runner exists.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Beldaria.Utility
{
    public class CoroutineRunner : MonoBehaviour
    {
        private static CoroutineRunner _coroutineRunner;
        
        private static CoroutineRunner GetCoroutineRunner()
        {
            if (!Application.isPlaying)
            {
                // Outside play mode this throws instead of creating an object.
                throw new Exception("CoroutineRunner.Start must be in play mode (or objects will leak)");
            }
            // The Unity null check also catches a destroyed runner, which is then recreated.
            if (_coroutineRunner == null)
            {
                var go = new GameObject("CoroutineRunner");
                _coroutineRunner = go.AddComponent<CoroutineRunner>();
                DontDestroyOnLoad(_coroutineRunner.gameObject);
            }
            return _coroutineRunner;
        }

        public static Coroutine Start(IEnumerator coroutine)
        {
            return GetCoroutineRunner().StartCoroutine(coroutine);
        }

        public static Coroutine RunAfter(Action action, float seconds, bool useTimeScale = false)
        {
            return GetCoroutineRunner().StartCoroutine(WaitCoroutine(action, seconds, useTimeScale));
        }

        public static IEnumerator WaitCoroutine(Action action, float seconds, bool useTimeScale = false)
        {
            if (useTimeScale)
            {
                // WaitForSeconds follows Time.timeScale and stalls while it is 0;
                // WaitForSecondsRealtime ignores it.
                yield return new WaitForSeconds(seconds);
            }
            else
            {
                yield return new WaitForSecondsRealtime(seconds);
            }
            action.SafeInvoke();
        }

        public static void Stop(Coroutine coroutine)
        {
            // If the runner was never created or has been destroyed, there is nothing to stop.
            if (coroutine == null || !_coroutineRunner)
            {
                return;
            }
            _coroutineRunner.StopCoroutine(coroutine);
        }
    }
}
