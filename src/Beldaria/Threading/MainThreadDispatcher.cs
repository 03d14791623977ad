using System;
using System.Collections.Generic;
using UnityEngine;

namespace Beldaria.Threading
{
    /// <summary>
    /// Invoke code on the main thread.
    /// </summary>
    public class MainThreadDispatcher : MonoBehaviour
    {
        /// <summary>
        /// Static, so every dispatcher instance shares one queue and drains it on whichever Update
        /// runs first.
        /// </summary>
        private static readonly Queue<Action> ExecutionQueue = new Queue<Action>();

        void Update()
        {
            // The lock is held while actions run, so other threads calling Enqueue wait for the
            // whole batch. An action that enqueues on this thread re-enters the lock, and its item
            // runs in the same frame.
            lock (ExecutionQueue)
            {
                if (ExecutionQueue.Count == 0)
                {
                    return;
                }
                while (ExecutionQueue.Count > 0)
                {
                    // An exception here stops the batch; the remaining actions run on a later
                    // Update.
                    ExecutionQueue.Dequeue().Invoke();
                }
            }
        }

        /// <summary>
        /// Locks the queue and adds the Action to the queue
        /// </summary>
        /// <param name="action">Action to be executed by the main thread</param>
        public void Enqueue(Action action)
        {
            if (action == null)
            {
                return;
            }

            lock (ExecutionQueue)
            {
                ExecutionQueue.Enqueue(action);
            }
        }
    }
}
