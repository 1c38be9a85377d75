/*
 * Exercises the main form's menu, Config page, language and exit handling by invoking its event
 * handlers by name through Harness and checking the fields and controls they change.
 * Harness.Answer queues replies for the dialogs the handlers open, and Harness.Seen records the
 * messages shown, which the tests read in order. Most tests build a fresh form in a new directory
 * and close it at the end, while the exit test expects the handler itself to dispose the form.
 */
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace DaltaRia.Tests
{
    public class MenuTests
    {
        // Job 11: Direct / Indirect / Occurrence in each language's menu set the search mode and move the check mark.
        [Fact]
        public void SearchModeMenu()
        {
            FormMain form = Harness.Form("F", Harness.NewDir());
            foreach (string menu in new[] { "F", "N", "E" })
            {
                // Counting down from 3 makes every click move the check mark off the item that the
                // previous click set.
                for (short mode = 3; mode >= 1; mode--)
                {
                    Harness.Click(form, "MenuSearch" + menu + mode + "_Click_1");
                    Assert.Equal(mode, Harness.Get<short>(form, "searchmode"));
                    for (int item = 1; item <= 3; item++)
                    {
                        // Per menu, exactly one of the three items is checked: the one matching
                        // the mode just set.
                        Assert.Equal(item == mode, Harness.Get<MenuItem>(form, "MenuSearch" + menu + item).Checked);
                    }
                }
            }
            form.Close();
        }

        // Job 12: the Config page shows version, OS, terminal, validation and decimal char, then the open list's structure.
        [Fact]
        public void ConfigPage()
        {
            string dir = Harness.NewDir();
            FormMain form = Harness.Form("E", dir, "validation", 2, "connString", "DaltaRia.sdf");
            TextBox config = Harness.Get<TextBox>(form, "config");
            // init_config builds the page text from the fields Harness.Form set, and validation 2
            // makes it report the local database path under dir.
            Harness.Call(form, "init_config");
            Assert.StartsWith("DaltaRia 2.1 for PDA's\r\n", config.Text);
            Assert.Contains(System.Environment.OSVersion.ToString() + " (Unknown platform)", config.Text);
            Assert.Contains("Pocket PC no :000001\r\n", config.Text);
            Assert.Contains("Items validation :\r\nLocal database = " + dir + "\\DaltaRia.sdf\r\n", config.Text);
            Assert.Contains("Decimal Char = .", config.Text);

            // The queued path answers the dialog that MenuItem29 opens, so the list file becomes
            // Doc1.xml with the structure checked below.
            Harness.Answer(Path.Combine(dir, "Doc1"));
            Harness.Click(form, "MenuItem29_Click_1");
            Assert.Contains("XML file :\r\n" + Path.Combine(dir, "Doc1.xml") + "\r\n", config.Text);
            Assert.Contains("TableName = DaltaRiaDoc\r\ncode = System.String\r\nqte = System.Decimal\r\nid = System.String\r\n", config.Text);
            form.Close();
        }

        // Job 13: cfg language N and E put their menu, tab, button and column titles and their messages; F stays as designed.
        [Fact]
        public void Languages()
        {
            string dir = Harness.NewDir();
            string[][] titles = { new[] { "F", "MainMenuF", "Encodage", "Supprimer Tout", "Qté", "Le code est vide !" },
                                  new[] { "N", "MainMenuN", "Ingave", "Alles Uitwiss.", "Hoev.", "Code is leeg !" },
                                  new[] { "E", "MainMenuE", "Input", "Delete All", "Qty", "Code is empty !" } };
            foreach (string[] t in titles)
            {
                // A fresh form per language keeps the titles of one run from carrying into the
                // next.
                FormMain form = Harness.Form(t[0], dir);
                Harness.Call(form, "init_langue");
                Assert.Same(Harness.Get<MainMenu>(form, t[1]), form.Menu);
                Assert.Equal(t[2], Harness.Get<TabPage>(form, "Page1").Text);
                Assert.Equal(t[3], Harness.Get<Button>(form, "DeleteAll").Text);
                Assert.Equal(t[4], Harness.Get<DataGridTextBoxColumn>(form, "DataGridTextBoxColumn2").HeaderText);
                // OK_Click with an empty code box shows the language's empty-code message, and the
                // queued OK dismisses it.
                Harness.Answer(DialogResult.OK);
                Harness.Click(form, "OK_Click");
                Assert.Equal(t[5], Harness.Seen[0]);
                form.Close();
            }
        }

        // Job 14: File > Exit in each menu asks to save a modified list, saves it on Yes, and closes the program.
        [Fact]
        public void ExitSavesOnYes()
        {
            string dir = Harness.NewDir();
            foreach (string handler in new[] { "MenuItem5_Click_1", "MenuItem10_Click_1", "MenuItem15_Click_1" })
            {
                FormMain form = Harness.Form("E", dir);
                // Naming the list file after the handler gives each of the three runs its own file
                // in the shared dir.
                Harness.Answer(Path.Combine(dir, handler));
                Harness.Click(form, "MenuItem29_Click_1");
                Harness.Get<TextBox>(form, "code").Text = "abc";
                // Entering abc marks the list as modified, which makes Exit ask whether to save.
                Harness.Click(form, "OK_Click");
                Harness.Answer(DialogResult.Yes);
                Harness.Click(form, handler);
                Assert.Equal("Save changes ?", Harness.Seen[0]);
                // Yes writes the list, so abc appears in the file, and the form ends up disposed.
                Assert.Contains("abc", File.ReadAllText(Path.Combine(dir, handler + ".xml")));
                Assert.True(form.IsDisposed);
            }
        }
    }
}
