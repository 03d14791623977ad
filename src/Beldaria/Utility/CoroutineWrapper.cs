/*
 * Yield instruction that keeps waiting until a given Coroutine finishes, tracked by a watcher
 * coroutine started on the shared CoroutineRunner when the wrapper is built.
 */
using System.Collections;
using UnityEngine;

namespace Beldaria.Utility
{
    public class CoroutineWrapper : CustomYieldInstruction
    {
        private readonly Coroutine _coroutine;

        public CoroutineWrapper(Coroutine coroutine)
        {
            _coroutine = coroutine;
            CoroutineRunner.Start(WaitForCoroutine());
        }

        public override bool keepWaiting {
            get { return !isFinished; }
        }

        public bool isFinished { get; private set; }

        private IEnumerator WaitForCoroutine()
        {
            yield return _coroutine;
            isFinished = true;
        }
    }
}
