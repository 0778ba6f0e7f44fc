using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MafFusion.Tests
{
    /// <summary>
    /// Drives Windows Forms from a test: pumps the message loop and answers modal forms.
    /// </summary>
    static class Gui
    {
        /// <summary>Runs act on the first visible form of type T once it is shown (from a timer,
        /// so a modal ShowDialog started after this call can be answered).</summary>
        public static void WhenShown<T>(Action<T> act) where T : Form
        {
            WhenShown(f => f is T, f => act((T)f));
        }

        public static void WhenShown(Func<Form, bool> which, Action<Form> act)
        {
            Timer timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                Form form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && which(f));
                if (form == null) return;
                timer.Stop();
                act(form);
            };
            timer.Start();
        }

        /// <summary>Answers the next message box with the button of that text; its caption goes
        /// to captions when given.</summary>
        public static void AnswerMessageBox(string button, List<string> captions = null)
        {
            WhenShown(f => f.GetType().Name == "MessageBoxForm", f =>
            {
                if (captions != null) captions.Add(f.Text);
                f.Controls.OfType<Button>().Single(b => b.Text == button).PerformClick();
            });
        }

        /// <summary>Answers the next open or save dialog (Mono's own form) with a file's path.</summary>
        public static void AnswerFileDialog(string path)
        {
            AnswerFileDialog(f => path);
        }

        /// <summary>The same, with a path made from the name the dialog proposes.</summary>
        public static void AnswerFileDialog(Func<string, string> path)
        {
            WhenShown(f => f.GetType().Name == "DialogForm", f =>
            {
                ComboBox name = f.Controls.OfType<ComboBox>().Single(c => c.DropDownStyle == ComboBoxStyle.DropDown);
                name.Text = path(name.Text);
                f.Controls.OfType<Button>().Single(b => b.Text == "Save" || b.Text == "Open").PerformClick();
            });
        }

        /// <summary>Pumps messages until done() or the time runs out; returns done().</summary>
        public static bool Pump(Func<bool> done, int milliseconds = 10000)
        {
            DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
            while (!done() && DateTime.Now < end)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(5);
            }
            return done();
        }

        /// <summary>Calls a method of target that is not public (an input handler, say).</summary>
        public static object Call(object target, string method, params object[] args)
        {
            for (Type type = target.GetType(); type != null; type = type.BaseType)
            {
                MethodInfo info = type.GetMethods(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == method && m.GetParameters().Length == args.Length);
                if (info != null) return info.Invoke(target, args);
            }
            throw new MissingMethodException(target.GetType().Name, method);
        }

        public static T Field<T>(object target, string name)
        {
            for (Type type = target.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo info = type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
                if (info != null) return (T)info.GetValue(target);
            }
            throw new MissingFieldException(target.GetType().Name, name);
        }

        /// <summary>A mouse press and release at p, through the control's own handlers.</summary>
        public static void Click(Control control, Point p, MouseButtons button = MouseButtons.Left, int clicks = 1)
        {
            MouseEventArgs e = new MouseEventArgs(button, clicks, p.X, p.Y, 0);
            Call(control, "OnMouseDown", e);
            Call(control, "OnMouseUp", e);
            if (clicks == 2) Call(control, "OnMouseDoubleClick", e);
            Application.DoEvents();
        }

        public static Point Centre(Rectangle r)
        {
            return new Point(r.X + r.Width / 2, r.Y + r.Height / 2);
        }

        /// <summary>One key press through the control's key-down path.</summary>
        public static void Key(Control control, Keys keyData)
        {
            Call(control, "OnKeyDown", new KeyEventArgs(keyData));
            Application.DoEvents();
        }

        public static void Type(Control control, string text)
        {
            foreach (char c in text) Call(control, "OnKeyPress", new KeyPressEventArgs(c));
        }

        /// <summary>Runs act in the named culture, then puts the thread's own culture back.</summary>
        public static void InCulture(string name, Action act)
        {
            System.Globalization.CultureInfo old = System.Threading.Thread.CurrentThread.CurrentCulture;
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo(name);
            try { act(); }
            finally { System.Threading.Thread.CurrentThread.CurrentCulture = old; }
        }

        public static TControl Find<TControl>(Control parent, string name) where TControl : Control
        {
            return (TControl)parent.Controls.Find(name, true).Single();
        }

        /// <summary>The control as it paints, on a bitmap.</summary>
        public static Bitmap Draw(Control control)
        {
            Bitmap bitmap = new Bitmap(control.Width, control.Height);
            control.DrawToBitmap(bitmap, new Rectangle(Point.Empty, control.Size));
            return bitmap;
        }

        /// <summary>The program's window, with its documents folder in a new temporary folder.</summary>
        public static MAF_FusionIII.FormMain NewMain()
        {
            return new MAF_FusionIII.FormMain(System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid().ToString()));
        }

        /// <summary>A form that hosts control, shown so that it is laid out and paints.</summary>
        public static Form Host(Control control)
        {
            Form form = new Form { Width = 900, Height = 600 };
            control.Dock = DockStyle.Fill;
            form.Controls.Add(control);
            form.Show();
            Application.DoEvents();
            return form;
        }
    }
}
