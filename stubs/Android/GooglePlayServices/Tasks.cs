// Stand-in for Xamarin.GooglePlayServices.Tasks: Android.Gms.Tasks (Task, TaskCompletionSource, IOnSuccessListener, IOnFailureListener) - members the app calls, plain.
using System;
using System.Collections.Generic;
using Android.Runtime;

namespace Android.Gms.Tasks
{
    public interface IOnSuccessListener : IJavaObject
    {
        void OnSuccess(Java.Lang.Object result);
    }

    public interface IOnFailureListener : IJavaObject
    {
        void OnFailure(Java.Lang.Exception e);
    }

    public class Task : Java.Lang.Object
    {
        private readonly object sync = new object();
        private readonly List<IOnSuccessListener> successListeners = new List<IOnSuccessListener>();
        private readonly List<IOnFailureListener> failureListeners = new List<IOnFailureListener>();
        private bool complete;
        private Java.Lang.Object result;
        private Java.Lang.Exception exception;

        internal Task() { }

        public Task AddOnSuccessListener(IOnSuccessListener listener)
        {
            bool callNow;
            lock (sync)
            {
                callNow = complete && exception == null;
                if (!callNow) successListeners.Add(listener);
            }
            // Listeners run on the thread that adds them or that completes the task, not on the
            // main thread, where public Tasks run them by default.
            if (callNow) listener.OnSuccess(result);
            return this;
        }

        public Task AddOnFailureListener(IOnFailureListener listener)
        {
            bool callNow;
            lock (sync)
            {
                callNow = complete && exception != null;
                if (!complete) failureListeners.Add(listener);
            }
            if (callNow) listener.OnFailure(exception);
            return this;
        }

        internal bool TryComplete(Java.Lang.Object value, Java.Lang.Exception error)
        {
            IOnSuccessListener[] successes;
            IOnFailureListener[] failures;
            lock (sync)
            {
                if (complete) return false;
                complete = true;
                result = value;
                exception = error;
                successes = successListeners.ToArray();
                failures = failureListeners.ToArray();
                successListeners.Clear();
                failureListeners.Clear();
            }
            if (error == null)
            {
                foreach (IOnSuccessListener l in successes) l.OnSuccess(value);
            }
            else
            {
                foreach (IOnFailureListener l in failures) l.OnFailure(error);
            }
            return true;
        }
    }

    public class TaskCompletionSource : Java.Lang.Object
    {
        public TaskCompletionSource() { Task = new Task(); }
        public Task Task { get; }
        public void SetResult(Java.Lang.Object result) { if (!Task.TryComplete(result, null)) throw new Java.Lang.IllegalStateException("Task has ended already"); }
    }
}
