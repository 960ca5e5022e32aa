// Stand-in for Xamarin.Forms (not served here) and the phone platform under it: the UI thread, Device,
// DependencyService and the phone's dialogs. Only the members that RenneNix, its head and its tests call.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Xamarin.Forms
{
    public enum TargetIdiom { Phone, Tablet }

    /// <summary>The phone's UI thread: runs what is posted to it, in order, as the SynchronizationContext of its awaits.</summary>
    public sealed class MainThread : SynchronizationContext
    {
        readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();

        public MainThread()
        {
            new Thread(() =>
            {
                SetSynchronizationContext(this);
                foreach (Action action in queue.GetConsumingEnumerable())
                {
                    try { action(); }
                    catch (Exception e) { Console.Error.WriteLine(e); }
                }
            }) { IsBackground = true, Name = "UI" }.Start();
        }

        public override void Post(SendOrPostCallback d, object state)
        {
            try { queue.Add(() => d(state)); }
            catch (InvalidOperationException) { } // the app has ended: what it still posts is dropped
        }

        public void Stop() => queue.CompleteAdding();
    }

    public static class Device
    {
        public const string iOS = "iOS";
        public const string Android = "Android";

        /// <summary>Set by the platform (the head, or a test) before the app starts.</summary>
        public static string RuntimePlatform { get; set; } = Android;
        public static TargetIdiom Idiom { get; set; } = TargetIdiom.Phone;

        static MainThread main = new MainThread();

        /// <summary>Starts a new UI thread for a new app, ending the previous one with all it still had to do.</summary>
        public static void StartMainThread()
        {
            main.Stop();
            main = new MainThread();
            Dialog.Open = null;
        }

        public static void BeginInvokeOnMainThread(Action action) => main.Post(_ => action(), null);

        public static Task<T> InvokeOnMainThreadAsync<T>(Func<T> func)
        {
            var tcs = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            BeginInvokeOnMainThread(() =>
            {
                try { tcs.SetResult(func()); }
                catch (Exception e) { tcs.SetException(e); }
            });
            return tcs.Task;
        }

        /// <summary>Calls back on the UI thread every interval while the callback returns true.</summary>
        public static void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            async void Repeat()
            {
                do await Task.Delay(interval);
                while (callback());
            }
            BeginInvokeOnMainThread(Repeat);
        }
    }

    public static class DependencyService
    {
        static readonly Dictionary<Type, object> services = new Dictionary<Type, object>();

        public static void Register<T, TImpl>() where T : class where TImpl : class, T, new() => services[typeof(T)] = new TImpl();

        public static T Get<T>() where T : class => (T)services[typeof(T)];
    }

    /// <summary>The dialog the phone shows: an alert with its buttons, or a picker with its items, until one is chosen.</summary>
    public class Dialog
    {
        public static Dialog Open { get; internal set; }

        public string Title { get; }
        public string Message { get; }
        public IList<string> Choices { get; }
        readonly Action<int> answer;

        internal Dialog(string title, string message, IList<string> choices, Action<int> answer)
        {
            Title = title;
            Message = message;
            Choices = choices;
            this.answer = answer;
            Open = this;
        }

        public void Choose(int index)
        {
            Open = null;
            answer(index);
        }
    }
}
