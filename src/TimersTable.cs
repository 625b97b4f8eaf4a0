/*
 * Schedules recurring per-task timers on a millisecond clock, where each Timer stores its
 * interval, owning task id, a unique id and its next due time. add appends timers under a shared
 * lock, removeByTaskId drops all of a task's timers, willExecute only reports whether any timer is
 * due, and execute fires every due timer once. execute reschedules each due timer inside the lock
 * but raises its event outside it, then finds its place again by id, so timers added or removed
 * meanwhile don't shift the scan.
 */
using System;
using System.Collections;

namespace browserClient
{
    class TimersTable
    {
        private ArrayList timers;
        private ClientManager clientManager;
        /// <summary>
        /// Last id handed out; ids start at 1, so an id of 0 in execute means no timer has fired
        /// yet in that call.
        /// </summary>
        private int counter;
        private String lockObj = "";

        protected internal TimersTable(ClientManager clientManager_)
        {
            clientManager = clientManager_;
            timers = new ArrayList();
        }

        protected internal void add(int seconds, String taskId)
        {
            lock (lockObj)
            {
                counter++;
                timers.Add(new Timer(seconds, taskId, counter));
            }
        }

        protected internal void removeByTaskId(String taskId)
        {
            int i = 0;
            lock (lockObj)
            {
                // Needed because the do-while body reads timers[0] before any count check.
                if (timers.Count == 0)
                    return;
                do
                {
                    // The index stays put after a removal, since the next element shifts into slot
                    // i and must still be checked.
                    if (((Timer)timers[i]).getTaskId().Equals(taskId))
                        timers.RemoveAt(i);
                    else
                        i++;
                } while (i < timers.Count);
            }
        }

        protected internal void execute()
        {
            int i = 0;
            Timer currTimer = null;
            Task task;
            int currId = 0;
            bool due;

            do
            {
                lock (lockObj)
                {
                    if (timers.Count <= i)
                        break;

                    // Resumes just past the timer fired on the previous pass; if that timer was
                    // removed meanwhile, the search runs to Count and execution stops.
                    if (currId != 0)
                    {
                        i = 0;
                        for (; i < timers.Count; i++)
                        {
                            if (((Timer)timers[i]).getId() == currId)
                            {
                                i++;
                                break;
                            }
                        }
                    }

                    for (; i < timers.Count; i++)
                    {
                        currTimer = (Timer)timers[i];
                        // Ticks are 100 ns units, so dividing by 10000 gives milliseconds on the
                        // same clock as nextRun; a timer is due only once that time is strictly
                        // passed.
                        if (currTimer.getNextRun() < (DateTime.Now.Ticks - 621355968000000000L) / 10000)
                        {
                            // Reschedules from now, not from the old due time: a 5 s timer due at
                            // 10000 but seen at 10300 next runs at 15300.
                            currTimer.setNextRun((DateTime.Now.Ticks - 621355968000000000L) / 10000 + currTimer.getSeconds() * 1000);
                            currId = currTimer.getId();
                            break;
                        }
                    }
                    // read under the lock: a timer added after the scan is not taken for a due one
                    due = i < timers.Count;
                }

                if (due)
                {
                    task = clientManager.getMgDataTab().getTaskByID(currTimer.getTaskId());
                    // The event is skipped for a missing or aborting task, yet the timer has
                    // already been rescheduled.
                    if (task != null)
                        if (!task.isAborting())
                            if (!task.getMGData().isAborting())
                                clientManager.getEventProcessor().runTimer(currTimer.getSeconds(), false, task.getWinNum());
                }
            } while (due);
        }

        protected internal bool willExecute()
        {
            int i;
            bool ret;
            lock (lockObj)
            {
                i = 0;
                for (; i < timers.Count; i++)
                {
                    // Same due test as execute, but nothing is rescheduled.
                    if (((Timer)timers[i]).getNextRun() < (DateTime.Now.Ticks - 621355968000000000L) / 10000)
                        break;
                }
                ret = i < timers.Count;
            }
            return ret;
        }

        private class Timer
        {
            private int seconds;
            private String taskId;
            private long nextRun;
            private int id;

            public Timer(int seconds_, String taskId_, int id_)
            {
                seconds = seconds_;
                taskId = taskId_;
                // The first run comes one full interval after creation.
                nextRun = (DateTime.Now.Ticks - 621355968000000000L) / 10000 + seconds_ * 1000;
                id = id_;
            }

            protected internal int getSeconds()
            {
                return seconds;
            }

            protected internal String getTaskId()
            {
                return taskId;
            }

            protected internal long getNextRun()
            {
                return nextRun;
            }

            protected internal void setNextRun(long time)
            {
                nextRun = time;
            }

            protected internal int getId()
            {
                return id;
            }
        }
    }
}
