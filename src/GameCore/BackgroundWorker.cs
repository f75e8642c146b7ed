/*
 * A single thread, started when the singleton is created, takes operations from a blocking queue
 * in the order they were added. An operation that throws is logged, and the worker moves on to the
 * next one.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace GameCore
{
    /// <summary>
    /// Runs operations one after another on a background thread.
    /// </summary>
    public class BackgroundWorker : CSingleton<BackgroundWorker>
    {
        private readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();

        protected override void Init()
        {
            Thread thread = new Thread(Run);
            // As a background thread it does not keep the process alive, so queued operations that
            // have not run yet are dropped at exit.
            thread.IsBackground = true;
            thread.Name = "BackgroundWorker";
            thread.Start();
        }

        public void AddBackgroudOperation(Action operation)
        {
            queue.Add(operation);
        }

        private void Run()
        {
            // This blocks while the queue is empty. Nothing here calls CompleteAdding, so the loop
            // runs for the life of the process.
            foreach (Action operation in queue.GetConsumingEnumerable())
            {
                try
                {
                    operation();
                }
                catch (Exception e)
                {
                    UnityEngine.Debug.LogException(e);
                }
            }
        }
    }
}
