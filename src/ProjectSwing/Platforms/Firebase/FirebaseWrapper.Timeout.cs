/*
 * Watches a task against a real-time deadline. The coroutine is started through
 * D.mainThreadDispatcher, so the start happens on the main thread.
 */
using System;
using System.Collections;
using System.Threading.Tasks;
using Beldaria.Logging;
using Beldaria.Utility;
using UnityEngine;

namespace ProjectSwing.Platforms.Firebase
{
    public partial class FirebaseWrapper
    {
        private const float TASK_TIMEOUT_SECONDS = 10f;

        // Logs and calls onTimeout if the task hasn't finished after a fixed real-time wait.
        private void CheckForTaskTimeout(Task task, string timeoutMessage, Action onTimeout)
        {
            D.mainThreadDispatcher.Enqueue(() => CoroutineRunner.Start(TimeoutCoroutine(task, timeoutMessage, onTimeout)));
        }

        private IEnumerator TimeoutCoroutine(Task task, string timeoutMessage, Action onTimeout)
        {
            // This is a real-time wait, so a time scale of 0 does not stretch the deadline.
            yield return new WaitForSecondsRealtime(TASK_TIMEOUT_SECONDS);

            // A late task is neither cancelled nor watched any further; onTimeout runs once.
            if (!task.IsCompleted)
            {
                Log.Error(timeoutMessage);
                onTimeout.SafeInvoke();
            }
        }
    }
}
