// Stand-in for the phone's screen and keyboard: what the device shows is written as lines to
// standard output, and what the user types arrives line by line through Type.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Android.App
{
    public static class Screen
    {
        static readonly object gate = new object();
        static readonly Queue<string> typed = new Queue<string>();
        static readonly Queue<TaskCompletionSource<string>> readers = new Queue<TaskCompletionSource<string>>();

        /// <summary>Raised after each line is shown (for the device loop and tests).</summary>
        public static event Action<string> Written;

        /// <summary>True while someone (a dialog) waits for a typed line.</summary>
        public static bool IsReading
        {
            get { lock (gate) return readers.Count > 0; }
        }

        public static void Write(string line)
        {
            lock (gate)
                Console.Out.WriteLine(line);
            Written?.Invoke(line);
        }

        /// <summary>The next line the user types; a line typed earlier is taken at once.</summary>
        public static Task<string> ReadLineAsync()
        {
            lock (gate)
            {
                if (typed.Count > 0)
                    return Task.FromResult(typed.Dequeue());
                var reader = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);
                readers.Enqueue(reader);
                return reader.Task;
            }
        }

        /// <summary>The user types a line: a pending reader gets it, else it waits for the next one.</summary>
        public static void Type(string line)
        {
            TaskCompletionSource<string> reader;
            lock (gate)
            {
                if (readers.Count == 0)
                {
                    typed.Enqueue(line);
                    return;
                }
                reader = readers.Dequeue();
            }
            reader.SetResult(line);
        }
    }
}
