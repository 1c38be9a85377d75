/*
 * Records scanned or typed item codes into an XML file that holds either a document table (code,
 * quantity, item id) or a serial-number table (code only). FormMain_Load reads DaltaRia.cfg from a
 * data directory, checks a SHA-1 digest over the licence fields, gets a six-digit device number
 * from a file under \windows, and sets validation to 1 (no lookup), 2 (local SQL CE database) or 3
 * (SQL Server). On the input page, confirming or leaving the code box runs valide_code, which
 * calls cherche to look the item up. cherche either fills the item labels or opens the browse grid
 * of matches. OK_Click then appends a row to the DataTable bound to DataGrid1. modif marks unsaved
 * rows, and verif_sauve offers ecrire_xml before another file is opened or created and when the
 * form closes. The langue field picks the English, Dutch or French texts through iif_langue and
 * init_langue.
 */
namespace DaltaRia
{
    using Microsoft.Win32;
    using System;
    using System.ComponentModel;
    using System.Data;
    using System.Data.SqlClient;
    using System.Data.SqlServerCe;
    using System.Drawing;
    using System.IO;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using System.Security.Cryptography;
    using System.Text;
    using System.Windows.Forms;
    using System.Xml;

    public class FormMain : Form
    {
        /// <summary>
        /// Folder of the running assembly, with its trailing backslash, set in FormMain_Load; the
        /// two .xsd schemas and DaltaRia.ini are looked up under it.
        /// </summary>
        private string applDir;
        private IContainer components;
        /// <summary>
        /// Data folder, with a trailing backslash. It comes from the first line of DaltaRia.ini, or
        /// from the folder of a chosen DaltaRia.cfg. nouveau and ouvrir only accept files whose
        /// folder equals it, ignoring case. It is empty when no ini exists.
        /// </summary>
        private string dataDir;
        /// <summary>
        /// Full path of the current XML file; lire_xml reads it and ecrire_xml overwrites it.
        /// </summary>
        private string XMLfile;
        private DataGridTableStyle DataGridTableStyleBrowse;
        private DataGridTableStyle DataGridTableStyleDoc;
        private DataGridTableStyle DataGridTableStyleSerial;
        private DataGridTextBoxColumn DataGridTextBoxColumn1;
        private DataGridTextBoxColumn DataGridTextBoxColumn2;
        private DataGridTextBoxColumn DataGridTextBoxColumn3;
        private DataGridTextBoxColumn DataGridTextBoxColumn4;
        /// <summary>
        /// Decimal separator of the current culture, found in FormMain_Load. Quantities are typed
        /// and shown with '.', and every parse first replaces '.' with this character.
        /// </summary>
        private char decimalchar;
        /// <summary>
        /// Config text appended, with the encrypted database name, inside the quoted tail of the
        /// SQL Server connection string.
        /// </summary>
        private string ComplSqlPwdDb;
        /// <summary>
        /// Set just before focus is moved by code, so that code_LostFocus_1 skips its lookup once
        /// and then clears the flag. Without it the same code would be validated twice.
        /// </summary>
        private bool ignoreLostFocus;
        /// <summary>
        /// "E" selects English texts, "N" selects Dutch, and any other value, null included, keeps
        /// the French designer texts.
        /// </summary>
        private string langue;
        /// <summary>
        /// Application code from the config. "MFACT" and "MFD" add the artfou join, and its ref_fou
        /// match, to direct searches. It is also part of the licence digest.
        /// </summary>
        private string m_appl;
        private string m_config;
        /// <summary>
        /// Licence options from the config. They must contain the device number between plus signs,
        /// and they enter the licence digest.
        /// </summary>
        private string m_options;
        /// <summary>
        /// True once rows are added or deleted. lire_xml and ecrire_xml reset it, and verif_sauve
        /// only asks to save while it is true.
        /// </summary>
        private bool modif;
        internal Button Moins;
        internal MainMenu MainMenuE;
        internal MainMenu MainMenuF;
        internal MainMenu MainMenuN;
        internal MenuItem MenuItem1;
        internal MenuItem MenuItem10;
        internal MenuItem MenuItem11;
        internal MenuItem MenuItem12;
        internal MenuItem MenuItem13;
        internal MenuItem MenuItem14;
        internal MenuItem MenuItem15;
        internal MenuItem MenuItem16;
        internal MenuItem MenuItem17;
        internal MenuItem MenuItem18;
        internal MenuItem MenuItem2;
        internal MenuItem MenuItem22;
        internal MenuItem MenuItem23;
        internal MenuItem MenuItem24;
        internal MenuItem MenuItem25;
        internal MenuItem MenuItem26;
        internal MenuItem MenuItem27;
        internal MenuItem MenuItem28;
        internal MenuItem MenuItem29;
        internal MenuItem MenuItem3;
        internal MenuItem MenuItem30;
        internal MenuItem MenuItem4;
        internal MenuItem MenuItem5;
        internal MenuItem MenuItem6;
        internal MenuItem MenuItem7;
        internal MenuItem MenuItem8;
        internal MenuItem MenuItem9;
        internal MenuItem MenuSearchE1;
        internal MenuItem MenuSearchE2;
        internal MenuItem MenuSearchE3;
        internal MenuItem MenuSearchF1;
        internal MenuItem MenuSearchF2;
        internal MenuItem MenuSearchF3;
        internal MenuItem MenuSearchN1;
        internal MenuItem MenuSearchN2;
        internal MenuItem MenuSearchN3;
        /// <summary>
        /// Default quantity text from the config; it is put back into q after each added row.
        /// </summary>
        private string qdef;
        /// <summary>
        /// 1 = exact match on id, keys (and supplier ref or lot), taking the first row; 2 = prefix
        /// match; 3 = substring match. Set by the Search menu items and read only by cherche.
        /// </summary>
        private short searchmode;
        /// <summary>
        /// "OUI" adds the artlot join so lot labels also match in direct search. cherche forces
        /// "NON" whenever the local database is used.
        /// </summary>
        private string search_lot;
        /// <summary>
        /// 1 = no item lookup, 2 = lookups through sdfConn, 3 = lookups through sqlConn. Chosen
        /// once in FormMain_Load.
        /// </summary>
        private int validation;
        /// <summary>
        /// Name of the first table of the open file, "DaltaRiaDoc" or "DaltaRiaSerial". Serial
        /// files skip item lookup and quantity entry.
        /// </summary>
        private string type;
        /// <summary>
        /// Six-digit device number read from \windows\PocketCe.; the licence options must list it.
        /// </summary>
        private string termNo;
        /// <summary>
        /// s_id of the item last found by cherche or picked in the browse grid; OK_Click stores it
        /// in the third column of a document row and then clears it.
        /// </summary>
        private string lastId;
        /// <summary>
        /// Hit type of the last mouse press on the browse grid, kept for the following Click event.
        /// </summary>
        private DataGrid.HitTestType hit;
        private SqlConnection sqlConn;
        private SqlCeConnection sdfConn;
        internal Label LabelQ;
        /// <summary>
        /// SystemParametersInfo from coredll.dll, declared with a string buffer; only
        /// GetPlatformName calls it.
        /// </summary>
        [DllImport("coredll.dll", EntryPoint="SystemParametersInfo", SetLastError=true)]
        private static extern int SystemParametersInfoString(int uiAction, int uiParam, StringBuilder pvParam, int fWinIni);
        private DataGrid DataGrid1;
        internal Button Delete;
        internal Button DeleteAll;
        private Label Fichier;
        private Label Licence;
        private DataGrid browse;
        internal Button browse_cancel;
        internal Button browse_ok;
        internal Label s_cle3;
        internal Label s_cle2;
        internal Label s_cle1;
        internal Label s_modele;
        internal Button OK;
        internal Label LabelCode;
        internal Button Plus;
        internal TextBox q;
        internal TextBox code;
        internal TextBox config;
        private TabControl pageframe;
        private TabPage Page1;
        private TabPage Page2;
        internal ProgressBar Prog;
        private TabPage Page3;
        private DataGridTextBoxColumn DataGridBrowse1;
        private DataGridTextBoxColumn DataGridBrowse2;
        private DataGridTextBoxColumn DataGridBrowse3;
        private DataGridTextBoxColumn DataGridBrowse4;
        private DataGridTextBoxColumn DataGridBrowse5;
        /// <summary>
        /// Either "No Connection", a local database file name ending in .sdf, or a SQL Server
        /// string containing "server=", "database=" and ";Connect Timeout". FormMain_Load extends
        /// the last form with a quoted, encrypted tail before opening it.
        /// </summary>
        private string connString;
        internal Label label_freefield;
        private Button button_freefield;
        /// <summary>
        /// Extra column expression from the last config line, trimmed. When it is non-empty and SQL
        /// Server is used, cherche selects it as free_field.
        /// </summary>
        private string free_field = "";
        /// <summary>
        /// Whether label_freefield is shown in place of the three key labels.
        /// </summary>
        private bool free_field_visible;
        private decimal versionOS;
        /// <summary>
        /// File name part of a path, via FileInfo.Name; "\My Documents\Doc1.xml" gives "Doc1.xml".
        /// </summary>
        private string JustFName(string cFileName)
        {
            FileInfo info = new FileInfo(cFileName);
            return info.Name;
        }

        /// <summary>
        /// Folder of a path without a trailing backslash, so callers add "\" before comparing it
        /// with dataDir.
        /// </summary>
        private string JustPath(string cFileName)
        {
            FileInfo info = new FileInfo(cFileName);
            return info.DirectoryName;
        }

        /// <summary>
        /// Trims the path and drops only the last extension: "a.b.xml" gives "a.b", and a name with
        /// no dot comes back whole.
        /// </summary>
        private string JustStem(string cPath)
        {
            string str = this.JustFName(cPath.Trim());
            if (str.IndexOf(".") == -1)
            {
                return str;
            }
            return str.Substring(0, str.LastIndexOf('.'));
        }

        private int Len(string s)
        {
            return s.Length;
        }

        private string UCase(string s)
        {
            return s.ToUpper();
        }

        /// <summary>
        /// True only for the characters '0' to '9'; q_KeyPress_1 uses it to filter quantity keys.
        /// </summary>
        private bool IsNumeric(char c)
        {
            return (c >= '0') && !(c > '9');
        }

