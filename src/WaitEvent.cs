/*
 * Implements an auto-reset event on the object's own monitor. signal sets one pending flag and
 * wakes one waiter, and startWait consumes that flag, so each signal releases at most one wait.
 * waitCount counts the threads inside startWait so that interrupt releases only a current waiter.
 * Every member locks this, and because Monitor is reentrant, interrupt can call signal while
 * holding the lock.
 */
using System;

namespace browserClient
{
	/// <summary> This class define the condition object to be used for synchronization.
	/// 
	/// </summary>
	sealed class WaitEvent
    {
        /// <summary> Constructs a wait event.</summary>
        public WaitEvent()
        {
        }
        
        /// <summary> Indicates signalling of this event.
        /// 
        /// </summary>
        private bool free_;
        /// <summary> Indicates threads counter waiting on this event.
        /// 
        /// </summary>
        private int waitCount;
        
        /// <summary> Starts to wait for event signalling.
        /// 
        /// </summary>
        /// <param name="timeout">a maximum period of waiting signal in milliseconds.
        /// If timeout value is negative then start to wait for an infinite period.
        ///
        /// </param>
        /// <returns> False if the waiting thread is interrupted or true otherwise.
        /// 
        /// </returns>
        public bool startWait(long timeout)
        {
            lock (this)
            {
                bool waitStatus = true;
                waitCount++;
                if (!free_)
                {
                    try
                    {
                        if (timeout < 0)
                        {
                            /* infinite wait */
                            System.Threading.Monitor.Wait(this);
                        }
                        else
                        {
                            /* wait only  timeout  milliseconds */
                            System.Threading.Monitor.Wait(this, TimeSpan.FromMilliseconds((double)timeout));
                        }
                        // After a timeout free_ is still false, so the call returns false. After a
                        // pulse it is true.
                        waitStatus = free_;
                        // Resetting consumes the signal, so the next waiter blocks again.
                        free_ = false;
                    }
                    catch (System.Threading.ThreadInterruptedException)
                    {
                        // If thread was interrupted while waiting
                        /* set wait status to false */
                        waitStatus = false;
                    }
                    finally
                    {
                        // Runs on every exit path, including interruption, so waitCount stays
                        // accurate for interrupt.
                        waitCount--;
                    }
                }
                else
                {
                    // A signal that was pending before the wait is consumed without blocking, and
                    // the call returns true.
                    free_ = false;
                    waitCount--;
                }
                return waitStatus;
            }
        }
        
        /// <summary> Signals one of waiting threads that event was appeared.</summary>
        public void  signal()
        {
            lock (this)
            {
                // Repeated signals before any wait collapse into one pending flag, and the extra
                // Pulse is skipped.
                if (!free_)
                {
                    free_ = true;
                    System.Threading.Monitor.Pulse(this);
                }
            }
        }
        
        /// <summary> Interrupts a thread which is waiting for the event.</summary>
        public void  interrupt()
        {
            lock (this)
            {
                // With no waiter, nothing is signalled, so no pending flag is left behind for a
                // later startWait.
                if (waitCount > 0)
                {
                    signal();
                }
            }
        }
        
        /// <summary> Unsignals a event.</summary>
        public void  clear()
        {
            lock (this)
            {
                // Drops a pending signal so the next startWait blocks.
                free_ = false;
            }
        }
    }
}
