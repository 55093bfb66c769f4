namespace WITSynchronizer.Tests
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Forms;

    /// <summary>
    /// Drives the program's windows from a test, answering its modal dialogs from WinForms timers so
    /// that no run waits for a person.
    /// </summary>
    public static class Ui
    {
        public static T Find<T>(Control parent, string name) where T : Control
        {
            return (T)parent.Controls.Find(name, true).Single();
        }

        /// <summary>
        /// An item of the main window's tool strip, or of its Actions... menu.
        /// </summary>
        public static T Item<T>(Form form, string name) where T : ToolStripItem
        {
            return (T)Items(Find<ToolStrip>(form, "toolStrip1").Items).Single(i => i.Name == name);
        }

        private static IEnumerable<ToolStripItem> Items(ToolStripItemCollection items)
        {
            return items.Cast<ToolStripItem>().SelectMany(i => new[] { i }.Concat(i is ToolStripDropDownItem ? Items(((ToolStripDropDownItem)i).DropDownItems) : new ToolStripItem[0]));
        }

        /// <summary>
        /// Runs the action once on the newest modal form of type T still unanswered, as soon as one
        /// is open.
        /// </summary>
        public static void WhenOpen<T>(Action<T> action) where T : Form
        {
            Timer timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                T form = Application.OpenForms.OfType<T>().LastOrDefault(f => f.Modal && f.Visible && f.DialogResult == DialogResult.None);
                if (form != null)
                {
                    timer.Dispose();
                    action(form);
                }
            };
            timer.Start();
        }

        /// <summary>
        /// Gives the next message boxes or dialogs that open these answers, in turn.
        /// </summary>
        public static void Answer(params DialogResult[] answers)
        {
            if (answers.Length > 0)
            {
                WhenOpen<Form>(f =>
                {
                    f.DialogResult = answers[0];
                    Answer(answers.Skip(1).ToArray());
                });
            }
        }
    }
}
