/*
 * Runs enumerator tasks in time slices on each WPF rendering frame.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Media;

public static partial class CoroutineScheduler
{
    /// <summary>
    /// A task whose due time is more than this far in the past counts as starved and is rescheduled
    /// instead of being run repeatedly to catch up.
    /// </summary>
    private static readonly TimeSpan DefaultTimeSlice = TimeSpan.FromSeconds(1);
    private static readonly List<ScheduledTask> s_Tasks = new List<ScheduledTask>();
    private static readonly Stopwatch s_Timer = new Stopwatch();
    /// <summary>
    /// Working copy for one frame, reused between frames to avoid allocation; tasks are removed
    /// from it as they finish their turn.
    /// </summary>
    private static readonly List<ScheduledTask> s_CurrentTasks = new List<ScheduledTask>();
    /// <summary>
    /// The delegate is cached so that the same instance is added to and removed from
    /// CompositionTarget.Rendering. The lists are not locked, so Schedule and the frame callback
    /// must run on the same thread.
    /// </summary>
    private static readonly EventHandler OnRendering = ProcessTasks;

    /// <summary>
    /// Schedules execution of an enumerator until it signals that it is done.
    /// </summary>
    /// <param name="task">The task for background execution.</param>
    /// <param name="timeSlice">The general amount of time until control is given back to the UI thread.</param>
    public static void Schedule(IEnumerator<bool> task, TimeSpan timeSlice)
    {
        Schedule(task, timeSlice, null);
    }

    /// <summary>
    /// Schedules execution of an enumerator until it signals that it is done.
    /// </summary>
    /// <param name="task">The task for background execution.</param>
    /// <param name="timeSlice">The general amount of time until control is given back to the UI thread.</param>
    /// <param name="doOnCompleted">A delegate that is being called when the task is done.</param>
    public static void Schedule(IEnumerator<bool> task, TimeSpan timeSlice, Action doOnCompleted)
    {
        if (task == null)
        {
            throw new ArgumentNullException("task");
        }
        if (timeSlice <= TimeSpan.Zero)
        {
            throw new ArgumentException("Time slice must be positive.");
        }

        // The first step runs one slice after scheduling, not at once.
        var t = new ScheduledTask
        {
            enumerator = task,
            interval = timeSlice,
            nextTime = s_Timer.Elapsed + timeSlice,
            completion = doOnCompleted
        };
        s_Tasks.Add(t);

        // Only the first pending task starts the timer and hooks the per-frame callback; later
        // tasks join the running loop. A Stopwatch resumes when restarted, so stored due times
        // stay comparable with Elapsed.
        if (s_Tasks.Count == 1)
        {
            // First task has been added -start background execution.
            s_Timer.Start();
            CompositionTarget.Rendering += OnRendering;
        }
    }

    /// <summary>
    /// Runs once per WPF rendering frame. Each due task advances one step by calling MoveNext, and
    /// the value it yields is not read; the loop repeats until every task is either finished, not
    /// yet due, or rescheduled for later.
    /// </summary>
    static void ProcessTasks(object sender, EventArgs e)
    {
        TimeSpan now = s_Timer.Elapsed;
        // The cut-off for starvation: tasks due before this moment are more than one default slice
        // late.
        TimeSpan recentlyServed = now - DefaultTimeSlice;

        // Copy all tasks to the current list
        s_CurrentTasks.Clear();
        // Works on a copy, so tasks scheduled during this frame wait until the next one.
        s_CurrentTasks.AddRange(s_Tasks);

        while (s_CurrentTasks.Count > 0)
        {
            // Sorting by due time is what lets the first future task end the pass for all the
            // tasks after it. The list is re-sorted on every outer pass because due times change.
            if (s_CurrentTasks.Count > 1)
                s_CurrentTasks.Sort(); // Sort by the time each task is due.

            // How far the earliest task is behind its schedule.
            TimeSpan lag = now - s_CurrentTasks[0].nextTime;

            int i = 0;
            while (i < s_CurrentTasks.Count)
            {
                ScheduledTask task = s_CurrentTasks[i];

                IEnumerator<bool> taskEnumerator = task.enumerator;
                TimeSpan due = task.nextTime;

                // Because the list is sorted, this task and all the tasks after it are in the
                // future and are dropped from this frame's pass.
                if (due > now)
                {
                    // This and the remaining tasks are up in the future.
                    for (int j = i; j < s_CurrentTasks.Count; ++j)
                    {
                        s_CurrentTasks[j].OnCompleted();
                    }
                    s_CurrentTasks.RemoveRange(i, s_CurrentTasks.Count - i);
                    break;
                }
                // Returning false from MoveNext is the only way a task ends; it is disposed and
                // removed from both lists.
                if (!taskEnumerator.MoveNext())
                {
                    // Process is complete, remove processor from tasks.
                    taskEnumerator.Dispose();
                    s_CurrentTasks.RemoveAt(i);
                    s_Tasks.Remove(task);
                    task.OnCompleted();

                    // No more processes to run - disable background execution.
                    if (s_Tasks.Count == 0)
                    {
                        // With no tasks left, the timer stops and the frame hook is removed, so
                        // idle periods cost nothing per frame.
                        s_Timer.Stop();
                        CompositionTarget.Rendering -= OnRendering;
                        return;
                    }
                }
                else
                {
                    task.started = true;

                    // A starved task gets one step per frame and is then pushed back by the lag of
                    // the earliest task. For example, at now = 5 s a task due at 3.5 s with a 0.1
                    // s interval and a lag of 1.5 s is next due at 5.1 s.
                    if (due < recentlyServed)
                    {
                        s_CurrentTasks.RemoveAt(i);
                        task.OnCompleted();
                        task.nextTime = due + task.interval + lag;
                    }
                    else
                    {
                        // A task that is only slightly late stays in the pass and runs again while
                        // still due, catching up. For example, at a 10 ms interval and 30 ms late,
                        // it runs 4 times before its due time passes now.
                        task.nextTime = due + task.interval;
                        i++; // Indicate that we did not remove an item.
                    }
                }
            }
        }
    }

    /// <summary>
    /// Internal task data.
    /// </summary>
    private sealed partial class ScheduledTask : IComparable<ScheduledTask>
    {
        /// <summary>
        /// Task.
        /// </summary>
        internal IEnumerator<bool> enumerator;
        /// <summary>
        /// Time when it should receive the processor next.
        /// </summary>
        internal TimeSpan nextTime;
        /// <summary>
        /// Time slice it requires.
        /// </summary>
        internal TimeSpan interval;
        /// <summary>
        /// The action to invoke when the task is completed. 
        /// </summary>
        internal Action completion;

        /// <summary>
        /// Set once a task has completed at least one step.
        /// </summary>
        internal bool started;

        /// <summary>
        /// Runs the task's completion action, if it has one.
        /// </summary>
        internal void OnCompleted()
        {
            completion?.Invoke();
        }

        /// <summary>
        /// Compares tasks, giving preference to the one that is due first.
        /// </summary>
        /// <param name="other">Another task.</param>
        /// <returns>Less than zero if it is the better task.</returns>
        public int CompareTo(ScheduledTask other)
        {
            // Tasks due earlier sort first; List.Sort is not stable, so tasks with equal due times
            // may run in either order.
            return nextTime.CompareTo(other.nextTime);
        }
    }
}
