/*
 * The tasks of a window's data, or the sub-tasks of a task, in the order of the data.
 */
using System;
using System.Collections;

namespace browserClient
{
	internal class TasksTable
	{
		private ArrayList tasks;

		protected internal TasksTable()
		{
			tasks = new ArrayList();
		}

		protected internal virtual int getSize()
		{
			return tasks.Count;
		}

		protected internal virtual Task getTask(int idx)
		{
			return (Task)tasks[idx];
		}

		protected internal virtual void addTask(Task task)
		{
			tasks.Add(task);
		}
	}
}
