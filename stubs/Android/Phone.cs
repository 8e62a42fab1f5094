// Stand-in for the Android device: its main thread (the looper), its network, location and installed components,
// and what its screen offers the user to tap and answer. It prints what a phone would show.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;

namespace Android.OS
{
    public class Bundle
    {
    }

    public static class Phone
    {
        static readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        static readonly Thread mainThread = new Thread(Loop) { IsBackground = true, Name = "main" };
        static int pending, operations, waitingForUser;
        static List<Action> taps = new List<Action>();
        static Dictionary<string, Action> buttons = new Dictionary<string, Action>();
        static Action tick;

        static Phone()
        {
            mainThread.Start();
        }

        public static bool Offline { get; set; }
        public static double[] LastKnownLocation { get; set; }
        public static HashSet<string> Installed { get; } = new HashSet<string>();

        public static bool IsMainThread => Thread.CurrentThread == mainThread;

        public static void Write(string tag, string text)
        {
            Console.WriteLine($"[{tag}] {text}");
        }

        public static void Post(Action action)
        {
            Interlocked.Increment(ref pending);
            queue.Add(action);
        }

        /// <summary>
        /// Runs the action on the main thread and waits until it has run.
        /// </summary>
        public static void Run(Action action)
        {
            using (var done = new ManualResetEventSlim())
            {
                Post(() =>
                {
                    try
                    {
                        action();
                    }
                    finally
                    {
                        done.Set();
                    }
                });
                done.Wait();
            }
        }

        /// <summary>
        /// Waits until the main thread has nothing queued and no async work of the app is open, but for what waits on
        /// the user's answer.
        /// </summary>
        public static void WaitIdle()
        {
            var until = DateTime.UtcNow.AddSeconds(20);
            int quiet = 0;
            while (quiet < 5 && DateTime.UtcNow < until)
            {
                Thread.Sleep(10);
                quiet = Volatile.Read(ref pending) == 0 && Volatile.Read(ref operations) <= Volatile.Read(ref waitingForUser) ? quiet + 1 : 0;
            }
        }

        /// <summary>
        /// The screen shows new views: the user can tap view N.
        /// </summary>
        public static void ShowTaps(List<Action> views)
        {
            taps = views;
        }

        /// <summary>
        /// An alert or dialog with these buttons (and a check box) stays open until the user answers it.
        /// </summary>
        public static void Prompt(Dictionary<string, Action> answers, Action onTick, bool awaited)
        {
            CloseDialog();
            buttons = answers;
            tick = onTick;
            if (awaited)
            {
                Interlocked.Increment(ref waitingForUser);
            }
        }

        /// <summary>
        /// The app is closed: an alert that awaited an answer never gets one.
        /// </summary>
        public static void CloseDialog()
        {
            Interlocked.Add(ref operations, -Interlocked.Exchange(ref waitingForUser, 0));
            buttons = new Dictionary<string, Action>();
            tick = null;
        }

        public static bool Tap(int n)
        {
            if (n < 1 || n > taps.Count)
            {
                return false;
            }
            Post(taps[n - 1]);
            return true;
        }

        public static bool Answer(string text)
        {
            if (!buttons.TryGetValue(text, out var answer))
            {
                return false;
            }
            Interlocked.Exchange(ref waitingForUser, 0);
            buttons = new Dictionary<string, Action>();
            tick = null;
            Post(answer);
            return true;
        }

        public static bool Tick()
        {
            var onTick = tick;
            if (onTick == null)
            {
                return false;
            }
            Post(onTick);
            return true;
        }

        static void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(new MainThreadContext());
            foreach (var action in queue.GetConsumingEnumerable())
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    Write("crash", $"unhandled {e}");
                }
                finally
                {
                    Interlocked.Decrement(ref pending);
                }
            }
        }

        /// <summary>
        /// Continuations of the app's awaits come back to the main thread; its async void work is counted while open.
        /// </summary>
        class MainThreadContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => Phone.Post(() => d(state));

            public override void Send(SendOrPostCallback d, object state) => d(state);

            public override void OperationStarted() => Interlocked.Increment(ref operations);

            public override void OperationCompleted() => Interlocked.Decrement(ref operations);
        }
    }
}
