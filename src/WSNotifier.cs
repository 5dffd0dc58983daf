/*
 * Queues WebSocket notification messages, then prints and logs them on one thread-pool worker that
 * the constructor starts. Notify, Count and Dequeue all share the queue's SyncRoot lock. When the
 * queue is empty, the worker sleeps 500 ms between polls. Close stops new messages from being
 * accepted, then blocks until the worker has drained what is left and signalled the wait handle.
 */
using log4net;
using System;
using System.Collections.Generic;
using System.Linq;

namespace EncoderDecoder
{
    internal class WSNotifier : IDisposable
    {
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// The flag is volatile so the worker loop sees Close clear it without taking the lock.
        /// </summary>
        private volatile bool _enabled;
        private Queue<WSNotificationMessage> _queue;
        private object _sync;
        private System.Threading.ManualResetEvent _waitHandle;

        public WSNotifier()
        {
            _enabled = true;
            _queue = new Queue<WSNotificationMessage>();
            _sync = ((System.Collections.ICollection)_queue).SyncRoot;
            _waitHandle = new System.Threading.ManualResetEvent(false);
            System.Threading.ThreadPool.QueueUserWorkItem(state =>
            {
                // After Close the loop keeps running until the queue is empty, so messages queued
                // earlier are still written out.
                while (_enabled || Count > 0)
                {
                    var message = Dequeue();
                    if (message != null)
                    {
                        Console.WriteLine(message);
                        log.Info("^^Message body from WebSocket " + message.Body);
                    }
                    else
                    {
                        System.Threading.Thread.Sleep(500);
                    }
                }

                // Signalling only after the loop exits is what lets Close's WaitOne return once
                // draining is finished.
                _waitHandle.Set();
            });
        }

        public int Count
        {
            get
            {
                lock (_sync)
                    return _queue.Count;
            }
        }

        private WSNotificationMessage Dequeue()
        {
            lock (_sync)
                return (_queue.Count > 0) ? _queue.Dequeue() : null;
        }

        public void Close()
        {
            _enabled = false;
            _waitHandle.WaitOne();
            _waitHandle.Close();
        }

        public void Notify(WSNotificationMessage message)
        {
            lock (_sync)
            {
                // Messages that arrive after Close are silently dropped.
                if (_enabled)
                {
                    _queue.Enqueue(message);
                }
            }
        }

        void IDisposable.Dispose()
        {
            Close();
        }
    }
}
