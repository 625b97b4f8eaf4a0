/*
 * Bounded first-in-first-out queue for passing objects between threads; every operation locks the
 * instance and waits or pulses on it. get blocks until an item arrives unless told to return at
 * once, put blocks while the queue is full, and each change wakes all waiters so they re-check.
 */
using System;
using System.Collections;
using System.Threading;

namespace browserClient
{
    internal class Queue
    {
        private ArrayList queueVec;
        private int maxSize;

        public Queue(int size)
        {
            queueVec = new ArrayList();
            // Zero or a negative size means unbounded, since put waits only when maxSize is above
            // zero.
            maxSize = size;
        }

        public virtual Object get(bool immediate)
        {
            lock (this)
            {
                Object obj = null;
                if (immediate && queueVec.Count == 0)
                    return null;
                // Loops rather than testing once, because PulseAll wakes every waiter and another
                // consumer may take the item first; interrupts are ignored and waiting resumes.
                while (queueVec.Count == 0)
                {
                    try
                    {
                        Monitor.Wait(this);
                    }
                    catch (ThreadInterruptedException)
                    {
                    }
                }
                obj = queueVec[0];
                queueVec.RemoveAt(0);
                Monitor.PulseAll(this);
                return obj;
            }
        }

        public virtual void put(Object obj)
        {
            lock (this)
            {
                while (maxSize > 0 && maxSize <= queueVec.Count)
                {
                    try
                    {
                        Monitor.Wait(this);
                    }
                    catch (ThreadInterruptedException)
                    {
                    }
                }
                queueVec.Add(obj);
                Monitor.PulseAll(this);
            }
        }

        public virtual void clear()
        {
            lock (this)
            {
                queueVec.RemoveRange(0, queueVec.Count);
                Monitor.PulseAll(this);
            }
        }

        public virtual bool isEmpty()
        {
            return (queueVec.Count == 0);
        }
    } //end Queue
}
