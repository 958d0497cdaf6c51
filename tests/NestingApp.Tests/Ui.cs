using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace NestingApp.Tests
{
    /// <summary>
    /// Plays the user at the windows a command opens: each step runs on the newest visible window,
    /// once per showing, and is tried again on the next tick until it returns true.
    /// </summary>
    internal sealed class Ui : IDisposable
    {
        private readonly Queue<Func<Form, bool>> steps;
        private readonly Dictionary<Form, int> showings = new Dictionary<Form, int>();
        private readonly HashSet<Tuple<Form, int>> done = new HashSet<Tuple<Form, int>>();
        private readonly Timer timer = new Timer { Interval = 50 };

        public Ui(Func<Form, bool>[] steps)
        {
            this.steps = new Queue<Func<Form, bool>>(steps);
            timer.Tick += Tick;
            timer.Start();
        }

        public int Left => steps.Count;

        private void Tick(object sender, EventArgs e)
        {
            var form = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible);
            if (form == null || steps.Count == 0)
                return;
            if (!showings.ContainsKey(form))
            {
                showings[form] = 1;
                form.VisibleChanged += (s, a) => { if (form.Visible) showings[form]++; };
            }
            var showing = Tuple.Create(form, showings[form]);
            if (done.Contains(showing))
                return;
            timer.Stop();
            if (steps.Peek()(form))
            {
                steps.Dequeue();
                done.Add(showing);
            }
            timer.Start();
        }

        public void Dispose()
        {
            timer.Dispose();
        }

        public static T Find<T>(Form form, string name) where T : Control
        {
            return (T)form.Controls.Find(name, true).Single();
        }

        /// <summary>
        /// Clicks the control of that name, or the button with that text (message boxes).
        /// </summary>
        public static Func<Form, bool> Click(string nameOrText)
        {
            return f =>
            {
                var c = f.Controls.Find(nameOrText, true).Concat(f.Controls.OfType<Button>().Where(b => b.Text == nameOrText));
                ((Button)c.First()).PerformClick();
                return true;
            };
        }
    }
}
