using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace OutlookSortAddin.Tests
{
    /// <summary>
    /// Drives the dialogs that the add-in opens: a timer started before the call ticks inside the
    /// dialog's message loop, finds the dialog among the open forms and acts on it once.
    /// </summary>
    public static class Dialogs
    {
        private static readonly List<Timer> timers = new List<Timer>();
        private static readonly List<string> stray = new List<string>();

        /// <summary>
        /// Closes, after a while, every dialog that no answer has taken, so that a dialog the test
        /// did not expect fails the test instead of blocking the run.
        /// </summary>
        private static void Guard()
        {
            Timer guard = new Timer { Interval = 10000 };
            guard.Tick += delegate
            {
                foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Visible).ToList())
                {
                    stray.Add(form.GetType().Name + ": " + form.Text);
                    form.Close();
                }
            };
            timers.Add(guard);
            guard.Start();
        }

        public static void Answer<T>(Action<T> act, Func<T, bool> match = null) where T : Form
        {
            if (timers.Count == 0)
                Guard();
            Timer timer = new Timer { Interval = 50 };
            timer.Tick += delegate
            {
                foreach (Form form in Application.OpenForms)
                {
                    T dialog = form as T;
                    if (dialog != null && dialog.Visible && (match == null || match(dialog)))
                    {
                        timer.Stop();
                        act(dialog);
                        return;
                    }
                }
            };
            timers.Add(timer);
            timer.Start();
        }

        /// <summary>Answers the next message box (a form under Mono) and returns its text.</summary>
        public static Func<string> AnswerMessageBox()
        {
            string text = null;
            Answer<Form>(box =>
            {
                text = (string)box.GetType().GetField("msgbox_text", Host.Any).GetValue(box);
                box.Close();
            }, box => box.GetType().Name == "MessageBoxForm");
            return () => text;
        }

        public static void StopAll()
        {
            foreach (Timer timer in timers)
                timer.Dispose();
            timers.Clear();
            string[] closed = stray.ToArray();
            stray.Clear();
            Assert.Empty(closed);
        }

        public static T Get<T>(Form form, string name) where T : Control
        {
            Control[] found = form.Controls.Find(name, true);
            Assert.Single(found);
            return (T)found[0];
        }

        public static void Click(Form form, string name)
        {
            Get<Button>(form, name).PerformClick();
        }

        public static void Type(Form form, string text)
        {
            Get<TextBox>(form, "txtQuickSearch").Text = text;
        }
    }
}
