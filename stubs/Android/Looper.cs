// Stand-in for Android's main looper, Handler and Message: one thread runs every posted piece of
// work in order of its due time. Xamarin.Forms' main thread is this thread too.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace Android.OS
{
    public sealed class Looper
    {
        [ThreadStatic] static Looper current;

        /// <summary>
        /// Created on first use with its own background thread, unlike Android, whose main looper
        /// runs on the process's main thread.
        /// </summary>
        static readonly Lazy<Looper> main = new Lazy<Looper>(() => new Looper("main"));

        readonly object gate = new object();
        readonly SortedDictionary<(long due, long seq), Action> queue = new SortedDictionary<(long, long), Action>();
        readonly Stopwatch clock = Stopwatch.StartNew();
        long sequence;
        int running;

        public static Looper MainLooper => main.Value;

        public static Looper MyLooper() => current;

        public Thread Thread { get; }

        /// <summary>Raised on the looper thread for an exception that escapes posted work.</summary>
        public static event Action<Exception> UncaughtException;

        Looper(string name)
        {
            Thread = new Thread(Loop) { Name = name, IsBackground = true };
            Thread.Start();
        }

        public bool IsCurrentThread => Thread.CurrentThread == Thread;

        public void Post(Action action, long delayMillis = 0)
        {
            lock (gate)
            {
                queue.Add((clock.ElapsedMilliseconds + Math.Max(0, delayMillis), sequence++), action);
                Monitor.PulseAll(gate);
            }
        }

        /// <summary>
        /// Runs the action on the looper and waits for it; on the looper itself it runs at once.
        /// </summary>
        public T Run<T>(Func<T> func)
        {
            if (IsCurrentThread)
                return func();

            T result = default;
            Exception error = null;
            using var done = new ManualResetEventSlim();
            Post(() =>
            {
                try { result = func(); }
                catch (Exception e) { error = e; }
                finally { done.Set(); }
            });
            done.Wait();
            if (error != null)
                throw new AggregateException(error);
            return result;
        }

        public void Run(Action action) => Run<object>(() => { action(); return null; });

        /// <summary>
        /// Waits until nothing is due now and no work is running.
        /// </summary>
        public bool WaitIdle(TimeSpan timeout)
        {
            var end = clock.Elapsed + timeout;
            lock (gate)
            {
                while (running > 0 || HasDueWork())
                {
                    var left = end - clock.Elapsed;
                    if (left <= TimeSpan.Zero)
                        return false;
                    Monitor.Wait(gate, left < TimeSpan.FromMilliseconds(20) ? left : TimeSpan.FromMilliseconds(20));
                }
                return true;
            }
        }

        bool HasDueWork()
        {
            foreach (var key in queue.Keys)
                return key.due <= clock.ElapsedMilliseconds;
            return false;
        }

        void Loop()
        {
            current = this;
            SynchronizationContext.SetSynchronizationContext(new LooperSynchronizationContext(this));
            while (true)
            {
                Action action;
                lock (gate)
                {
                    while (true)
                    {
                        var wait = Timeout.Infinite;
                        foreach (var key in queue.Keys)
                        {
                            wait = (int)Math.Max(0, key.due - clock.ElapsedMilliseconds);
                            break;
                        }
                        if (wait == 0)
                            break;
                        Monitor.Wait(gate, wait);
                    }
                    var first = default(KeyValuePair<(long, long), Action>);
                    foreach (var item in queue) { first = item; break; }
                    queue.Remove(first.Key);
                    action = first.Value;
                    running++;
                }

                try
                {
                    action();
                }
                catch (Exception e)
                {
                    // The loop goes on after the exception; on Android an uncaught exception on
                    // the main thread ends the process.
                    if (UncaughtException is null)
                        Console.Error.WriteLine(e);
                    else
                        UncaughtException(e);
                }
                finally
                {
                    lock (gate)
                    {
                        running--;
                        Monitor.PulseAll(gate);
                    }
                }
            }
        }

        sealed class LooperSynchronizationContext : SynchronizationContext
        {
            readonly Looper looper;
            public LooperSynchronizationContext(Looper looper) => this.looper = looper;
            public override void Post(SendOrPostCallback d, object state) => looper.Post(() => d(state));
            public override void Send(SendOrPostCallback d, object state) => looper.Run(() => d(state));
            public override SynchronizationContext CreateCopy() => this;
        }
    }

    public class Message
    {
        public int What { get; set; }
        public int Arg1 { get; set; }
        public int Arg2 { get; set; }
        public Java.Lang.Object Obj { get; set; }
        public Bundle Data { get; set; } = new Bundle();

        public static Message Obtain() => new Message();
        /// <summary>
        /// The handler is ignored: the message gets no target, unlike Android's Obtain, which sets
        /// it to that handler.
        /// </summary>
        public static Message Obtain(Handler handler, int what) => new Message { What = what };
    }

    public class Handler : Java.Lang.Object
    {
        public Looper Looper { get; }

        /// <summary>
        /// A thread without a looper falls back to the main looper; Android's parameterless Handler
        /// constructor throws there.
        /// </summary>
        public Handler() : this(Looper.MyLooper() ?? Looper.MainLooper) { }

        public Handler(Looper looper) => Looper = looper;

        public bool Post(Action action)
        {
            Looper.Post(action);
            return true;
        }

        public bool PostDelayed(Action action, long delayMillis)
        {
            Looper.Post(action, delayMillis);
            return true;
        }

        public bool SendMessage(Message message)
        {
            Looper.Post(() => HandleMessage(message));
            return true;
        }

        public virtual void HandleMessage(Message msg) { }
    }
}

namespace Java.Lang
{
    /// <summary>Stand-in for the base of every Java-bound object.</summary>
    public class Object : IDisposable
    {
        /// <summary>
        /// Always zero here, where a bound Java object holds its JNI reference.
        /// </summary>
        public IntPtr Handle => IntPtr.Zero;

        public virtual void Dispose() { }
    }
}
