// Stand-in for Unity's main-thread SynchronizationContext: posts and sends from other threads run
// on the main thread during the frame; Send waits until its callback has run.
using System;
using System.Collections.Generic;
using System.Threading;

namespace UnityEngine
{
    internal class MainThreadSynchronizationContext : SynchronizationContext
    {
        private readonly Queue<Action> pending = new Queue<Action>();
        private Thread mainThread;

        public override void Post(SendOrPostCallback callback, object state)
        {
            lock (pending)
            {
                pending.Enqueue(() => callback(state));
            }
        }

        public override void Send(SendOrPostCallback callback, object state)
        {
            if (Thread.CurrentThread == mainThread)
            {
                callback(state);
                return;
            }
            using (ManualResetEventSlim done = new ManualResetEventSlim())
            {
                Post(_ =>
                {
                    try
                    {
                        callback(state);
                    }
                    finally
                    {
                        done.Set();
                    }
                }, null);
                done.Wait();
            }
        }

        internal void RunPending()
        {
            mainThread = Thread.CurrentThread;
            // Callbacks posted while this loop runs are also run in this same call, unlike Unity,
            // which runs only the work queued when the frame's pass starts and leaves later posts
            // for the next frame.
            while (true)
            {
                Action action;
                lock (pending)
                {
                    if (pending.Count == 0)
                    {
                        return;
                    }
                    action = pending.Dequeue();
                }
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    Debug.LogError(e);
                }
            }
        }
    }
}
