// Test helpers: a FormMain behind the licence check (Load left out, its fields set as Load sets them after
// its checks), a data folder, and the answers to the modal message boxes and file dialogs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DaltaRia;
using Mono.Data.Sqlite;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace DaltaRia.Tests
{
    internal static class Harness
    {
        private const BindingFlags All = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

        // The texts of the message boxes answered since the last call to Answer.
        public static List<string> Seen = new List<string>();
        private static Queue<object> answers = new Queue<object>();
        [ThreadStatic]
        private static Timer timer;

        public static string NewDir()
        {
            string dir = Path.Combine(Path.GetTempPath(), "daltaria-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            Directory.CreateDirectory("/windows");
            return dir;
        }

        // A DaltaRia.sdf (SQLite) from stubs/stock.sql, holding the given statements' rows.
        public static string Database(string dir, string name, params string[] inserts)
        {
            string file = Path.Combine(dir, name);
            using (SqliteConnection conn = new SqliteConnection("Data Source=" + file))
            {
                conn.Open();
                string sql = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "stock.sql"));
                foreach (string statement in new[] { sql }.Concat(inserts))
                {
                    using (SqliteCommand cmd = new SqliteCommand(statement, conn))
                    {
                        cmd.ExecuteNonQuery();
                    }
                }
            }
            return file;
        }

        public static FormMain Form(string langue, string dataDir, params object[] fields)
        {
            FormMain form = new FormMain();
            typeof(Form).GetEvent("Load").RemoveEventHandler(form, Delegate.CreateDelegate(typeof(EventHandler), form, "FormMain_Load"));
            Set(form, "langue", langue, "m_appl", "MFACT", "validation", 1, "dataDir", dataDir + "\\",
                "applDir", AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/') + "/", "qdef", "1", "searchmode", (short)1, "decimalchar", '.',
                "search_lot", "NON", "free_field", "", "termNo", "000001");
            Set(form, fields);
            Get<TextBox>(form, "q").Text = "1";
            form.Show();
            Application.DoEvents();
            return form;
        }

        public static void Set(object target, params object[] pairs)
        {
            for (int i = 0; i < pairs.Length; i += 2)
            {
                target.GetType().GetField((string)pairs[i], All).SetValue(target, pairs[i + 1]);
            }
        }

        public static T Get<T>(object target, string field)
        {
            return (T)target.GetType().GetField(field, All).GetValue(target);
        }

        public static object Call(object target, string method, params object[] args)
        {
            return target.GetType().GetMethod(method, All).Invoke(target, args);
        }

        // Calls a handler of the form as a click or menu choice does.
        public static void Click(object target, string handler)
        {
            Call(target, handler, target, EventArgs.Empty);
        }

        // Queues the answers to the next modal dialogs: a DialogResult for a message box (or Cancel for a
        // file dialog), a path for a file dialog.
        public static void Answer(params object[] next)
        {
            Seen.Clear();
            answers = new Queue<object>(next);
            if (timer == null)
            {
                timer = new Timer();
                timer.Interval = 50;
                timer.Tick += Tick;
                timer.Start();
            }
        }

        private static void Tick(object sender, EventArgs e)
        {
            Form box = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal);
            if (box == null)
            {
                return;
            }
            object answer = answers.Count > 0 ? answers.Dequeue() : DialogResult.Cancel;
            FieldInfo text = box.GetType().GetField("msgbox_text", All);
            if (text != null)
            {
                Seen.Add((string)text.GetValue(box));
                box.DialogResult = (DialogResult)answer;
                return;
            }
            if (answer is string)
            {
                Controls(box).OfType<ComboBox>().First(c => c.GetType() == typeof(ComboBox) && c.DropDownStyle == ComboBoxStyle.DropDown).Text = (string)answer;
                ((Button)box.AcceptButton).PerformClick();
            }
            else
            {
                ((Button)box.CancelButton).PerformClick();
            }
        }

        private static IEnumerable<Control> Controls(Control parent)
        {
            return parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(Controls(c)));
        }
    }
}
