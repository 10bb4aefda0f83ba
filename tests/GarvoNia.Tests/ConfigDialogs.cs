using System;
using System.Collections.Generic;
using System.Windows.Forms;
using GarvoNia.Common.Util;
using Xunit;

namespace GarvoNia.Tests
{
    /// <summary>
    /// Plays the user in the modal dialogs a page opens: each step waits until a form of its type
    /// is the newest visible window (and, if given, until it is ready), then acts on it from the
    /// message loop. A failing step or the timeout closes the open dialogs, so a test fails instead
    /// of hanging.
    /// </summary>
    sealed class ConfigDialogs : IDisposable
    {
        class Step
        {
            public Type Type;
            public Func<Form, bool> Ready;
            public Action<Form> Action;
        }

        readonly Queue<Step> _steps = new Queue<Step>();
        readonly Timer _timer = new Timer();
        readonly DateTime _deadline;
        Exception _error;
        bool _failed;

        public ConfigDialogs(int timeoutMs = 30000)
        {
            _deadline = DateTime.Now.AddMilliseconds(timeoutMs);
            _timer.Interval = 50;
            _timer.Tick += Tick;
            _timer.Start();
        }

        public ConfigDialogs Then<T>(Action<T> action, Func<T, bool> ready = null) where T : Form
        {
            _steps.Enqueue(new Step { Type = typeof(T), Ready = f => ready == null || ready((T)f), Action = f => action((T)f) });
            return this;
        }

        /// <summary>
        /// Clicks the named button of the dialog.
        /// </summary>
        public ConfigDialogs Click<T>(string button, Func<T, bool> ready = null) where T : Form
        {
            return Then<T>(f => Control<Button>(f, button).PerformClick(), ready);
        }

        /// <summary>
        /// Closes a message box with result.
        /// </summary>
        public ConfigDialogs Answer(DialogResult result)
        {
            return Then<CrystalMessageBox>(f => f.DialogResult = result);
        }

        /// <summary>
        /// Fails the test unless every step ran.
        /// </summary>
        public void AssertDone()
        {
            if (_error != null)
                throw new Exception("A dialog step failed", _error);
            Assert.False(_failed, "Timed out waiting for a dialog");
            Assert.Empty(_steps);
        }

        /// <summary>
        /// The named control; the visible one where hidden wizard steps hold namesakes.
        /// </summary>
        public static T Control<T>(Control parent, string name) where T : Control
        {
            Control[] found = parent.Controls.Find(name, true);
            return (T)(Array.Find(found, c => c.Visible) ?? found[0]);
        }

        private void Tick(object sender, EventArgs e)
        {
            if (_steps.Count == 0 && !_failed)
                return;
            Form newest = null;
            foreach (Form form in Application.OpenForms)
            {
                if (form.Visible && form.TopLevel)
                    newest = form;
            }
            if (_failed || DateTime.Now > _deadline)
            {
                _failed = true;
                if (newest != null && newest.Modal)
                    newest.DialogResult = DialogResult.Abort;
                return;
            }
            Step step = _steps.Peek();
            if (newest == null || !step.Type.IsInstanceOfType(newest) || !step.Ready(newest))
                return;
            _steps.Dequeue();
            newest.BeginInvoke(new Action(() =>
            {
                try
                {
                    step.Action(newest);
                }
                catch (Exception ex)
                {
                    _error = ex;
                    _failed = true;
                }
            }));
        }

        public void Dispose()
        {
            _timer.Dispose();
        }
    }
}
