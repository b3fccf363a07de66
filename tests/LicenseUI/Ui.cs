using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace paperCMD.Tests.LicenseUI
{
    /// <summary>
    /// Runs the form tests one after another on one STA thread under Xvfb (Mono's WinForms posts
    /// worker completions to the first UI thread) and fails a test instead of hanging.
    /// </summary>
    internal static class Ui
    {
        private static readonly BlockingCollection<Action> work = new BlockingCollection<Action>();
        private static Exception handlerError;

        static Ui()
        {
            var thread = new Thread(() =>
            {
                // An exception in a handler of a form fails the test instead of opening a dialog.
                Application.ThreadException += (s, e) => { handlerError = e.Exception; };
                foreach (Action action in work.GetConsumingEnumerable())
                    action();
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
        }

        public static void Run(Action body, int seconds = 60)
        {
            Exception error = null;
            var finished = new ManualResetEventSlim();
            work.Add(() =>
            {
                try { body(); } catch (Exception e) { error = e; }
                error = error ?? handlerError;
                handlerError = null;
                finished.Set();
            });
            Assert.True(finished.Wait(TimeSpan.FromSeconds(seconds)), "the form test did not finish in time");
            if (error != null)
                ExceptionDispatchInfo.Capture(error).Throw();
        }

        public static T Find<T>(Control form, string name) where T : Control
        {
            return (T)form.Controls.Find(name, true).Single();
        }

        /// <summary>Pumps the form's messages until the condition holds or the time is up.</summary>
        public static bool PumpUntil(Func<bool> done, int seconds = 15)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!done() && DateTime.Now < end && handlerError == null)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
            return done();
        }
    }
}