        public FormMain()
        {
            this.InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Plays \windows\&lt;fichier&gt;.wav through Sound only when both that file and
        /// coredll.dll exist, so on other systems the call does nothing.
        /// </summary>
        private void play(string fichier)
        {
            if (File.Exists(@"\windows\coredll.dll") & File.Exists(@"\windows\" + fichier + ".wav"))
            {
                Sound sound = new Sound(@"\windows\" + fichier + ".wav");
                sound.Play();
            }
        }

        /// <summary>
        /// VB-style helpers: Chr turns a code into a one-character string (Chr(13) + Chr(10) is the
        /// line break used on the config page), and Asc returns the code of the first character.
        /// </summary>
        private string Chr(int i)
        {
            return Convert.ToChar(i).ToString();
        }

        private int Asc(string c)
        {
            return Convert.ToInt32(c[0]);
        }

        private string crypt(string chaine1)
        {
            int num1;
            string str2 = "";
            string[] strArray1 = new string[] { "CRYPT_KEY_PLACEHOLDER" };
            string str = string.Concat(strArray1);
            str = str.PadRight(this.Len(chaine1));
            for (num1 = 1; num1 <= this.Len(chaine1); num1++)
            {
                int num2 = (this.Asc(chaine1.Substring(-1 + num1, 1)) + num1) + this.Asc(str.Substring(-1 + (1 + (this.Len(chaine1) - num1)), 1));
                if ((num2 > 1) & (num2 < 0xff))
                {
                    str2 = str2 + this.Chr(num2);
                }
            }
            return str2;
        }

        /// <summary>
        /// Zero-based and -1 when absent, unlike VB InStr; callers add the offsets needed to feed
        /// Mid.
        /// </summary>
        private int InStr(string s1, string s2)
        {
            return s1.IndexOf(s2);
        }

        /// <summary>
        /// One-based start like VB Mid: Mid("ABCDEF", 2, 3) is "BCD". It throws when the range runs
        /// past the string.
        /// </summary>
        private string Mid(string s, int x, int y)
        {
            return s.Substring(x - 1, y);
        }

        /// <summary>
        /// Asks the system for a platform name in a 256-character buffer. A zero result or any
        /// exception gives "Unknown platform". Callers compare the result with "PocketPC" to choose
        /// window size, layout offsets and how the save dialog is filled.
        /// </summary>
        private string GetPlatformName()
        {
            try
            {
                StringBuilder pvParam = new StringBuilder(0x100);
                if (SystemParametersInfoString(0x101, pvParam.Capacity, pvParam, 0) != 0)
                {
                    return pvParam.ToString();
                }
            }
            catch
            {
            }
            return "Unknown platform";
        }

        /// <summary>
        /// Runs only for a non-empty code. A non-empty result from cherche is an error or not-found
        /// message, and the user may still keep the code (the default button is No). On No the code
        /// is cleared and focus returns to it; on success a sound plays.
        /// </summary>
        private void valide_code()
        {
            string message = "";
            if (this.code.Text != "")
            {
                message = this.cherche(this.code.Text);
                if (message != "")
                {
                    string question = message + "\n" + this.iif_langue("Accept ?", "Toestemmen ?", "Accepter ?");
                    if (MessageBox.Show(question, "DaltaRia", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.No)
                    {
                        this.code.Text = "";
                        this.code.Focus();
                        return;
                    }
                }
                else
                {
                    this.play("Default");
                }
                // The flag is raised before q takes focus, because that focus move fires
                // code_LostFocus_1, which would otherwise run the lookup again.
                this.ignoreLostFocus = true;
                this.q.Focus();
                this.q.SelectAll();
                this.ignoreLostFocus = false;
            }
        }

        /// <summary>
        /// Only for lookup modes 2 and 3. It binds the five browse column styles by position to the
        /// first five result columns. Browse queries select s_modele, s_cle1, s_cle2, s_cle3 and
        /// s_id in that order, matching the Modèle, Clé1-3 and Id headers.
        /// </summary>
        private void browse_style()
        {
            if ((this.validation == 2) | (this.validation == 3))
            {
                DataTable table = (DataTable)this.browse.DataSource;
                this.DataGridTableStyleBrowse.MappingName = table.TableName;
                this.DataGridTableStyleBrowse.GridColumnStyles[0].MappingName = "";
                this.DataGridTableStyleBrowse.GridColumnStyles[1].MappingName = "";
                this.DataGridTableStyleBrowse.GridColumnStyles[2].MappingName = "";
                this.DataGridTableStyleBrowse.GridColumnStyles[3].MappingName = "";
                this.DataGridTableStyleBrowse.GridColumnStyles[4].MappingName = "";
                this.DataGridTableStyleBrowse.GridColumnStyles[0].MappingName = table.Columns[0].ColumnName;
                this.DataGridTableStyleBrowse.GridColumnStyles[1].MappingName = table.Columns[1].ColumnName;
                this.DataGridTableStyleBrowse.GridColumnStyles[2].MappingName = table.Columns[2].ColumnName;
                this.DataGridTableStyleBrowse.GridColumnStyles[3].MappingName = table.Columns[3].ColumnName;
                this.DataGridTableStyleBrowse.GridColumnStyles[4].MappingName = table.Columns[4].ColumnName;
                // Setting DataSource to null and back makes the grid rebind with the style just
                // renamed.
                this.browse.DataSource = null;
                this.browse.DataSource = table;
            }
        }

        /// <summary>
        /// Loads XMLfile into a new DataSet and binds its first table to DataGrid1. Returns false
        /// when that table is neither DaltaRiaDoc nor DaltaRiaSerial. The progress steps
        /// 1+2+1+2+1+1 add up to 8, the bar's normal Maximum.
        /// </summary>
        private bool lire_xml()
        {
            this.Update();
            this.Prog.Visible = true;
            this.Prog.Value = this.Prog.Value + 1;
            FileStream stream = new FileStream(this.XMLfile, FileMode.Open);
            this.Prog.Value = this.Prog.Value + 2;
            XmlTextReader reader = new XmlTextReader(stream);
            // With no resolver, external references in the file are not fetched.
            reader.XmlResolver = null;
            this.Prog.Value = this.Prog.Value + 1;
            DataSet set = new DataSet();
            try
            {
                set.ReadXml(reader);
            }
            catch
            {
                // On a parse failure the empty DataSet gets one unnamed table below, so the name
                // check rejects the file instead of failing on a missing table.
                set = new DataSet();
            }
            this.Prog.Value = this.Prog.Value + 2;
            reader.Close();
            stream.Close();
            this.Prog.Value = this.Prog.Value + 1;
            if (set.Tables.Count == 0)
            {
                set.Tables.Add();
            }
            if ((set.Tables[0].TableName != "DaltaRiaDoc") & (set.Tables[0].TableName != "DaltaRiaSerial"))
            {
                this.Prog.Visible = false;
                this.Prog.Value = 0;
                MessageBox.Show(this.iif_langue("Invalid structure !", "Structure is ongeldig !", "Structure incorrecte !"));
                return false;
            }
            this.type = set.Tables[0].TableName;
            if (this.type == "DaltaRiaDoc")
            {
                this.DataGridTableStyleDoc.MappingName = set.Tables[0].TableName;
            }
            else
            {
                this.DataGridTableStyleSerial.MappingName = set.Tables[0].TableName;
            }
            // All mappings are cleared first; then only the style set matching the file type is
            // pointed at the real columns, by position.
            this.DataGridTableStyleDoc.GridColumnStyles[0].MappingName = "";
            this.DataGridTableStyleDoc.GridColumnStyles[1].MappingName = "";
            this.DataGridTableStyleDoc.GridColumnStyles[2].MappingName = "";
            this.DataGridTextBoxColumn4.MappingName = "";
            if (this.type == "DaltaRiaDoc")
            {
                this.DataGridTableStyleDoc.GridColumnStyles[0].MappingName = set.Tables[0].Columns[0].ColumnName;
                this.DataGridTableStyleDoc.GridColumnStyles[1].MappingName = set.Tables[0].Columns[1].ColumnName;
                this.DataGridTableStyleDoc.GridColumnStyles[2].MappingName = set.Tables[0].Columns[2].ColumnName;
            }
            else
            {
                this.DataGridTextBoxColumn4.MappingName = set.Tables[0].Columns[0].ColumnName;
            }
            this.DataGrid1.DataSource = set.Tables[0];
            this.DataGrid1.Refresh();
            this.Prog.Value = this.Prog.Value + 1;
            // init_config rebuilds the config page, then the file path, namespace, table name and
            // each column's name and type are appended.
            this.init_config();
            this.config.Text = this.config.Text + this.iif_langue("XML file :", "XML bestand :", "Fichier XML :") + this.Chr(13) + this.Chr(10);
            this.config.Text = this.config.Text + this.XMLfile + this.Chr(13) + this.Chr(10);
            this.config.Text = this.config.Text + "NameSpace = " + set.Tables[0].Namespace + this.Chr(13) + this.Chr(10);
            this.config.Text = this.config.Text + "TableName = " + set.Tables[0].TableName + this.Chr(13) + this.Chr(10);
            int index = 1;
            while (index <= set.Tables[0].Columns.Count)
            {
                this.config.Text = this.config.Text + set.Tables[0].Columns[index - 1].ColumnName + " = " + set.Tables[0].Columns[index - 1].DataType.ToString() + this.Chr(13) + this.Chr(10);
                index++;
            }
            // Quantity entry and the +/- buttons are shown only for document files.
            this.LabelQ.Visible = this.type == "DaltaRiaDoc";
            this.q.Visible = this.type == "DaltaRiaDoc";
            this.Plus.Visible = this.type == "DaltaRiaDoc";
            this.Moins.Visible = this.type == "DaltaRiaDoc";
            this.Prog.Visible = false;
            this.Prog.Value = 0;
            this.modif = false;
            return true;
        }

        /// <summary>
        /// Parses the text of the quantity box after swapping '.' for the decimal separator and
        /// accepts values below 627362. Text that does not parse gives false.
        /// </summary>
        private bool acceptNum(string s)
        {
            bool flag1 = false;
            try
            {
                flag1 = Convert.ToDecimal(this.q.Text.Replace(".", decimalchar.ToString())) < 627362m;
            }
            catch
            {
            }
            return flag1;
        }

        /// <summary>
        /// SHA-1 of the Encoding.Default bytes, written as two lowercase hex digits per byte and
        /// then uppercased: 40 characters. It checks both the device file and the licence line of
        /// the config.
        /// </summary>
        private string xsha1(string text)
        {
            SHA1 sha = new SHA1CryptoServiceProvider();
            byte[] bytes = Encoding.Default.GetBytes(text);
            byte[] hash = sha.ComputeHash(bytes);
            string result = "";
            foreach (byte b in hash)
            {
                result += string.Format("{0:x2}", b);
            }
            return result.ToUpper();
        }

        /// <summary>
        /// Drops the browse result: clears the item labels and lastId, hides the grid and its
        /// buttons, shows OK again, and returns to an empty code box.
        /// </summary>
        private void browse_cancel_Click_1(object sender, EventArgs e)
        {
            this.s_modele.Text = "";
            this.s_cle1.Text = "";
            this.s_cle2.Text = "";
            this.s_cle3.Text = "";
            this.lastId = "";
            this.browse.Visible = false;
            this.browse_ok.Visible = false;
            this.browse_cancel.Visible = false;
            this.OK.Visible = true;
            this.code.Text = "";
            this.code.Focus();
        }

        /// <summary>
        /// Picks the current row only when the preceding mouse press hit a cell, so clicks on
        /// headers or scroll bars only move within the grid.
        /// </summary>
        private void browse_Click(object sender, EventArgs e)
        {
            if (this.hit == DataGrid.HitTestType.Cell)
            {
                this.browse_ok_Click_1(this, e);
            }
        }

        private void browse_MouseDown(object sender, MouseEventArgs e)
        {
            this.hit = this.browse.HitTest(e.X, e.Y).Type;
        }

        /// <summary>
        /// Copies the selected result row into the labels by column name. free_field is read only
        /// under the same condition that made cherche add that column to the query. Focus then
        /// moves to the quantity.
        /// </summary>
        private void browse_ok_Click_1(object sender, EventArgs e)
        {
            if ((this.validation == 2) | (this.validation == 3))
            {
                DataTable dataSource = (DataTable)this.browse.DataSource;
                DataRow row = dataSource.Rows[this.browse.CurrentRowIndex];
                this.s_modele.Text = row["s_modele"].ToString();
                this.s_cle1.Text = row["s_cle1"].ToString();
                this.s_cle2.Text = row["s_cle2"].ToString();
                this.s_cle3.Text = row["s_cle3"].ToString();
                if (this.validation == 3 && this.free_field != "")
                {
                    this.label_freefield.Text = row["free_field"].ToString();
                }
                this.lastId = row["s_id"].ToString();
                this.browse.Visible = false;
                this.browse_ok.Visible = false;
                this.browse_cancel.Visible = false;
            }
            this.q.Focus();
            this.q.SelectAll();
            this.OK.Visible = true;
        }

        /// <summary>
        /// Swaps label_freefield with the three key labels in the same area; the button text shows
        /// which way the next click goes.
        /// </summary>
        private void button_freefield_Click(object sender, EventArgs e)
        {
            this.free_field_visible = !this.free_field_visible;
            if (this.free_field_visible)
            {
                this.button_freefield.Text = "<";
            }
            else
            {
                this.button_freefield.Text = ">";
            }
            this.label_freefield.Visible = this.free_field_visible;
            this.s_cle1.Visible = !this.free_field_visible;
            this.s_cle2.Visible = !this.free_field_visible;
            this.s_cle3.Visible = !this.free_field_visible;
        }

        /// <summary>
        /// Looks up the code and returns "" on success, when nothing is to be checked, or when the
        /// browse grid is opened; otherwise it returns a message. Quotes are removed from the code
        /// box, and the labels and lastId are cleared first, so a failed search never leaves an
        /// earlier item showing.
        /// </summary>
        private string cherche(string chaine)
        {
            this.code.Text = this.code.Text.Replace("'", "");
            string query = "";
            this.s_modele.Text = "";
            this.s_cle1.Text = "";
            this.s_cle2.Text = "";
            this.s_cle3.Text = "";
            this.label_freefield.Text = "";
            this.lastId = "";
            // No lookup without a database (validation 1) or for serial files.
            if ((this.validation == 1) | (this.type != "DaltaRiaDoc"))
            {
                return "";
            }
            if (this.validation == 2)
            {
                this.search_lot = "NON";
            }
            switch (this.searchmode)
            {
                case 1:
                    if (this.search_lot != "OUI")
                    {
                        if ((this.m_appl == "MFACT") | (this.m_appl == "MFD"))
                        {
                            query = "select top 1 s_id,s_modele,s_cle1,s_cle2,s_cle3 from stock (NOLOCK) left join artfou (NOLOCK) on (s_id=id_art) where (s_id='@CODE@') or (s_cle1='@CODE@') or (s_cle2='@CODE@') or (s_cle3='@CODE@') or (ref_fou='@CODE@') order by s_id";
                        }
                        else
                        {
                            query = "select top 1 s_id,s_modele,s_cle1,s_cle2,s_cle3 from stock (NOLOCK) where (s_id='@CODE@') or (s_cle1='@CODE@') or (s_cle2='@CODE@') or (s_cle3='@CODE@') order by s_id";
                        }
                    }
                    else if ((this.m_appl == "MFACT") | (this.m_appl == "MFD"))
                    {
                        query = "select top 1 stock.s_id,stock.s_modele,stock.s_cle1,stock.s_cle2,stock.s_cle3 from stock (NOLOCK) left join artfou (NOLOCK) on (stock.s_id=artfou.id_art) left join artlot (NOLOCK) on (stock.s_id=artlot.id_art) where (stock.s_id='@CODE@') or (stock.s_cle1='@CODE@') or (stock.s_cle2='@CODE@') or (stock.s_cle3='@CODE@') or (artfou.ref_fou='@CODE@') or (artlot.lib='@CODE@') order by stock.s_id";
                    }
                    else
                    {
                        query = "select top 1 stock.s_id,stock.s_modele,stock.s_cle1,stock.s_cle2,stock.s_cle3 from stock (NOLOCK) left join artlot (NOLOCK) on (stock.s_id=artlot.id_art) where (stock.s_id='@CODE@') or (stock.s_cle1='@CODE@') or (stock.s_cle2='@CODE@') or (stock.s_cle3='@CODE@') or (artlot.lib='@CODE@') order by stock.s_id";
                    }
                    break;

                case 2:
                    query = "select s_modele,s_cle1,s_cle2,s_cle3,s_id from stock (NOLOCK) where (s_modele like '@CODE@%') or (s_id like '@CODE@%') or (s_cle1 like '@CODE@%') or (s_cle2 like '@CODE@%') or (s_cle3 like '@CODE@%') order by s_cle1";
                    break;

                case 3:
                    query = "select s_modele,s_cle1,s_cle2,s_cle3,s_id from stock (NOLOCK) where (s_modele like '%@CODE@%') or (s_id like '%@CODE@%') or (s_cle1 like '%@CODE@%') or (s_cle2 like '%@CODE@%') or (s_cle3 like '%@CODE@%') order by s_cle1";
                    break;
            }
            // The config expression is spliced in before the from clause as an extra free_field
            // column; each template contains " from " once.
            if ((this.validation == 3) && (this.free_field != ""))
            {
                query = query.Replace(" from ", "," + this.free_field + " as free_field from ");
            }
            // Turns the markers into one parameter, so the code value itself is not pasted into
            // the SQL text. For example, '%@CODE@%' becomes '%' + @code + '%' and '@CODE@' becomes
            // @code.
            query = query.Replace("'%@CODE@%'", "'%' + @code + '%'").Replace("'@CODE@%'", "@code + '%'").Replace("'@CODE@'", "@code");
            DataSet set = new DataSet();
            if (this.validation == 2)
            {
                // top 1 and the NOLOCK hints are removed for the local database. In direct mode
                // several rows can then come back, but only the first is used because browse opens
                // only when searchmode is above 1.
                query = query.Replace("top 1", "");
                query = query.Replace("(NOLOCK)", "");
                SqlCeDataAdapter adapterCe = new SqlCeDataAdapter();
                try
                {
                    adapterCe.SelectCommand = new SqlCeCommand(query, this.sdfConn);
                    // The code is matched in upper case.
                    adapterCe.SelectCommand.Parameters.Add(new SqlCeParameter("@code", this.code.Text.ToUpper()));
                    adapterCe.Fill(set);
                }
                catch (SqlCeException exception)
                {
                    return exception.Message;
                }
            }
            if (this.validation == 3)
            {
                SqlDataAdapter adapter = new SqlDataAdapter();
                try
                {
                    adapter.SelectCommand = new SqlCommand(query, this.sqlConn);
                    adapter.SelectCommand.Parameters.Add(new SqlParameter("@code", this.code.Text.ToUpper()));
                    adapter.Fill(set);
                }
                catch (SqlException exception)
                {
                    return exception.Message;
                }
            }
            if (set.Tables.Count == 0)
            {
                return "No table returned !";
            }
            if (set.Tables[0].Rows.Count == 0)
            {
                return this.iif_langue("Item not found !", "Artikel niet gevonden !", "Article non trouvé !");
            }
            // Prefix and substring searches with more than one hit show the browse grid and hide
            // OK until a row is picked or cancelled.
            if ((this.searchmode > 1) & (set.Tables[0].Rows.Count > 1))
            {
                this.browse.DataSource = set.Tables[0];
                this.browse_style();
                this.browse.Visible = true;
                this.browse_ok.Visible = true;
                this.browse_cancel.Visible = true;
                this.OK.Visible = false;
                return "";
            }
            // A single hit, or the first row of a direct search, fills the labels and lastId.
            this.s_modele.Text = set.Tables[0].Rows[0]["s_modele"].ToString();
            this.s_cle1.Text = set.Tables[0].Rows[0]["s_cle1"].ToString();
            this.s_cle2.Text = set.Tables[0].Rows[0]["s_cle2"].ToString();
            this.s_cle3.Text = set.Tables[0].Rows[0]["s_cle3"].ToString();
            if ((this.validation == 3) && (this.free_field != ""))
            {
                this.label_freefield.Text = set.Tables[0].Rows[0]["free_field"].ToString();
            }
            this.lastId = set.Tables[0].Rows[0]["s_id"].ToString();
            return "";
        }

        /// <summary>
        /// Enter or Tab in the code box adds a serial file row at once through OK_Click. For
        /// document files it runs the lookup, with the flag raised so the focus move inside
        /// valide_code is not treated as a second exit. Handled keeps the key out of the multiline
        /// box.
        /// </summary>
        private void code_KeyPress_1(object sender, KeyPressEventArgs e)
        {
            if ((e.KeyChar == '\r') | (e.KeyChar == '\t'))
            {
                if (this.type == "DaltaRiaSerial")
                {
                    this.OK_Click(this, null);
                }
                else
                {
                    this.ignoreLostFocus = true;
                    this.valide_code();
                }
                e.Handled = true;
            }
        }

        /// <summary>
        /// Leaving the code box by hand runs the lookup. When the flag is set, the exit is consumed
        /// once and the flag cleared.
        /// </summary>
        private void code_LostFocus_1(object sender, EventArgs e)
        {
            if (!this.ignoreLostFocus)
            {
                this.valide_code();
                return;
            }
            this.ignoreLostFocus = false;
        }

        /// <summary>
        /// Deletes the grid's current row from the bound table and marks the data changed; an empty
        /// table is left alone.
        /// </summary>
        private void Delete_Click(object sender, EventArgs e)
        {
            DataTable dataSource = (DataTable)this.DataGrid1.DataSource;
            if (dataSource.Rows.Count > 0)
            {
                DataRow row = dataSource.Rows[this.DataGrid1.CurrentRowIndex];
                row.Delete();
                this.modif = true;
            }
        }

        /// <summary>
        /// Deletes rows from the front of the bound table while any remain.
        /// </summary>
        private void DeleteAll_Click_1(object sender, EventArgs e)
        {
            DataTable dataSource = (DataTable)this.DataGrid1.DataSource;
            while (dataSource.Rows.Count > 0)
            {
                DataRow row = dataSource.Rows[0];
                row.Delete();
                this.modif = true;
            }
        }

        /// <summary>
        /// Does nothing when no table is bound. Otherwise it overwrites XMLfile (FileMode.Create)
        /// with the owning DataSet in UTF-16 with an inline schema, so lire_xml can rebuild the
        /// column types. The steps add 7 to the bar; called from nouveau, the bar starts at 4 of 20
        /// and reaches 11.
        /// </summary>
        private void ecrire_xml()
        {
            if (this.DataGrid1.DataSource == null)
            {
                return;
            }
            this.Update();
            this.Prog.Visible = true;
            this.Prog.Value = this.Prog.Value + 1;
            DataTable dataSource = (DataTable)this.DataGrid1.DataSource;
            DataSet dataSet = dataSource.DataSet;
            this.Prog.Value = this.Prog.Value + 1;
            FileStream stream = new FileStream(this.XMLfile, FileMode.Create);
            this.Prog.Value = this.Prog.Value + 1;
            XmlTextWriter writer = new XmlTextWriter(stream, Encoding.Unicode);
            this.Prog.Value = this.Prog.Value + 2;
            dataSet.WriteXml(writer, XmlWriteMode.WriteSchema);
            this.Prog.Value = this.Prog.Value + 1;
            writer.Close();
            this.Prog.Value = this.Prog.Value + 1;
            stream.Close();
            this.Prog.Visible = false;
            this.Prog.Value = 0;
            this.modif = false;
        }

        /// <summary>
        /// Asks only when modif is set, with Yes as the default. Answering No leaves the changes
        /// unsaved and modif unchanged.
        /// </summary>
        private void verif_sauve()
        {
            if (!this.modif)
            {
                return;
            }
            string question = this.iif_langue("Save changes ?", "Wijzigingen bewaren ?", "Enregistrer les modifications ?");
            if (MessageBox.Show(question, "DaltaRia", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.No)
            {
                return;
            }
            this.ecrire_xml();
        }

        /// <summary>
        /// Creates an empty file of the given type. It asks to save the current one, lets the user
        /// pick a name, and requires the file to sit directly in dataDir. On PocketPC the folder
        /// goes into FileName itself; elsewhere InitialDirectory is used.
        /// </summary>
        private void nouveau(string le_type)
        {
            this.verif_sauve();
            SaveFileDialog dialog = new SaveFileDialog();
            dialog.Filter = "*.xml|*.xml";
            if (this.GetPlatformName() != "PocketPC")
            {
                dialog.InitialDirectory = this.dataDir;
                if (le_type == "DaltaRiaDoc")
                {
                    dialog.FileName = "Doc1";
                }
                else
                {
                    dialog.FileName = "Ser1";
                }
            }
            else if (le_type == "DaltaRiaDoc")
            {
                dialog.FileName = this.dataDir + "Doc1";
            }
            else
            {
                dialog.FileName = this.dataDir + "Ser1";
            }
            if (dialog.ShowDialog() != DialogResult.Cancel)
            {
                string fileName = dialog.FileName;
                // Adds ".xml" unless the last four characters already read .XML in any case;
                // "Doc1" becomes "Doc1.xml".
                if (this.Mid(this.UCase(fileName), this.Len(fileName) - 3, 4) != ".XML")
                {
                    fileName += ".xml";
                }
                if (this.JustPath(fileName).ToUpper() + @"\" != this.UCase(this.dataDir))
                {
                    MessageBox.Show(this.iif_langue("Wrong directory !", "Map is ongeldig !", "Répertoire incorrect !") + "\n" + this.JustPath(fileName).ToUpper());
                    return;
                }
                // An existing file of that name is deleted. The table comes from the type's .xsd,
                // is written once, and is read back through lire_xml, so new and opened files get
                // their grid styles and config page the same way.
                this.type = le_type;
                if (File.Exists(fileName))
                {
                    File.Delete(fileName);
                }
                this.Update();
                // The bar is widened to 20 for the extra steps and set back to 8 at the end for
                // the normal read and write.
                this.Prog.Maximum = 20;
                this.Prog.Visible = true;
                DataSet set = new DataSet();
                this.Prog.Value = 1;
                set.ReadXmlSchema(this.applDir + this.type + ".xsd");
                this.Prog.Value = 2;
                this.DataGrid1.DataSource = set.Tables[0];
                this.Prog.Value = 3;
                this.XMLfile = fileName;
                this.Prog.Value = 4;
                this.ecrire_xml();
                this.Fichier.Text = this.JustStem(fileName);
                this.Page1.Enabled = true;
                this.Page2.Enabled = true;
                this.lire_xml();
                this.pageframe.SelectedIndex = 0;
                this.code.Focus();
                this.Prog.Visible = false;
                this.Prog.Maximum = 8;
                this.Prog.Value = 0;
            }
        }

        /// <summary>
        /// Opens an existing XML file from dataDir after offering to save the current one. The
        /// input and list pages stay enabled only when lire_xml accepts the file's structure.
        /// </summary>
        private void ouvrir()
        {
            this.verif_sauve();
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.InitialDirectory = this.dataDir;
            dialog.Filter = "*.xml|*.xml";
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                if (this.JustPath(dialog.FileName).ToUpper() + @"\" != this.UCase(this.dataDir))
                {
                    MessageBox.Show(this.iif_langue("Wrong directory !", "Map is ongeldig !", "Répertoire incorrect !") + "\n" + this.JustPath(dialog.FileName));
                    return;
                }
                this.Fichier.Text = this.JustStem(dialog.FileName);
                this.XMLfile = dialog.FileName;
                bool loaded = this.lire_xml();
                this.Page1.Enabled = loaded;
                this.Page2.Enabled = loaded;
                if (loaded)
                {
                    this.pageframe.SelectedIndex = 0;
                    this.code.Focus();
                }
            }
        }

        /// <summary>
        /// Closing offers to save unsaved rows; the close itself is never cancelled.
        /// </summary>
        private void FormMain_Closing(object sender, CancelEventArgs e)
        {
            this.verif_sauve();
        }

        /// <summary>
        /// Startup. It sizes the layout, checks the OS, gets the device number, reads and checks
        /// the config, opens the chosen database, then sets the language and the quantity defaults.
        /// Each fatal check shows a message and calls Application.Exit.
        /// </summary>
        private void FormMain_Load(object sender, EventArgs e)
        {
            // Outside PocketPC the window is made normal and sized to the screen's working area.
            if (this.GetPlatformName() != "PocketPC")
            {
                this.WindowState = FormWindowState.Normal;
                this.Width = Screen.PrimaryScreen.WorkingArea.Width;
                this.Height = Screen.PrimaryScreen.WorkingArea.Height;
            }
            this.Page1.Enabled = false;
            this.Page2.Enabled = false;
            this.applDir = Assembly.GetExecutingAssembly().GetName().CodeBase;
            // CodeBase is cut after its last backslash: "\Program Files\DaltaRia\DaltaRia.exe"
            // gives "\Program Files\DaltaRia\".
            this.applDir = this.applDir.Substring(0, this.applDir.LastIndexOf(@"\") + 1);

            this.versionOS = System.Environment.OSVersion.Version.Major + (System.Environment.OSVersion.Version.Minor / 100);
            if (this.versionOS < 4)
            {
                MessageBox.Show(@"OS on PDA not supported : " + System.Environment.OSVersion.ToString() + " !");
                Application.Exit();
                return;
            }

            // creation du fichier .ce qui va defini le pda par son numero
            if (!File.Exists(@"\windows\PocketCe."))
            {
                // The new number is 1 to 999998 (Next excludes its upper bound), padded to six
                // digits. 4217 is written as "004217", followed by the SHA-1 of "|004217|" on the
                // second line.
                Random random = new Random();
                int value = random.Next(1, 999999);

                StreamWriter WriteStream = new StreamWriter(@"\windows\PocketCe.");

                WriteStream.WriteLine(value.ToString().PadLeft(6, '0'));
                WriteStream.WriteLine(this.xsha1("|" + value.ToString().PadLeft(6, '0') + "|"));

                WriteStream.Close();
            }

            StreamReader ReadStream = new StreamReader(@"\windows\PocketCe.");
            this.termNo = ReadStream.ReadLine();
            string s2 = ReadStream.ReadLine();
            ReadStream.Close();
            // When the stored digest does not match the number, the file is replaced with a fresh
            // random number, so an edited number does not survive.
            if (s2 != this.xsha1("|" + this.termNo + "|"))
            {
                File.Delete(@"\windows\PocketCe.");
                Random random2 = new Random();
                int value = random2.Next(1, 999999);
                StreamWriter writer2 = new StreamWriter(@"\windows\PocketCe.");
                this.termNo = value.ToString().PadLeft(6, '0');
                writer2.WriteLine(this.termNo);
                writer2.WriteLine(this.xsha1("|" + this.termNo + "|"));
                writer2.Close();
            }

            // Sizes and centres the controls from the form's size; the +24 terms and fixed offsets
            // are fitted to the designer positions.
            this.config.ScrollBars = ScrollBars.Vertical;
            this.pageframe.Width = this.Width;
            this.pageframe.Height = (this.Height - 50) + 24;
            this.DataGrid1.Width = this.Width - 7;
            this.DataGrid1.Height = (this.Height - 100) + 24;
            this.config.Width = this.Width - 16;
            this.config.Height = (this.Height - 90) + 24;
            this.OK.Left = (this.Width / 2) - 48;
            this.LabelCode.Left = (this.Width / 2) - 96;
            this.LabelQ.Left = (this.Width / 2) - 112;
            this.code.Left = (this.Width / 2) - 48;
            this.s_modele.Left = (this.Width / 2) - 48;
            this.s_cle1.Left = (this.Width / 2) - 48;
            this.s_cle2.Left = (this.Width / 2) - 48;
            this.s_cle3.Left = (this.Width / 2) - 48;
            this.q.Left = (this.Width / 2) - 48;
            this.Delete.Left = (this.Width / 2) - 104;
            this.DeleteAll.Left = (this.Width / 2) + 8;
            this.Delete.Top = (this.Height - 96) + 24;
            this.DeleteAll.Top = (this.Height - 96) + 24;
            this.Prog.Width = this.Width - 8;
            this.Prog.Top = (this.Height - 48) + 24;
            this.Licence.Top = (this.Height - 44) + 24;
            this.Fichier.Top = (this.Height - 44) + 24;
            this.Licence.Width = (this.Width / 2) + 36;
            this.Fichier.Width = (this.Width / 2) - 48;
            this.Fichier.Left = (this.Width / 2) + 44;

            int height;
            // Outside PocketPC the page frame moves down and shrinks, and the labels below are
            // pushed apart, to leave room for the menu and title bar.
            if (this.GetPlatformName() != "PocketPC")
            {
                this.pageframe.Height -= 29 + 26;
                this.DataGrid1.Height = ((this.DataGrid1.Height - 32) - 26) - 12;
                this.DataGrid1.Width -= 19;
                this.DataGrid1.Top += 7;
                this.Delete.Top = (this.DataGrid1.Top + this.DataGrid1.Height) + 3;
                this.DeleteAll.Top = this.Delete.Top;
                this.config.Height = (this.config.Height - 30) - 26;
                this.config.Width -= 22;
                this.pageframe.Top += 26;
                this.pageframe.Left = 4;
                this.pageframe.Width -= 10;
                this.Delete.Left -= 10;
                this.DeleteAll.Left -= 10;
                this.Prog.Width = this.pageframe.Width;
                height = 244;
                this.s_modele.Top = this.s_modele.Top;
                this.s_cle1.Top = this.s_cle1.Top + 6;
                this.s_cle2.Top = this.s_cle2.Top + 9;
                this.s_cle3.Top = this.s_cle3.Top + 12;
                this.LabelQ.Top = this.LabelQ.Top + 15;
                this.q.Top = this.q.Top + 15;
                this.OK.Top = this.OK.Top + 18;
                this.browse.Top = this.DataGrid1.Top;
                this.browse.Left = this.DataGrid1.Left;
                this.Licence.Top -= 29;
                this.Licence.Left += 2;
                this.Fichier.Top -= 29;
                this.Fichier.Left -= 2;
                this.Prog.Top = this.Prog.Top - 27;
                this.Prog.Left = this.pageframe.Left;
                this.Prog.Width = this.pageframe.Width;
            }
            else
            {
                height = 244;
            }

            // The input labels, quantity box and OK button are scaled by the page frame height
            // over 244, the frame's designer height. A frame 488 high gives a ratio of 2, so
            // s_cle1 at 72 moves to 144 on PocketPC.
            double ratio = System.Convert.ToDouble(this.pageframe.Height) / System.Convert.ToDouble(height);
            this.s_modele.Top = System.Convert.ToInt32(this.s_modele.Top * ratio);
            this.s_cle1.Top = System.Convert.ToInt32(this.s_cle1.Top * ratio);
            this.s_cle2.Top = System.Convert.ToInt32(this.s_cle2.Top * ratio);
            this.s_cle3.Top = System.Convert.ToInt32(this.s_cle3.Top * ratio);
            this.LabelQ.Top = System.Convert.ToInt32(this.LabelQ.Top * ratio);
            this.q.Top = System.Convert.ToInt32(this.q.Top * ratio);
            this.OK.Top = System.Convert.ToInt32(this.OK.Top * ratio);
            this.browse.Width = this.DataGrid1.Width;
            this.browse.Height = this.DataGrid1.Height;
            this.browse_ok.Left = this.Delete.Left + 12;
            this.browse_cancel.Left = this.DeleteAll.Left + 12;
            this.browse_ok.Top = this.Delete.Top;
            this.browse_cancel.Top = this.DeleteAll.Top;
            this.Plus.Top = this.q.Top;
            this.Moins.Top = this.q.Top;
            this.Plus.Left = (this.q.Left + this.q.Width) + 10;
            this.Moins.Left = (this.Plus.Left + this.Plus.Width) + 10;
            this.Fichier.Text = "";
            this.s_modele.Text = "";
            this.s_cle1.Text = "";
            this.s_cle2.Text = "";
            this.s_cle3.Text = "";
            this.Licence.Text = "";

            this.Update();
            // Both schemas are needed, because nouveau builds new files from them.
            if (!(File.Exists(this.applDir + "DaltaRiaDoc.xsd") & File.Exists(this.applDir + "DaltaRiaSerial.xsd")))
            {
                MessageBox.Show("File 'DaltaRiaDoc.xsd' and/or 'DaltaRiaSerial.xsd' not found !");
                Application.Exit();
                return;
            }

            if (File.Exists(this.applDir + "DaltaRia.ini"))
            {
                StreamReader reader2 = new StreamReader(this.applDir + "DaltaRia.ini");
                this.dataDir = reader2.ReadLine();
                reader2.Close();
            }
            else
            {
                this.dataDir = "";
            }
            // When no DaltaRia.cfg is found in dataDir, the user browses for it, with the device
            // number shown. Only a file with that exact name is accepted; its folder becomes
            // dataDir and is saved as the only line of DaltaRia.ini.
            if (!File.Exists(this.dataDir + "DaltaRia.cfg"))
            {
                MessageBox.Show("Locate DaltaRia.cfg !" + this.Chr(13) + this.Chr(10) + this.iif_langue("Pocket PC no :", "Pocket PC nr : ", "N° Pocket PC : ") + this.termNo);
                OpenFileDialog dialog1 = new OpenFileDialog();
                dialog1.Filter = "*.cfg|*.cfg";
                if (dialog1.ShowDialog() != DialogResult.OK)
                {
                    Application.Exit();
                    return;
                }
                if (this.JustFName(dialog1.FileName).ToUpper() == "DALTARIA.CFG")
                {
                    this.dataDir = this.JustPath(dialog1.FileName) + @"\";
                    MessageBox.Show("New dataDir = " + this.dataDir);
                }
                else
                {
                    MessageBox.Show("Data directory not found !" + this.Chr(13) + this.Chr(10) + this.iif_langue("Pocket PC no :", "Pocket PC nr : ", "N° Pocket PC : ") + this.termNo);
                    Application.Exit();
                    return;
                }
                if (File.Exists(this.applDir + "DaltaRia.ini"))
                {
                    File.Delete(this.applDir + "DaltaRia.ini");
                }
                StreamWriter writer3 = new StreamWriter(this.applDir + "DaltaRia.ini");
                writer3.WriteLine(this.dataDir);
                writer3.Close();
            }
            StreamReader reader3 = new StreamReader(this.dataDir + "DaltaRia.cfg", Encoding.Default);
            string str = reader3.ReadLine();
            // Expected line order: structure version "2", language, application, config, licence
            // text, default quantity, connection string, password tail, options, lot search flag,
            // licence digest, then an optional free-field expression.
            if (str != "2")
            {
                reader3.Close();
                MessageBox.Show("Config file structure is not valid !");
                MessageBox.Show("You have to setup a new config file from Torlevik !");
                Application.Exit();
                return;
            }
            this.langue = reader3.ReadLine();
            this.m_appl = reader3.ReadLine();
            this.m_config = reader3.ReadLine();
            this.Licence.Text = reader3.ReadLine();
            this.qdef = reader3.ReadLine();
            this.connString = reader3.ReadLine();
            this.ComplSqlPwdDb = reader3.ReadLine();
            this.m_options = reader3.ReadLine();
            this.search_lot = reader3.ReadLine();
            str = reader3.ReadLine();
            this.free_field = reader3.ReadLine();
            // A config without the last line leaves free_field empty, which turns the free-field
            // feature off.
            if (this.free_field == null)
            {
                this.free_field = "";
            }
            else
            {
                this.free_field = this.free_field.Trim();
            }
            reader3.Close();
            // The eleventh line must equal the SHA-1 of licence text + application + options. On a
            // mismatch the program exits, and the else branch keeps the database from being
            // opened.
            if (str != this.xsha1(this.Licence.Text + this.m_appl + this.m_options))
            {
                MessageBox.Show("Config file content is not valid !");
                MessageBox.Show("You have to setup a new config file from Torlevik !");
                Application.Exit();
            }
            else
            {
                this.validation = 1;
                // A connection string that is neither "No Connection" nor an .sdf name is treated
                // as SQL Server.
                if ((this.connString != "No Connection") & (this.Mid(this.connString.ToUpper(), this.Len(this.connString) - 3, 4) != ".SDF"))
                {
                    int start = this.InStr(this.connString, "database=");
                    int end = this.InStr(this.connString, ";Connect Timeout");
                    // Takes the text between "database=" and ";Connect Timeout". For
                    // "server=S;database=DB1;Connect Timeout=5", start is 9 and end is 21, so
                    // Mid(s, 19, 3) gives "DB1".
                    string database = this.Mid(this.connString, start + 10, (end - start) - 9);
                    string[] textArray3 = new string[] { "CRYPT_KEY_PLACEHOLDER" };
                    string str3 = Api.CryptStr(database, string.Concat(textArray3));
                    // The value derived from the database name, stripped of quotes and semicolons,
                    // is followed by the config's password tail and wrapped between two
                    // Api.Chr(34) values at the end of the connection string.
                    this.connString = this.connString + Api.Chr(34) + str3.Replace("'", "").Replace(";", "") + this.ComplSqlPwdDb + Api.Chr(34);
                    try
                    {
                        this.sqlConn = new SqlConnection(this.connString);
                        this.sqlConn.Open();
                        this.validation = 3;
                    }
                    catch (SqlException exception)
                    {
                        MessageBox.Show(exception.Message);
                        if (MessageBox.Show(this.iif_langue("Use the local database ?", "Lokale databank gebruiken ?", "Utiliser la database locale ?"), "DaltaRia", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.No)
                        {
                            Application.Exit();
                            return;
                        }
                        // When the server cannot be reached, the user may fall back to
                        // DaltaRia.sdf; the block below then opens it as if the config had named
                        // it.
                        this.connString = "DaltaRia.sdf";
                    }
                }

                // ouverture de la base si elle existe
                if (this.Mid(this.connString.ToUpper(), this.Len(this.connString) - 3, 4) == ".SDF")
                {
                    if (!File.Exists(this.dataDir + this.connString))
                    {
                        MessageBox.Show("Database " + this.dataDir + this.connString + " is not found");
                        Application.Exit();
                        return;
                    }
                    try
                    {
                        // Opened exclusively from dataDir; a failure ends the program.
                        this.sdfConn = new SqlCeConnection("data source='" + this.dataDir + this.connString + "'; mode=Exclusive;");
                        this.sdfConn.Open();
                    }
                    catch (SqlCeException exception)
                    {
                        MessageBox.Show("Reading DaltaRia.sdf : " + ((exception.Message == "") ? "Unknown error !" : exception.Message));
                        Application.Exit();
                        return;
                    }
                    this.validation = 2;
                }
                this.init_langue();
                this.q.Text = this.qdef;
                this.modif = false;
                this.searchmode = 1;
                // The decimal character stays '.' when the culture reads "1.1" as 1.1. It becomes
                // ',' when the culture reads it as another value, such as 11 with '.' as a group
                // separator, or fails to parse it.
                this.decimalchar = '.';
                try
                {
                    if (Convert.ToDecimal("1.1") != 1.1m)
                    {
                        this.decimalchar = ',';
                    }
                }
                catch
                {
                    this.decimalchar = ',';
                }
                this.init_config();
                // The device number must appear in the options between plus signs, for example
                // "+004217+".
                if (!this.m_options.Contains("+" + this.termNo + "+"))
                {
                    MessageBox.Show(this.iif_langue("Pocket PC no " + this.termNo + " not found in your licence !", "Pocket PC nr " + this.termNo + " niet gevonden in uw licentie !", "N° de Pocket PC " + this.termNo + " non présent dans votre licence !"));
                    Application.Exit();
                    return;
                }

                // With SQL Server and a free-field expression, the label is laid over the three
                // key labels. Its height is s_cle3.Top - s_cle1.Top + s_cle3.Height (104 - 72 + 16
                // = 48 at designer size), and the toggle button is shown.
                if ((this.validation == 3) && (this.free_field != ""))
                {
                    this.label_freefield.Location = this.s_cle1.Location;
                    this.label_freefield.Size = new Size(this.s_cle1.Width, (this.s_cle3.Top - this.s_cle1.Top) + this.s_cle3.Height);
                    this.button_freefield.Visible = true;
                }
            }
        }

        /// <summary>
        /// Adds the entered code as a new row. Document files also need a quantity that passes
        /// acceptNum and is not zero. Lookup is not repeated here; the row takes whatever lastId
        /// the last lookup or browse pick left.
        /// </summary>
        private void OK_Click(object sender, EventArgs e)
        {
            this.s_modele.Text = "";
            this.s_cle1.Text = "";
            this.s_cle2.Text = "";
            this.s_cle3.Text = "";
            this.label_freefield.Text = "";
            if (this.code.Text == "")
            {
                MessageBox.Show(this.iif_langue("Code is empty !", "Code is leeg !", "Le code est vide !"));
                this.code.Focus();
                return;
            }
            if ((this.type == "DaltaRiaDoc") & !this.acceptNum(this.q.Text))
            {
                MessageBox.Show(this.iif_langue("Quantity > 627362 !", "Hoeveelheid groter dan 627362 !", "La quantité est supérieure à 627362 !"));
                this.q.Focus();
                this.q.SelectAll();
                return;
            }
            if ((this.type == "DaltaRiaDoc") && (Convert.ToDecimal(this.q.Text.Replace(".", this.decimalchar.ToString())) == 0m))
            {
                MessageBox.Show(this.iif_langue("Quantity is null !", "Hoeveelheid is leeg !", "La quantité est nulle !"));
                this.q.Focus();
                this.q.SelectAll();
                return;
            }
            // If the file has vanished since it was opened, the table is emptied and written again
            // before the new row is added.
            if (!File.Exists(this.XMLfile))
            {
                this.DeleteAll_Click_1(this, null);
                this.ecrire_xml();
            }
            this.modif = true;
            this.play("Default");
            DataTable dataSource = (DataTable)this.DataGrid1.DataSource;
            DataRow row = dataSource.NewRow();
            row[0] = this.code.Text;
            if (this.type == "DaltaRiaDoc")
            {
                // The quantity is stored as a decimal: "2.5" is parsed as "2,5" when the separator
                // is ',', giving 2.5.
                row[1] = Convert.ToDecimal(this.q.Text.Replace(".", this.decimalchar.ToString()));
                row[2] = this.lastId;
            }
            dataSource.Rows.Add(row);
            // Resets the entry for the next scan: empty code, default quantity, no item id, focus
            // on the code box.
            this.code.Text = "";
            this.q.Text = this.qdef;
            this.lastId = "";
            this.ignoreLostFocus = false;
            this.code.Focus();
        }

        // Menu, tab, button and column titles of cfg language N or E (F is the designed one).
        private void init_langue()
        {
            if (this.langue == "N")
            {
                this.Menu = this.MainMenuN;
                this.Page1.Text = "Ingave";
                this.Page2.Text = "Lijst";
                this.Delete.Text = "Lijn Uitwiss.";
                this.DeleteAll.Text = "Alles Uitwiss.";
                this.DataGridTextBoxColumn2.HeaderText = "Hoev.";
                this.DataGridTextBoxColumn4.HeaderText = "Serienumm.";
                this.LabelQ.Text = "Hoev. :";
                this.DataGridBrowse1.HeaderText = "Model";
                this.DataGridBrowse2.HeaderText = "Sleutel1";
                this.DataGridBrowse3.HeaderText = "Sleutel2";
                this.DataGridBrowse4.HeaderText = "Sleutel3";
            }
            if (this.langue == "E")
            {
                this.Menu = this.MainMenuE;
                this.Page1.Text = "Input";
                this.Page2.Text = "List";
                this.Delete.Text = "Delete Line";
                this.DeleteAll.Text = "Delete All";
                this.DataGridTextBoxColumn2.HeaderText = "Qty";
                this.DataGridTextBoxColumn4.HeaderText = "Serial no"; // serial
                this.LabelQ.Text = "Quantity :";
                this.DataGridBrowse1.HeaderText = "Descript.";
                this.DataGridBrowse2.HeaderText = "Key1";
                this.DataGridBrowse3.HeaderText = "Key2";
                this.DataGridBrowse4.HeaderText = "Key3";
            }
        }

        /// <summary>
        /// Rebuilds the config page from scratch with the version, OS, platform, device number and
        /// validation source; lire_xml appends file details after it. For SQL Server, the text from
        /// "server=" up to ";Connect Timeout" is shown with each ';' turned into a line break, so
        /// "server=S1;database=DB1" prints S1 and database=DB1 on separate lines.
        /// </summary>
        private void init_config()
        {
            this.config.Text = "DaltaRia 2.1 for PDA's" + this.Chr(13) + this.Chr(10);
            this.config.Text = this.config.Text + "© ZALLAREL sprl - 2004-2010" + this.Chr(13) + this.Chr(10) + this.Chr(13) + this.Chr(10);
            this.config.Text = this.config.Text + Environment.OSVersion.ToString() + " (";
            this.config.Text = this.config.Text + this.GetPlatformName() + ")" + this.Chr(13) + this.Chr(10);
            this.config.Text = this.config.Text + this.iif_langue("Pocket PC no :", "Pocket PC nr : ", "N° Pocket PC : ") + this.termNo + this.Chr(13) + this.Chr(10) + this.Chr(13) + this.Chr(10);
            this.config.Text = this.config.Text + this.iif_langue("Items validation :", "Artikelen bevestiging :", "Validation articles :") + this.Chr(13) + this.Chr(10);
            switch (this.validation)
            {
                case 2:
                    this.config.Text = this.config.Text + this.iif_langue("Local database = ", "Lokale databank = ", "Database locale = ");
                    this.config.Text = this.config.Text + this.dataDir + this.connString + this.Chr(13) + this.Chr(10);
                    break;

                case 3:
                    {
                        int start = this.InStr(this.connString, "server=");
                        int end = this.InStr(this.connString, ";Connect Timeout");
                        this.config.Text = this.config.Text + "SQL Server = " + this.Mid(this.connString, start + 8, (end - start) - 7).Replace(";", this.Chr(13) + this.Chr(10)) + this.Chr(13) + this.Chr(10);
                        break;
                    }
                default:
                    {
                        this.config.Text = this.config.Text + this.iif_langue("No validation", "Geen", "Aucune") + this.Chr(13) + this.Chr(10);
                        break;
                    }
            }
            this.config.Text = this.config.Text + this.Chr(13) + this.Chr(10);
            this.config.Text = this.config.Text + "Decimal Char = " + this.decimalchar.ToString() + this.Chr(13) + this.Chr(10) + this.Chr(13) + this.Chr(10);
        }

        /// <summary>
        /// Builds the controls. It creates three parallel menu sets (French, Dutch, English) whose
        /// New, Open, Save, Exit and Search items call the same actions, and starts with the French
        /// set. Page1 holds the entry controls with the browse grid stacked on them, Page2 the list
        /// grid with its Doc and Serial styles, and Page3 the read-only config text.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(FormMain));
            this.MainMenuF = new MainMenu();
            this.MenuItem1 = new MenuItem();
            this.MenuItem2 = new MenuItem();
            this.MenuItem25 = new MenuItem();
            this.MenuItem26 = new MenuItem();
            this.MenuItem3 = new MenuItem();
            this.MenuItem22 = new MenuItem();
            this.MenuItem4 = new MenuItem();
            this.MenuItem5 = new MenuItem();
            this.MenuItem16 = new MenuItem();
            this.MenuSearchF1 = new MenuItem();
            this.MenuSearchF2 = new MenuItem();
            this.MenuSearchF3 = new MenuItem();
            this.MainMenuN = new MainMenu();
            this.MenuItem6 = new MenuItem();
            this.MenuItem7 = new MenuItem();
            this.MenuItem27 = new MenuItem();
            this.MenuItem28 = new MenuItem();
            this.MenuItem8 = new MenuItem();
            this.MenuItem23 = new MenuItem();
            this.MenuItem9 = new MenuItem();
            this.MenuItem10 = new MenuItem();
            this.MenuItem17 = new MenuItem();
            this.MenuSearchN1 = new MenuItem();
            this.MenuSearchN2 = new MenuItem();
            this.MenuSearchN3 = new MenuItem();
            this.MainMenuE = new MainMenu();
            this.MenuItem11 = new MenuItem();
            this.MenuItem12 = new MenuItem();
            this.MenuItem29 = new MenuItem();
            this.MenuItem30 = new MenuItem();
            this.MenuItem13 = new MenuItem();
            this.MenuItem24 = new MenuItem();
            this.MenuItem14 = new MenuItem();
            this.MenuItem15 = new MenuItem();
            this.MenuItem18 = new MenuItem();
            this.MenuSearchE1 = new MenuItem();
            this.MenuSearchE2 = new MenuItem();
            this.MenuSearchE3 = new MenuItem();
            this.pageframe = new TabControl();
            this.Page1 = new TabPage();
            this.label_freefield = new Label();
            this.button_freefield = new Button();
            this.browse = new DataGrid();
            this.DataGridTableStyleBrowse = new DataGridTableStyle();
            this.DataGridBrowse1 = new DataGridTextBoxColumn();
            this.DataGridBrowse2 = new DataGridTextBoxColumn();
            this.DataGridBrowse3 = new DataGridTextBoxColumn();
            this.DataGridBrowse4 = new DataGridTextBoxColumn();
            this.DataGridBrowse5 = new DataGridTextBoxColumn();
            this.browse_cancel = new Button();
            this.browse_ok = new Button();
            this.Moins = new Button();
            this.Plus = new Button();
            this.q = new TextBox();
            this.s_cle3 = new Label();
            this.s_cle2 = new Label();
            this.s_cle1 = new Label();
            this.s_modele = new Label();
            this.OK = new Button();
            this.LabelQ = new Label();
            this.LabelCode = new Label();
            this.code = new TextBox();
            this.Page2 = new TabPage();
            this.DataGrid1 = new DataGrid();
            this.DataGridTableStyleDoc = new DataGridTableStyle();
            this.DataGridTextBoxColumn1 = new DataGridTextBoxColumn();
            this.DataGridTextBoxColumn2 = new DataGridTextBoxColumn();
            this.DataGridTextBoxColumn3 = new DataGridTextBoxColumn();
            this.DataGridTableStyleSerial = new DataGridTableStyle();
            this.DataGridTextBoxColumn4 = new DataGridTextBoxColumn();
            this.DeleteAll = new Button();
            this.Delete = new Button();
            this.Page3 = new TabPage();
            this.config = new TextBox();
            this.Fichier = new Label();
            this.Licence = new Label();
            this.Prog = new ProgressBar();
            this.pageframe.SuspendLayout();
            this.Page1.SuspendLayout();
            this.Page2.SuspendLayout();
            this.Page3.SuspendLayout();
            base.SuspendLayout();

            this.MainMenuF.MenuItems.Add(this.MenuItem1);
            this.MainMenuF.MenuItems.Add(this.MenuItem16);

            this.MenuItem1.MenuItems.Add(this.MenuItem2);
            this.MenuItem1.MenuItems.Add(this.MenuItem3);
            this.MenuItem1.MenuItems.Add(this.MenuItem22);
            this.MenuItem1.MenuItems.Add(this.MenuItem4);
            this.MenuItem1.MenuItems.Add(this.MenuItem5);
            this.MenuItem1.Text = "Fichier";
            this.MenuItem2.MenuItems.Add(this.MenuItem25);
            this.MenuItem2.MenuItems.Add(this.MenuItem26);
            this.MenuItem2.Text = "Nouveau";
            this.MenuItem25.Text = "Document";
            this.MenuItem25.Click += new EventHandler(this.MenuItem25_Click_1);
            this.MenuItem26.Text = "N° Série";
            this.MenuItem26.Click += new EventHandler(this.MenuItem26_Click_1);
            this.MenuItem3.Text = "Ouvrir";
            this.MenuItem3.Click += new EventHandler(this.MenuItem3_Click_1);
            this.MenuItem22.Text = "Enregistrer";
            this.MenuItem22.Click += new EventHandler(this.MenuItem22_Click_1);
            this.MenuItem4.Text = "-";
            this.MenuItem5.Text = "Quitter";
            this.MenuItem5.Click += new EventHandler(this.MenuItem5_Click_1);
            this.MenuItem16.MenuItems.Add(this.MenuSearchF1);
            this.MenuItem16.MenuItems.Add(this.MenuSearchF2);
            this.MenuItem16.MenuItems.Add(this.MenuSearchF3);
            this.MenuItem16.Text = "Recherche";
            this.MenuSearchF1.Checked = true;
            this.MenuSearchF1.Text = "Directe";
            this.MenuSearchF1.Click += new EventHandler(this.MenuSearchF1_Click_1);
            this.MenuSearchF2.Text = "Indirecte";
            this.MenuSearchF2.Click += new EventHandler(this.MenuSearchF2_Click_1);
            this.MenuSearchF3.Text = "Occurence";
            this.MenuSearchF3.Click += new EventHandler(this.MenuSearchF3_Click_1);

            this.MainMenuN.MenuItems.Add(this.MenuItem6);
            this.MainMenuN.MenuItems.Add(this.MenuItem17);
            this.MenuItem6.MenuItems.Add(this.MenuItem7);
            this.MenuItem6.MenuItems.Add(this.MenuItem8);
            this.MenuItem6.MenuItems.Add(this.MenuItem23);
            this.MenuItem6.MenuItems.Add(this.MenuItem9);
            this.MenuItem6.MenuItems.Add(this.MenuItem10);
            this.MenuItem6.Text = "Bestand";
            this.MenuItem7.MenuItems.Add(this.MenuItem27);
            this.MenuItem7.MenuItems.Add(this.MenuItem28);
            this.MenuItem7.Text = "Nieuw";
            this.MenuItem27.Text = "Document";
            this.MenuItem27.Click += new EventHandler(this.MenuItem27_Click_1);
            this.MenuItem28.Text = "Serienummers";
            this.MenuItem28.Click += new EventHandler(this.MenuItem28_Click_1);
            this.MenuItem8.Text = "Openen";
            this.MenuItem8.Click += new EventHandler(this.MenuItem8_Click_1);
            this.MenuItem23.Text = "Bewaren";
            this.MenuItem23.Click += new EventHandler(this.MenuItem23_Click_1);
            this.MenuItem9.Text = "-"; // separator
            this.MenuItem10.Text = "Afsluiten";
            this.MenuItem10.Click += new EventHandler(this.MenuItem10_Click_1);
            this.MenuItem17.MenuItems.Add(this.MenuSearchN1);
            this.MenuItem17.MenuItems.Add(this.MenuSearchN2);
            this.MenuItem17.MenuItems.Add(this.MenuSearchN3);
            this.MenuItem17.Text = "Opzoeken";
            this.MenuSearchN1.Checked = true;
            this.MenuSearchN1.Text = "Direct";
            this.MenuSearchN1.Click += new EventHandler(this.MenuSearchN1_Click_1);
            this.MenuSearchN2.Text = "Indirect";
            this.MenuSearchN2.Click += new EventHandler(this.MenuSearchN2_Click_1);
            this.MenuSearchN3.Text = "Occurentie";
            this.MenuSearchN3.Click += new EventHandler(this.MenuSearchN3_Click_1);

            this.MainMenuE.MenuItems.Add(this.MenuItem11);
            this.MainMenuE.MenuItems.Add(this.MenuItem18);
            this.MenuItem11.MenuItems.Add(this.MenuItem12);
            this.MenuItem11.MenuItems.Add(this.MenuItem13);
            this.MenuItem11.MenuItems.Add(this.MenuItem24);
            this.MenuItem11.MenuItems.Add(this.MenuItem14);
            this.MenuItem11.MenuItems.Add(this.MenuItem15);
            this.MenuItem11.Text = "File";
            this.MenuItem12.MenuItems.Add(this.MenuItem29);
            this.MenuItem12.MenuItems.Add(this.MenuItem30);
            this.MenuItem12.Text = "New";
            this.MenuItem29.Text = "Document";
            this.MenuItem29.Click += new EventHandler(this.MenuItem29_Click_1);
            this.MenuItem30.Text = "Serial Numbers";
            this.MenuItem30.Click += new EventHandler(this.MenuItem30_Click_1);
            this.MenuItem13.Text = "Open";
            this.MenuItem13.Click += new EventHandler(this.MenuItem13_Click_1);
            this.MenuItem24.Text = "Save";
            this.MenuItem24.Click += new EventHandler(this.MenuItem24_Click_1);
            this.MenuItem14.Text = "-";
            this.MenuItem15.Text = "Exit";
            this.MenuItem15.Click += new EventHandler(this.MenuItem15_Click_1);
            this.MenuItem18.MenuItems.Add(this.MenuSearchE1);
            this.MenuItem18.MenuItems.Add(this.MenuSearchE2);
            this.MenuItem18.MenuItems.Add(this.MenuSearchE3);
            this.MenuItem18.Text = "Search";
            this.MenuSearchE1.Checked = true;
            this.MenuSearchE1.Text = "Direct";
            this.MenuSearchE1.Click += new EventHandler(this.MenuSearchE1_Click_1);
            this.MenuSearchE2.Text = "Indirect";
            this.MenuSearchE2.Click += new EventHandler(this.MenuSearchE2_Click_1);
            this.MenuSearchE3.Text = "Occurence";
            this.MenuSearchE3.Click += new EventHandler(this.MenuSearchE3_Click_1);

            this.pageframe.Controls.Add(this.Page1);
            this.pageframe.Controls.Add(this.Page2);
            this.pageframe.Controls.Add(this.Page3);
            this.pageframe.Location = new Point(0, 0);
            this.pageframe.Name = "pageframe";
            this.pageframe.SelectedIndex = 0;
            this.pageframe.Size = new Size(240, 0xf4);
            this.pageframe.TabIndex = 0;

            this.Page1.Controls.Add(this.label_freefield);
            this.Page1.Controls.Add(this.button_freefield);
            this.Page1.Controls.Add(this.browse);
            this.Page1.Controls.Add(this.browse_cancel);
            this.Page1.Controls.Add(this.browse_ok);
            this.Page1.Controls.Add(this.Moins);
            this.Page1.Controls.Add(this.Plus);
            this.Page1.Controls.Add(this.q);
            this.Page1.Controls.Add(this.s_cle3);
            this.Page1.Controls.Add(this.s_cle2);
            this.Page1.Controls.Add(this.s_cle1);
            this.Page1.Controls.Add(this.s_modele);
            this.Page1.Controls.Add(this.OK);
            this.Page1.Controls.Add(this.LabelQ);
            this.Page1.Controls.Add(this.LabelCode);
            this.Page1.Controls.Add(this.code);
            this.Page1.Location = new Point(4, 0x19);
            this.Page1.Name = "Page1";
            this.Page1.Size = new Size(0xe8, 0xd7);
            this.Page1.Text = "Encodage";

            this.label_freefield.Location = new Point(136, 0x48);
            this.label_freefield.Name = "label_freefield";
            this.label_freefield.Size = new Size(152, 48);
            this.label_freefield.Visible = false;

            this.button_freefield.Location = new Point(0x18, 0x48);
            this.button_freefield.Name = "button_freefield";
            this.button_freefield.Size = new Size(0x15, 0x15);
            this.button_freefield.TabIndex = 0x25;
            this.button_freefield.Text = ">";
            this.button_freefield.Visible = false;
            this.button_freefield.Click += new EventHandler(this.button_freefield_Click);

            this.browse.BackgroundColor = Color.FromArgb(0x80, 0x80, 0x80);
            this.browse.Location = new Point(0, 0);
            this.browse.Name = "browse";
            this.browse.Size = new Size(0x20, 40);
            this.browse.TabIndex = 0x1e;
            this.browse.TableStyles.Add(this.DataGridTableStyleBrowse);
            this.browse.Visible = false;
            this.browse.MouseDown += new MouseEventHandler(this.browse_MouseDown);
            this.browse.Click += new EventHandler(this.browse_Click);
            this.DataGridTableStyleBrowse.GridColumnStyles.Add(this.DataGridBrowse1);
            this.DataGridTableStyleBrowse.GridColumnStyles.Add(this.DataGridBrowse2);
            this.DataGridTableStyleBrowse.GridColumnStyles.Add(this.DataGridBrowse3);
            this.DataGridTableStyleBrowse.GridColumnStyles.Add(this.DataGridBrowse4);
            this.DataGridTableStyleBrowse.GridColumnStyles.Add(this.DataGridBrowse5);
            this.DataGridBrowse1.Format = "";
            this.DataGridBrowse1.FormatInfo = null;
            this.DataGridBrowse1.HeaderText = "Modèle";
            this.DataGridBrowse1.Width = 90;
            this.DataGridBrowse2.Format = "";
            this.DataGridBrowse2.FormatInfo = null;
            this.DataGridBrowse2.HeaderText = "Clé1";
            this.DataGridBrowse2.Width = 70;
            this.DataGridBrowse3.Format = "";
            this.DataGridBrowse3.FormatInfo = null;
            this.DataGridBrowse3.HeaderText = "Clé2";
            this.DataGridBrowse3.Width = 70;
            this.DataGridBrowse4.Format = "";
            this.DataGridBrowse4.FormatInfo = null;
            this.DataGridBrowse4.HeaderText = "Clé3";
            this.DataGridBrowse4.Width = 70;
            this.DataGridBrowse5.Format = "";
            this.DataGridBrowse5.FormatInfo = null;
            this.DataGridBrowse5.HeaderText = "Id";
            this.DataGridBrowse5.Width = 60;
            this.browse_cancel.Location = new Point(160, 0xb9);
            this.browse_cancel.Name = "browse_cancel";
            this.browse_cancel.Size = new Size(0x48, 20);
            this.browse_cancel.TabIndex = 0x1a;
            this.browse_cancel.Text = "Annuler";
            this.browse_cancel.Visible = false;
            this.browse_cancel.Click += new EventHandler(this.browse_cancel_Click_1);

            this.browse_ok.Location = new Point(8, 0xb8);
            this.browse_ok.Name = "browse_ok";
            this.browse_ok.Size = new Size(0x48, 20);
            this.browse_ok.TabIndex = 0x1b;
            this.browse_ok.Text = "OK";
            this.browse_ok.Visible = false;
            this.browse_ok.Click += new EventHandler(this.browse_ok_Click_1);
            this.Moins.Location = new Point(160, 0x88);
            this.Moins.Name = "Moins";
            this.Moins.Size = new Size(0x15, 0x15);
            this.Moins.TabIndex = 14;
            this.Moins.Text = "-";
            this.Moins.Click += new EventHandler(this.Moins_Click_1);
            this.Plus.Location = new Point(0x88, 0x88);
            this.Plus.Name = "Plus";
            this.Plus.Size = new Size(0x15, 0x15);
            this.Plus.TabIndex = 15;
            this.Plus.Text = "+";
            this.Plus.Click += new EventHandler(this.Plus_Click_1);
            this.q.AcceptsReturn = true;
            this.q.Location = new Point(0x48, 0x88);
            this.q.Multiline = true;
            this.q.Name = "q";
            this.q.Size = new Size(0x38, 21);
            this.q.TabIndex = 0x10;
            this.q.KeyPress += new KeyPressEventHandler(this.q_KeyPress_1);

            this.s_modele.Location = new Point(72, 40);
            this.s_modele.Name = "s_modele";
            this.s_modele.Size = new Size(152, 32);
            this.s_modele.Text = "s_modele";

            this.s_cle1.Location = new System.Drawing.Point(72, 72);
            this.s_cle1.Name = "s_cle1";
            this.s_cle1.Size = new System.Drawing.Size(152, 16);
            this.s_cle1.Text = "s_cle1";

            this.s_cle2.Location = new System.Drawing.Point(72, 88);
            this.s_cle2.Name = "s_cle2";
            this.s_cle2.Size = new System.Drawing.Size(152, 16);
            this.s_cle2.Text = "s_cle2";

            this.s_cle3.Location = new System.Drawing.Point(72, 104);
            this.s_cle3.Name = "s_cle3";
            this.s_cle3.Size = new System.Drawing.Size(152, 16);
            this.s_cle3.Text = "s_cle3";

            this.OK.Font = new Font("Tahoma", 8.25f, FontStyle.Regular);
            this.OK.Location = new Point(0x48, 0xa5);
            this.OK.Name = "OK";
            this.OK.Size = new Size(0x58, 20);
            this.OK.TabIndex = 0x15;
            this.OK.Text = "OK";
            this.OK.Click += new EventHandler(this.OK_Click);

            this.LabelQ.Font = new Font("Tahoma", 8.25f, FontStyle.Regular);
            this.LabelQ.Location = new System.Drawing.Point(8, 138);
            this.LabelQ.Name = "LabelQ";
            this.LabelQ.Size = new Size(0x38, 20);
            this.LabelQ.Text = "Quantité :";
            this.LabelQ.TextAlign = System.Drawing.ContentAlignment.TopRight;

            this.LabelCode.Font = new Font("Tahoma", 8.25f, FontStyle.Regular);
            this.LabelCode.Location = new System.Drawing.Point(24, 10);
            this.LabelCode.Name = "LabelCode";
            this.LabelCode.Size = new Size(40, 20);
            this.LabelCode.Text = "Code :";
            this.LabelCode.TextAlign = System.Drawing.ContentAlignment.TopRight;

            this.code.AcceptsReturn = true;
            this.code.Location = new Point(0x48, 8);
            this.code.Multiline = true;
            this.code.Name = "code";
            this.code.Size = new Size(144, 20);
            this.code.TabIndex = 0x18;
            this.code.KeyPress += new KeyPressEventHandler(this.code_KeyPress_1);
            this.code.LostFocus += new EventHandler(this.code_LostFocus_1);

            this.Page2.Controls.Add(this.DataGrid1);
            this.Page2.Controls.Add(this.DeleteAll);
            this.Page2.Controls.Add(this.Delete);
            this.Page2.Location = new Point(4, 0x19);
            this.Page2.Name = "Page2";
            this.Page2.Size = new Size(0xe8, 0xd7);
            this.Page2.Text = "Liste";
            this.DataGrid1.BackgroundColor = Color.FromArgb(0x80, 0x80, 0x80);
            this.DataGrid1.Location = new Point(3, 1);
            this.DataGrid1.Name = "DataGrid1";
            this.DataGrid1.Size = new Size(0xe9, 200);
            this.DataGrid1.TabIndex = 4;
            this.DataGridTableStyleDoc.MappingName = "DaltaRiaDoc";
            this.DataGridTableStyleSerial.MappingName = "DaltaRiaSerial";
            this.DataGrid1.TableStyles.Add(this.DataGridTableStyleDoc);
            this.DataGrid1.TableStyles.Add(this.DataGridTableStyleSerial);
            this.DataGridTableStyleDoc.GridColumnStyles.Add(this.DataGridTextBoxColumn1);
            this.DataGridTableStyleDoc.GridColumnStyles.Add(this.DataGridTextBoxColumn2);
            this.DataGridTableStyleDoc.GridColumnStyles.Add(this.DataGridTextBoxColumn3);
            this.DataGridTextBoxColumn1.Format = "";
            this.DataGridTextBoxColumn1.FormatInfo = null;
            this.DataGridTextBoxColumn1.HeaderText = "Code";
            this.DataGridTextBoxColumn1.Width = 0x55;
            this.DataGridTextBoxColumn2.Format = "";
            this.DataGridTextBoxColumn2.FormatInfo = null;
            this.DataGridTextBoxColumn2.HeaderText = "Qté";
            this.DataGridTextBoxColumn2.Width = 0x2d;
            this.DataGridTextBoxColumn3.Format = "";
            this.DataGridTextBoxColumn3.FormatInfo = null;
            this.DataGridTextBoxColumn3.HeaderText = "Id";
            this.DataGridTextBoxColumn3.Width = 60;

            this.DataGridTableStyleSerial.GridColumnStyles.Add(this.DataGridTextBoxColumn4);
            this.DataGridTextBoxColumn4.Format = "";
            this.DataGridTextBoxColumn4.FormatInfo = null;
            this.DataGridTextBoxColumn4.HeaderText = "N° Série";
            this.DataGridTextBoxColumn4.Width = 150;
            this.DeleteAll.Font = new Font("Tahoma", 8.25f, FontStyle.Regular);
            this.DeleteAll.Location = new Point(0x81, 0xcf);
            this.DeleteAll.Name = "DeleteAll";
            this.DeleteAll.Size = new Size(0x60, 20);
            this.DeleteAll.TabIndex = 2;
            this.DeleteAll.Text = "Supprimer Tout";
            this.DeleteAll.Click += new EventHandler(this.DeleteAll_Click_1);
            this.Delete.Font = new Font("Tahoma", 8.25f, FontStyle.Regular);
            this.Delete.Location = new Point(0x11, 0xcf);
            this.Delete.Name = "Delete";
            this.Delete.Size = new Size(0x60, 20);
            this.Delete.TabIndex = 3;
            this.Delete.Text = "Supprimer Ligne";
            this.Delete.Click += new EventHandler(this.Delete_Click);
            this.Page3.Controls.Add(this.config);
            this.Page3.Location = new Point(4, 0x19);
            this.Page3.Name = "Page3";
            this.Page3.Size = new Size(0xe8, 0xd7);
            this.Page3.Text = "Config";
            this.config.Location = new Point(9, 7);
            this.config.Multiline = true;
            this.config.Name = "config";
            this.config.ReadOnly = true;
            this.config.Size = new Size(0xe0, 0xcc);
            this.config.TabIndex = 1;
            this.Fichier.Location = new Point(0xa6, 250);
            this.Fichier.Name = "Fichier";
            this.Fichier.Size = new Size(0x48, 0x12);
            this.Fichier.Text = "Fichier";
            this.Fichier.TextAlign = System.Drawing.ContentAlignment.TopRight;
            this.Licence.Location = new Point(2, 250);
            this.Licence.Name = "Licence";
            this.Licence.Size = new Size(0x9c, 0x12);
            this.Licence.Text = "Licence";
            this.Prog.Location = new Point(3, 0x10f);
            this.Prog.Maximum = 8;
            this.Prog.Name = "Prog";
            this.Prog.Size = new Size(0xea, 20);
            this.Prog.Visible = false;

            this.AutoScaleMode = AutoScaleMode.Inherit;
            this.ClientSize = new System.Drawing.Size(638, 455);
            this.Controls.Add(this.Prog);
            this.Controls.Add(this.Licence);
            this.Controls.Add(this.Fichier);
            this.Controls.Add(this.pageframe);
            this.Menu = this.MainMenuF;
            this.Icon = (Icon)resources.GetObject("$this.Icon");
            this.Text = "DaltaRia";
            this.Name = "FormMain";
            this.WindowState = FormWindowState.Maximized;
            base.Load += new EventHandler(this.FormMain_Load);
            base.Closing += new CancelEventHandler(this.FormMain_Closing);
            this.pageframe.ResumeLayout(false);
            this.Page1.ResumeLayout(false);
            this.Page2.ResumeLayout(false);
            this.Page3.ResumeLayout(false);
            base.ResumeLayout(false);
        }

        private string iif(bool condition, string retourVrai, string retourFaux)
        {
            if (condition)
            {
                return retourVrai;
            }
            return retourFaux;
        }

        /// <summary>
        /// Picks one of three texts by langue, taking them in English, Dutch, French order; "E"
        /// gives the first, "N" the second, and anything else, null included, the French one.
        /// </summary>
        private string iif_langue(string lib_e, string lib_n, string lib_f)
        {
            string str1 = this.langue;
            if (str1 != null)
            {
                if (!(str1 == "E"))
                {
                    if (str1 == "N")
                    {
                        return lib_n;
                    }
                    return lib_f;
                }
                return lib_e;
            }
            return lib_f;
        }

        /// <summary>
        /// Exit items, one per language, offer to save before quitting. A successful save clears
        /// modif, so the closing handler does not ask a second time.
        /// </summary>
        private void MenuItem10_Click_1(object sender, EventArgs e)
        {
            this.verif_sauve();
            Application.Exit();
        }

        private void MenuItem13_Click_1(object sender, EventArgs e)
        {
            this.ouvrir();
        }

        private void MenuItem15_Click_1(object sender, EventArgs e)
        {
            this.verif_sauve();
            Application.Exit();
        }

        /// <summary>
        /// Save items, one per language, write at once without asking.
        /// </summary>
        private void MenuItem22_Click_1(object sender, EventArgs e)
        {
            this.ecrire_xml();
        }

        private void MenuItem23_Click_1(object sender, EventArgs e)
        {
            this.ecrire_xml();
        }

        private void MenuItem24_Click_1(object sender, EventArgs e)
        {
            this.ecrire_xml();
        }

        /// <summary>
        /// New Document and New Serial items of each language create an empty file of that table
        /// type.
        /// </summary>
        private void MenuItem25_Click_1(object sender, EventArgs e)
        {
            this.nouveau("DaltaRiaDoc");
        }

        private void MenuItem26_Click_1(object sender, EventArgs e)
        {
            this.nouveau("DaltaRiaSerial");
        }

        private void MenuItem27_Click_1(object sender, EventArgs e)
        {
            this.nouveau("DaltaRiaDoc");
        }

        private void MenuItem28_Click_1(object sender, EventArgs e)
        {
            this.nouveau("DaltaRiaSerial");
        }

        private void MenuItem29_Click_1(object sender, EventArgs e)
        {
            this.nouveau("DaltaRiaDoc");
        }

        private void MenuItem30_Click_1(object sender, EventArgs e)
        {
            this.nouveau("DaltaRiaSerial");
        }

        /// <summary>
        /// Open items of each language share ouvrir.
        /// </summary>
        private void MenuItem3_Click_1(object sender, EventArgs e)
        {
            this.ouvrir();
        }

        private void MenuItem5_Click_1(object sender, EventArgs e)
        {
            this.verif_sauve();
            Application.Exit();
        }

        private void MenuItem8_Click_1(object sender, EventArgs e)
        {
            this.ouvrir();
        }

        /// <summary>
        /// Each Search item sets searchmode and moves the check mark within its own language menu;
        /// only one menu set is shown in a session.
        /// </summary>
        private void MenuSearchE1_Click_1(object sender, EventArgs e)
        {
            this.searchmode = 1;
            this.MenuSearchE1.Checked = true;
            this.MenuSearchE2.Checked = false;
            this.MenuSearchE3.Checked = false;
        }

        private void MenuSearchE2_Click_1(object sender, EventArgs e)
        {
            this.searchmode = 2;
            this.MenuSearchE1.Checked = false;
            this.MenuSearchE2.Checked = true;
            this.MenuSearchE3.Checked = false;
        }

        private void MenuSearchE3_Click_1(object sender, EventArgs e)
        {
            this.searchmode = 3;
            this.MenuSearchE1.Checked = false;
            this.MenuSearchE2.Checked = false;
            this.MenuSearchE3.Checked = true;
        }

        private void MenuSearchF1_Click_1(object sender, EventArgs e)
        {
            this.searchmode = 1;
            this.MenuSearchF1.Checked = true;
            this.MenuSearchF2.Checked = false;
            this.MenuSearchF3.Checked = false;
        }

        private void MenuSearchF2_Click_1(object sender, EventArgs e)
        {
            this.searchmode = 2;
            this.MenuSearchF1.Checked = false;
            this.MenuSearchF2.Checked = true;
            this.MenuSearchF3.Checked = false;
        }

        private void MenuSearchF3_Click_1(object sender, EventArgs e)
        {
            this.searchmode = 3;
            this.MenuSearchF1.Checked = false;
            this.MenuSearchF2.Checked = false;
            this.MenuSearchF3.Checked = true;
        }

        private void MenuSearchN1_Click_1(object sender, EventArgs e)
        {
            this.searchmode = 1;
            this.MenuSearchN1.Checked = true;
            this.MenuSearchN2.Checked = false;
            this.MenuSearchN3.Checked = false;
        }

        private void MenuSearchN2_Click_1(object sender, EventArgs e)
        {
            this.searchmode = 2;
            this.MenuSearchN1.Checked = false;
            this.MenuSearchN2.Checked = true;
            this.MenuSearchN3.Checked = false;
        }

        private void MenuSearchN3_Click_1(object sender, EventArgs e)
        {
            this.searchmode = 3;
            this.MenuSearchN1.Checked = false;
            this.MenuSearchN2.Checked = false;
            this.MenuSearchN3.Checked = true;
        }

        /// <summary>
        /// Adds 1 to a quantity that passes acceptNum and shows it with '.': "2.5" becomes "3.5".
        /// Otherwise the text stays as typed, and focus returns to the quantity with the text
        /// selected.
        /// </summary>
        private void Plus_Click_1(object sender, EventArgs e)
        {
            if (this.acceptNum(this.q.Text))
            {
                this.play("Default");
                this.q.Text = (Convert.ToDecimal(this.q.Text.Replace(".", this.decimalchar.ToString())) + 1m).ToString().Replace(this.decimalchar.ToString(), ".");
            }
            this.q.Focus();
            this.q.SelectAll();
        }

        /// <summary>
        /// Subtracts 1 only while the quantity is above 1: 1.5 becomes 0.5 and 1 stays 1.
        /// </summary>
        private void Moins_Click_1(object sender, EventArgs e)
        {
            if (this.acceptNum(this.q.Text) && (Convert.ToDouble(this.q.Text.Replace(".", this.decimalchar.ToString())) > 1.0))
            {
                this.play("Default");
                this.q.Text = (Convert.ToDecimal(this.q.Text.Replace(".", this.decimalchar.ToString())) - 1m).ToString().Replace(this.decimalchar.ToString(), ".");
            }
            this.q.Focus();
            this.q.SelectAll();
        }

        /// <summary>
        /// Enter or Tab in the quantity box adds the row through OK_Click. Any other character that
        /// is not a digit or '.' is swallowed.
        /// </summary>
        private void q_KeyPress_1(object sender, KeyPressEventArgs e)
        {
            if ((e.KeyChar == '\r') | (e.KeyChar == '\t'))
            {
                this.OK_Click(this, null);
                e.Handled = true;
                return;
            }
            if (!this.IsNumeric(e.KeyChar) & !(e.KeyChar == '.'))
            {
                e.Handled = true;
            }
        }
    } // fin de la classe FormMain
} // fin namespace
