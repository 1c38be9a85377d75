using System.Data.SqlClient;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using Xunit;

namespace DaltaRia.Tests
{
    public class SqlServerTests
    {
        private static string dir = Harness.NewDir();
        private static string connString = Start();

        // The SQL Server stand-in on a free port of this machine, over a database of three items.
        private static string Start()
        {
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            SqlServer.Program.Listen(port, Harness.Database(dir, "stock.db",
                "insert into stock values ('A1', 'CHAIR RED', 'K1', 'R2', 'R3')",
                "insert into stock values ('A2', 'CHAIR BLUE', 'K0', 'B2', 'B3')",
                "insert into stock values ('B1', 'TABLE', 'T1', 'T2', 'T3')",
                "insert into artfou values ('B1', 'F99')",
                "insert into artlot values ('A2', 'LOT7')"));
            return "server=127.0.0.1," + port + ";database=stock;uid=sa;Connect Timeout=5;pwd=\"x\"";
        }

        // A form behind the licence check, as Load leaves it with validation 3 (sqlConn open on the stand-in).
        private static FormMain Form(params object[] fields)
        {
            SqlConnection conn = new SqlConnection(connString);
            conn.Open();
            FormMain form = Harness.Form("E", dir, "validation", 3, "sqlConn", conn, "connString", connString, "type", "DaltaRiaDoc");
            Harness.Set(form, fields);
            return form;
        }

        private static string Find(FormMain form, string code)
        {
            Harness.Get<TextBox>(form, "code").Text = code;
            return (string)Harness.Call(form, "cherche", code);
        }

        // Job 10: direct lookup by key, indirect lookup through the browse grid, an unknown code, the Config page.
        [Fact]
        public void SqlServerLookup()
        {
            FormMain form = Form();
            Assert.Equal("", Find(form, "t1"));
            Assert.Equal("TABLE", Harness.Get<Label>(form, "s_modele").Text);
            Assert.Equal("B1", Harness.Get<string>(form, "lastId"));

            Harness.Set(form, "searchmode", (short)2);
            Assert.Equal("", Find(form, "chair"));
            DataGrid browse = Harness.Get<DataGrid>(form, "browse");
            Assert.True(browse.Visible);
            browse.CurrentRowIndex = 0;
            Harness.Click(form, "browse_ok_Click_1");
            Assert.Equal("CHAIR BLUE", Harness.Get<Label>(form, "s_modele").Text);
            Assert.Equal("A2", Harness.Get<string>(form, "lastId"));

            Assert.Equal("Item not found !", Find(form, "nothing"));

            Harness.Call(form, "init_config");
            Assert.Contains("SQL Server = 127.0.0.1," + connString.Split(',', ';')[1] + "\r\ndatabase=stock\r\nuid=sa\r\n", Harness.Get<TextBox>(form, "config").Text);
            form.Close();
        }

        // Direct mode: supplier references only for MFACT and MFD, lot numbers only with search_lot OUI.
        [Fact]
        public void DirectLookupBySupplierReferenceAndLot()
        {
            string[][] cases = { new[] { "MFACT", "NON", "F99", "B1" }, new[] { "MFD", "NON", "F99", "B1" }, new[] { "GEST", "NON", "F99", "" },
                                 new[] { "MFACT", "NON", "LOT7", "" }, new[] { "MFACT", "OUI", "LOT7", "A2" }, new[] { "MFACT", "OUI", "F99", "B1" },
                                 new[] { "GEST", "OUI", "LOT7", "A2" }, new[] { "GEST", "OUI", "F99", "" } };
            FormMain form = Form();
            foreach (string[] c in cases)
            {
                Harness.Set(form, "m_appl", c[0], "search_lot", c[1]);
                Assert.Equal(c[3] == "" ? "Item not found !" : "", Find(form, c[2]));
                Assert.Equal(c[3], Harness.Get<string>(form, "lastId"));
            }
            form.Close();
        }

        // The free field of cfg line 12 comes with the item (also from the browse grid) and the button swaps it with
        // the keys; a query error gives the server's message.
        [Fact]
        public void FreeFieldAndQueryError()
        {
            FormMain form = Form("free_field", "s_cle2 + '/' + s_cle3");
            Label free = Harness.Get<Label>(form, "label_freefield");
            Assert.Equal("", Find(form, "k1"));
            Assert.Equal("R2/R3", free.Text);
            Harness.Set(form, "searchmode", (short)3);
            Assert.Equal("", Find(form, "hair"));
            Harness.Get<DataGrid>(form, "browse").CurrentRowIndex = 0;
            Harness.Click(form, "browse_ok_Click_1");
            Assert.Equal("B2/B3", free.Text);

            Harness.Click(form, "button_freefield_Click");
            Assert.True(free.Visible && !Harness.Get<Label>(form, "s_cle1").Visible);
            Harness.Click(form, "button_freefield_Click");
            Assert.True(!free.Visible && Harness.Get<Label>(form, "s_cle1").Visible);

            Harness.Set(form, "free_field", "nope");
            Assert.Contains("no such column: nope", Find(form, "k1"));
            form.Close();
        }
    }
}
