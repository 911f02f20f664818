// Stand-in for the ERP client's UI API (SAPbouiCOM): the in-process client itself. Once the add-on runs
// its message loop, it reads user actions from standard input, one a line, and carries each out on the
// add-on's thread, raising the events the real client raises; it prints what the user would see.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

namespace SAPbouiCOM
{
    internal static partial class Client
    {
        private static readonly object printLock = new object();
        private static Application application;
        private static System.Windows.Forms.Control marshal;
        private static Thread reader;
        private static bool reading;
        private const int UserPause = 300;

        // Message boxes: answers typed ahead, and the one waiting for an answer.
        private static readonly Queue<int> answers = new Queue<int>();
        private static readonly object boxLock = new object();
        private static int? boxAnswer;
        private static bool boxWaiting;

        internal static TextWriter Out { get; set; } = Console.Out;

        internal static Application Attach(string connectionString)
        {
            if (application == null)
            {
                application = new Application(connectionString);
                // The reader starts with the add-on's message loop (Application.Run), so that every
                // event is raised on the add-on's thread.
                System.Windows.Forms.Application.Idle += StartReading;
            }
            return application;
        }

        internal static Application App => application;

        internal static void Print(string line)
        {
            lock (printLock)
            {
                Out.WriteLine(line);
                Out.Flush();
            }
        }

        internal static void Error(string text) => Print("ERROR: " + text);

        /// <summary>Runs an add-on handler; what it throws is printed, as the client goes on after a failing handler.</summary>
        internal static void Guard(Action action, string what)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Error("the add-on's " + what + " handler failed: " + e.GetType().Name + ": " + e.Message);
            }
        }

        internal static SAPbobsCOM.Company ConnectDiCompany()
        {
            var company = new SAPbobsCOM.Company();
            DiConnect(company);
            return company;
        }

        /// <summary>Prints the message box and returns the button chosen: an answer typed ahead, else the one typed
        /// next while the box waits; with no user reading (no message loop), the default button.</summary>
        internal static int MessageBox(string text, int defaultButton, string b1, string b2, string b3)
        {
            var buttons = new[] { b1, b2, b3 }.Select((b, i) => string.IsNullOrEmpty(b) ? null : (i + 1) + "=" + b).Where(b => b != null);
            Print("MESSAGE: " + text + " [" + string.Join(" ", buttons) + "]");
            int count = string.IsNullOrEmpty(b3) ? string.IsNullOrEmpty(b2) ? 1 : 2 : 3;
            lock (boxLock)
            {
                if (answers.Count > 0) return Chosen(answers.Dequeue(), count);
                if (!reading || Thread.CurrentThread == reader) return Chosen(defaultButton, count);
                boxWaiting = true;
                boxAnswer = null;
                Monitor.PulseAll(boxLock);
                while (boxAnswer == null && reading) Monitor.Wait(boxLock);
                boxWaiting = false;
                return Chosen(boxAnswer ?? defaultButton, count);
            }
        }

        private static int Chosen(int n, int count)
        {
            if (n < 1 || n > count) n = 1;
            Print("ANSWER: " + n);
            return n;
        }

        private static void StartReading(object sender, EventArgs e)
        {
            System.Windows.Forms.Application.Idle -= StartReading;
            if (reader != null) return;
            marshal = new System.Windows.Forms.Control();
            marshal.CreateControl();
            var unused = marshal.Handle;
            reading = true;
            reader = new Thread(ReadLoop) { IsBackground = true, Name = "stand-in client input" };
            reader.Start();
        }

        private static void ReadLoop()
        {
            Print("READY");
            string line;
            while ((line = ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                if (!Dispatch(line)) return;
                // A user's pause: what the add-on's worker threads do after an action (a picked item's
                // default revision) is done before the next action, as with a user.
                Thread.Sleep(UserPause);
            }
            Dispatch("quit");
        }

        private static string ReadLine()
        {
            try
            {
                return Console.In.ReadLine();
            }
            catch (IOException)
            {
                return null;
            }
        }

        /// <summary>Carries out a line on the add-on's thread and waits for it, answering message boxes it opens; false after quit.</summary>
        private static bool Dispatch(string line)
        {
            var words = Words(line);
            var verb = words[0].ToLowerInvariant();
            if (verb == "answer")
            {
                if (words.Count < 2 || !int.TryParse(words[1], out var n)) Error("answer <button number>");
                else lock (boxLock)
                {
                    // A box open now (raised outside a user action, e.g. by a timer) takes it; else the next box does.
                    if (boxWaiting && boxAnswer == null)
                    {
                        boxAnswer = n;
                        Monitor.PulseAll(boxLock);
                    }
                    else answers.Enqueue(n);
                }
                return true;
            }
            var done = new ManualResetEventSlim();
            Action run = () =>
            {
                try
                {
                    Commands.Run(application, verb, words.Skip(1).ToList());
                }
                catch (Exception ex)
                {
                    Error(ex.Message);
                }
                finally
                {
                    done.Set();
                }
            };
            try
            {
                marshal.BeginInvoke(run);
            }
            catch (Exception ex)
            {
                Error("the add-on's thread is gone: " + ex.Message);
                return false;
            }
            while (!done.Wait(50))
            {
                bool waiting;
                lock (boxLock) waiting = boxWaiting && boxAnswer == null;
                if (!waiting) continue;
                var next = ReadLine();
                if (next == null)
                {
                    lock (boxLock) { boxAnswer = null; reading = false; Monitor.PulseAll(boxLock); }
                    continue;
                }
                var w = Words(next.Trim());
                if (w.Count == 2 && w[0].Equals("answer", StringComparison.OrdinalIgnoreCase) && int.TryParse(w[1], out var a))
                {
                    lock (boxLock) { boxAnswer = a; Monitor.PulseAll(boxLock); }
                }
                else if (w.Count > 0 && w[0].Length > 0)
                {
                    Error("a message box waits for an answer: answer <button number>");
                }
            }
            if (verb == "quit") return false;
            return true;
        }

        /// <summary>Splits a line into words; double quotes keep spaces in a word.</summary>
        internal static List<string> Words(string line)
        {
            var words = new List<string>();
            var cur = new System.Text.StringBuilder();
            bool quoted = false, any = false;
            foreach (var ch in line)
            {
                if (ch == '"') { quoted = !quoted; any = true; continue; }
                if (char.IsWhiteSpace(ch) && !quoted)
                {
                    if (cur.Length > 0 || any) words.Add(cur.ToString());
                    cur.Clear();
                    any = false;
                    continue;
                }
                cur.Append(ch);
            }
            if (cur.Length > 0 || any) words.Add(cur.ToString());
            if (words.Count == 0) words.Add(string.Empty);
            return words;
        }

        /// <summary>Ends the client: the add-on gets the shutdown event, then its message loop ends.</summary>
        internal static void Quit(Application app)
        {
            app.RaiseAppEvent(BoAppEventTypes.aet_ShutDown);
            reading = false;
            System.Windows.Forms.Application.ExitThread();
        }
    }
}
