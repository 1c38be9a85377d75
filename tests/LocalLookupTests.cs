/*
 * Tests item lookup against a local SQL Server Compact file holding two stock rows, driving the
 * main form through Harness, which reads, sets and calls its members by name and queues answers
 * for its dialogs. One form and one exclusive connection serve the direct, indirect and occurrence
 * searches and the unknown code in turn, so each step starts from the state the previous step
 * left, such as searchmode.
 */
using System.Data;
using System.Data.SqlServerCe;
using System.Drawing;
using System.Windows.Forms;
using Xunit;

namespace DaltaRia.Tests
{
    public class LocalLookupTests
    {
        // Job 9: item lookup in DaltaRia.sdf (validation 2), direct, indirect and occurrence, the browse grid and
        // an unknown code.
        [Fact]
        public void LocalDatabaseLookup()
        {
            string dir = Harness.NewDir();
            Harness.Database(dir, "DaltaRia.sdf",
                "insert into stock values ('A1', 'CHAIR RED', 'K1', 'R2', 'R3')",
                "insert into stock values ('A2', 'CHAIR BLUE', 'K0', 'B2', 'B3')");
            SqlCeConnection conn = new SqlCeConnection("data source='" + dir + "\\DaltaRia.sdf'; mode=Exclusive;");
            conn.Open();
            FormMain form = Harness.Form("E", dir, "validation", 2, "sdfConn", conn, "connString", "DaltaRia.sdf", "type", "DaltaRiaDoc");
            TextBox code = Harness.Get<TextBox>(form, "code");
            DataGrid browse = Harness.Get<DataGrid>(form, "browse");

            // Lowercase k1 finds the row stored with K1, so direct lookup ignores case, and a
            // found item makes cherche return an empty string.
            code.Text = "k1";
            Assert.Equal("", Harness.Call(form, "cherche", code.Text));
            Assert.Equal("CHAIR RED", Harness.Get<Label>(form, "s_modele").Text);
            Assert.Equal("R3", Harness.Get<Label>(form, "s_cle3").Text);
            Assert.Equal("A1", Harness.Get<string>(form, "lastId"));

            Harness.Set(form, "searchmode", (short)2);
            // Both models start with CHAIR, so the grid opens with two rows instead of the form
            // picking one.
            code.Text = "chair";
            Assert.Equal("", Harness.Call(form, "cherche", code.Text));
            Assert.True(browse.Visible);
            Assert.Equal(2, ((DataTable)browse.DataSource).Rows.Count);
            // The browse grid lays its lines out in its style's columns (the first one 90 px wide, not 75).
            browse.Size = Harness.Get<DataGrid>(form, "DataGrid1").Size;
            Rectangle first = browse.GetCellBounds(0, 0);
            Assert.Equal(0, browse.HitTest(first.Right - 3, first.Top + 3).Column);
            // Row 1 holds CHAIR RED, the first row inserted, so the grid does not keep insertion
            // order.
            browse.CurrentRowIndex = 1;
            Harness.Click(form, "browse_ok_Click_1");
            Assert.False(browse.Visible);
            Assert.Equal("CHAIR RED", Harness.Get<Label>(form, "s_modele").Text);
            Assert.Equal("A1", Harness.Get<string>(form, "lastId"));

            Harness.Set(form, "searchmode", (short)3);
            // hair lies inside CHAIR rather than at its start, and occurrence mode still lists it.
            code.Text = "hair";
            Assert.Equal("", Harness.Call(form, "cherche", code.Text));
            Assert.True(browse.Visible);
            Harness.Click(form, "browse_cancel_Click_1");
            Assert.Equal("", Harness.Get<string>(form, "lastId"));
            Assert.Equal("", code.Text);

            code.Text = "nothing";
            // The queued No answers the not-found question, which leaves the code box cleared.
            Harness.Answer(DialogResult.No);
            Harness.Call(form, "valide_code");
            Assert.Equal("Item not found !\nAccept ?", Harness.Seen[0]);
            Assert.Equal("", code.Text);
            form.Close();
        }
    }
}
