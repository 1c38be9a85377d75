/*
 * Drives FormMain through Harness as a user would. Each test builds a form on the shared temporary
 * data folder, queues answers for the dialogs a handler will open, calls the handler by name, then
 * checks the grid's DataTable, the files written, control states and the texts of the message
 * boxes answered. Answer must come before the Click it serves, because the modal dialog holds that
 * call until Harness's timer answers it. Each Answer also clears Seen.
 */
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace DaltaRia.Tests
{
    public class ListTests
    {
        /// <summary>
        /// Made once for the class. Each test writes its lists here under names no other test uses,
        /// so the files don't clash.
        /// </summary>
        private static string dir = Harness.NewDir();

        // A form with a new list made from the given File > New handler, named name.xml in the data folder.
        private static FormMain NewList(string langue, string handler, string name)
        {
            FormMain form = Harness.Form(langue, dir);
            // The path has no extension: the form adds .xml, as the File.Exists checks in the
            // tests show.
            Harness.Answer(Path.Combine(dir, name));
            Harness.Click(form, handler);
            return form;
        }

        private static DataTable Lines(FormMain form)
        {
            return (DataTable)Harness.Get<DataGrid>(form, "DataGrid1").DataSource;
        }

        // The List page's grid as drawn shows its first row's cells, not only its grey background.
        private static bool ShowsLines(FormMain form)
        {
            // Index 1 is the page holding the grid; DoEvents lets it lay out before its cell
            // bounds are taken.
            Harness.Get<TabControl>(form, "pageframe").SelectedIndex = 1;
            Application.DoEvents();
            DataGrid grid = Harness.Get<DataGrid>(form, "DataGrid1");
            Rectangle cell = grid.GetCellBounds(0, 0);
            using (Bitmap bitmap = new Bitmap(grid.Width, grid.Height))
            {
                grid.DrawToBitmap(bitmap, new Rectangle(Point.Empty, grid.Size));
                // Sampled three pixels inside the first cell's top-right corner: the window colour
                // there means a row fills the cell.
                return bitmap.GetPixel(cell.Right - 3, cell.Top + 3).ToArgb() == SystemColors.Window.ToArgb();
            }
        }

        private static void Add(FormMain form, string code, string q)
        {
            // Works like typing both fields and pressing OK. A refused line opens a message box,
            // so an Answer must be queued first.
            Harness.Get<TextBox>(form, "code").Text = code;
            Harness.Get<TextBox>(form, "q").Text = q;
            Harness.Click(form, "OK_Click");
        }

        // Job 2: File > New > Document in each menu; a name outside the data folder is refused.
        [Fact]
        public void NewDocumentList()
        {
            foreach (string handler in new[] { "MenuItem25_Click_1", "MenuItem27_Click_1", "MenuItem29_Click_1" })
            {
                FormMain form = NewList("F", handler, "Doc" + handler);
                Assert.True(File.Exists(Path.Combine(dir, "Doc" + handler + ".xml")));
                Assert.Equal("DaltaRiaDoc", Lines(form).TableName);
                Assert.Equal(0, Lines(form).Rows.Count);
                Assert.True(Harness.Get<TabPage>(form, "Page1").Enabled && Harness.Get<TabPage>(form, "Page2").Enabled);
                Assert.Equal("Doc" + handler, Harness.Get<Label>(form, "Fichier").Text);
                form.Close();
            }
            string other = Harness.NewDir();
            FormMain refused = Harness.Form("E", dir);
            Harness.Answer(Path.Combine(other, "Doc1"), DialogResult.OK);
            Harness.Click(refused, "MenuItem29_Click_1");
            // Only the start of the text is checked; Single proves exactly one box was answered.
            Assert.StartsWith("Wrong directory !", Harness.Seen.Single());
            Assert.False(File.Exists(Path.Combine(other, "Doc1.xml")));
            refused.Close();
        }

        // Job 3: File > New > Serial numbers in each menu; the quantity and its buttons are hidden. A New cancelled
        // in its dialog leaves the open list of the other kind as it was: its lines still take a quantity.
        [Fact]
        public void NewSerialList()
        {
            foreach (string handler in new[] { "MenuItem26_Click_1", "MenuItem28_Click_1", "MenuItem30_Click_1" })
            {
                FormMain form = NewList("F", handler, "Ser" + handler);
                Assert.Equal("DaltaRiaSerial", Lines(form).TableName);
                Assert.True(File.Exists(Path.Combine(dir, "Ser" + handler + ".xml")));
                Assert.False(Harness.Get<TextBox>(form, "q").Visible || Harness.Get<Button>(form, "Plus").Visible || Harness.Get<Button>(form, "Moins").Visible);
                form.Close();
            }
            FormMain doc = NewList("F", "MenuItem25_Click_1", "Kept");
            // Cancel is taken by the serial New's file dialog, which Harness closes with its
            // cancel button.
            Harness.Answer(DialogResult.Cancel);
            Harness.Click(doc, "MenuItem26_Click_1");
            Add(doc, "abc", "2");
            // A quantity of 2 stored as decimal 2 in column 1 shows the document list is still the
            // open one.
            Assert.Equal(2m, Lines(doc).Rows[0][1]);
            doc.Close();
        }

        // Job 6: code, quantity (digits and '.' only, + and -, over 627362 and zero refused), Enter adds the line.
        [Fact]
        public void EncodeDocumentLine()
        {
            FormMain form = NewList("E", "MenuItem29_Click_1", "Encode");
            TextBox code = Harness.Get<TextBox>(form, "code");
            TextBox q = Harness.Get<TextBox>(form, "q");
            code.Text = "abc";
            // Enter in the code field of a document list adds no line: the row count is still zero
            // further on.
            Harness.Call(form, "code_KeyPress_1", code, new KeyPressEventArgs('\r'));
            KeyPressEventArgs letter = new KeyPressEventArgs('x');
            KeyPressEventArgs point = new KeyPressEventArgs('.');
            Harness.Call(form, "q_KeyPress_1", q, letter);
            Harness.Call(form, "q_KeyPress_1", q, point);
            // The key filter marks a letter handled, so it never reaches the box, and lets '.'
            // through.
            Assert.True(letter.Handled);
            Assert.False(point.Handled);
            // From 1, two Plus and one Moins give 1 + 1 + 1 − 1 = 2.
            q.Text = "1";
            Harness.Click(form, "Plus_Click_1");
            Harness.Click(form, "Plus_Click_1");
            Harness.Click(form, "Moins_Click_1");
            Assert.Equal("2", q.Text);
            q.Text = "1";
            Harness.Click(form, "Moins_Click_1");
            Assert.Equal("1", q.Text);

            // One OK per refusal box, in the order of the Adds: 700000 is over the limit, 0 is
            // refused, and an empty code is refused even with a valid quantity.
            Harness.Answer(DialogResult.OK, DialogResult.OK, DialogResult.OK);
            Add(form, "abc", "700000");
            Add(form, "abc", "0");
            Add(form, "", "1");
            Assert.Equal(new[] { "Quantity > 627362 !", "Quantity is null !", "Code is empty !" }, Harness.Seen);
            Assert.Equal(0, Lines(form).Rows.Count);

            code.Text = "abc";
            // lastId goes into the line's third column, as the row check below shows.
            Harness.Set(form, "lastId", "A1");
            q.Text = "2.5";
            // Enter in the quantity field adds the line, with 2.5 parsed as a decimal, then
            // empties the code and resets the quantity to 1.
            Harness.Call(form, "q_KeyPress_1", q, new KeyPressEventArgs('\r'));
            Assert.Equal(new object[] { "abc", 2.5m, "A1" }, Lines(form).Rows[0].ItemArray);
            Assert.Equal("", code.Text);
            Assert.Equal("1", q.Text);
            form.Close();
        }

        // Job 7: Enter in the code field of a serial-number list adds the line at once.
        [Fact]
        public void EncodeSerialNumbers()
        {
            FormMain form = NewList("E", "MenuItem30_Click_1", "Serials");
            TextBox code = Harness.Get<TextBox>(form, "code");
            code.Text = "SN1";
            // Unlike the document list, Enter here adds the line with the code in column 0 and
            // clears the field.
            Harness.Call(form, "code_KeyPress_1", code, new KeyPressEventArgs('\r'));
            Assert.Equal("SN1", Lines(form).Rows[0][0]);
            Assert.Equal("", code.Text);
            form.Close();
        }

        // Jobs 4 and 5: a saved list comes back from File > Open with its lines; a file of another structure or
        // outside the data folder is refused, as is a file that is no list, and a list opened next still shows its
        // lines; leaving a modified list (New, Open, closing) asks to save it. Save with no list open does nothing.
        [Fact]
        public void SaveAndOpenLists()
        {
            FormMain form = Harness.Form("F", dir);
            Harness.Click(form, "MenuItem22_Click_1");
            form.Close();

            form = NewList("F", "MenuItem25_Click_1", "Saved");
            Add(form, "abc", "3");
            Harness.Click(form, "MenuItem22_Click_1");
            Add(form, "def", "4");
            // Yes answers the save prompt and writes def. Cancel then closes the New's file
            // dialog. Seen holds message boxes only, not the file dialog.
            Harness.Answer(DialogResult.Yes, DialogResult.Cancel);
            Harness.Click(form, "MenuItem25_Click_1");
            Assert.Equal("Enregistrer les modifications ?", Harness.Seen.Single());
            form.Close();

            form = Harness.Form("N", dir);
            Harness.Answer(Path.Combine(dir, "Saved.xml"));
            // Another Open handler, on a Dutch form; both lines coming back prove that the Yes
            // above saved def.
            Harness.Click(form, "MenuItem8_Click_1");
            Assert.Equal(new[] { "abc", "def" }, Lines(form).Rows.Cast<DataRow>().Select(r => r[0]));
            Assert.Equal(3m, Lines(form).Rows[0][1]);
            Assert.True(ShowsLines(form));
            Assert.True(Harness.Get<TabPage>(form, "Page1").Enabled);

            Add(form, "ghi", "1");
            // No leaves Saved.xml without ghi. The prompt opens during Close, so Seen is checked
            // after it.
            Harness.Answer(DialogResult.No);
            form.Close();
            Assert.Equal("Wijzigingen bewaren ?", Harness.Seen.Single());

            File.WriteAllText(Path.Combine(dir, "Other.xml"), "<root><item><a>1</a></item></root>");
            form = Harness.Form("E", dir);
            Harness.Answer(Path.Combine(dir, "Saved.xml"));
            // Saved is loaded first, and the refusal below still leaves both pages disabled.
            Harness.Click(form, "MenuItem13_Click_1");
            Harness.Answer(Path.Combine(dir, "Other.xml"), DialogResult.OK);
            Harness.Click(form, "MenuItem13_Click_1");
            Assert.Equal("Invalid structure !", Harness.Seen.Single());
            Assert.False(Harness.Get<TabPage>(form, "Page1").Enabled || Harness.Get<TabPage>(form, "Page2").Enabled);
            // A truncated file that isn't well-formed XML, then an empty root: both are refused
            // the same way, and each pass queues its own OK.
            foreach (string text in new[] { "<DaltaRiaDoc><code>abc", "<root/>" })
            {
                File.WriteAllText(Path.Combine(dir, "Other.xml"), text);
                Harness.Answer(Path.Combine(dir, "Other.xml"), DialogResult.OK);
                Harness.Click(form, "MenuItem13_Click_1");
                Assert.Equal("Invalid structure !", Harness.Seen.Single());
            }
            Harness.Answer(Path.Combine(dir, "Saved.xml"));
            Harness.Click(form, "MenuItem13_Click_1");
            Assert.Equal(new[] { "abc", "def" }, Lines(form).Rows.Cast<DataRow>().Select(r => r[0]));
            Assert.True(ShowsLines(form));

            string other = Harness.NewDir();
            File.Copy(Path.Combine(dir, "Saved.xml"), Path.Combine(other, "Saved.xml"));
            Harness.Answer(Path.Combine(other, "Saved.xml"), DialogResult.OK);
            Harness.Click(form, "MenuItem3_Click_1");
            Assert.StartsWith("Wrong directory !", Harness.Seen.Single());
            form.Close();
        }

        // Job 8: Delete removes the current line, Delete All every line, of a list read back from its file.
        [Fact]
        public void DeleteLines()
        {
            FormMain form = NewList("E", "MenuItem29_Click_1", "Delete");
            Add(form, "abc", "1");
            Add(form, "def", "2");
            Add(form, "ghi", "3");
            // Saved first, so the Open below reads the three lines from Delete.xml with no save
            // prompt.
            Harness.Click(form, "MenuItem24_Click_1");
            Harness.Answer(Path.Combine(dir, "Delete.xml"));
            Harness.Click(form, "MenuItem13_Click_1");
            Harness.Get<TabControl>(form, "pageframe").SelectedIndex = 1;
            Application.DoEvents();
            Harness.Get<DataGrid>(form, "DataGrid1").CurrentRowIndex = 1;
            Harness.Click(form, "Delete_Click");
            // Select() returns current rows only, leaving out rows marked deleted that Rows may
            // still hold.
            Assert.Equal(new[] { "abc", "ghi" }, Lines(form).Select().Select(r => r[0]));
            Harness.Click(form, "DeleteAll_Click_1");
            Assert.Empty(Lines(form).Select());
            // Saved again; the file then lacks abc, so Delete All reaches the file too.
            Harness.Click(form, "MenuItem24_Click_1");
            Assert.DoesNotContain("abc", File.ReadAllText(Path.Combine(dir, "Delete.xml")));
            form.Close();
        }
    }
}
