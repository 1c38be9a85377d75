// Stand-in for SQL Server, which can't be had here: a TDS 7.4 listener on 127.0.0.1 for Mono's SqlClient that
// accepts any login (no encryption, no password check) and runs each sp_executesql call on a SQLite database
// through the SQL Server Compact stand-in (stubs/System.Data.SqlServerCe). Start: mono SqlServer.exe PORT DATABASE
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlServerCe;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace SqlServer
{
    public static class Program
    {
        // SQL_Latin1_General_CP1_CI_AS
        private static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };

        public static void Main(string[] args)
        {
            Listen(int.Parse(args[0]), args[1]).Join();
        }

        // Starts listening at once; each client is served on a thread of its own.
        public static Thread Listen(int port, string database)
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Thread accept = new Thread(() =>
            {
                while (true)
                {
                    TcpClient client = listener.AcceptTcpClient();
                    new Thread(() => Serve(client, database)) { IsBackground = true }.Start();
                }
            });
            accept.IsBackground = true;
            accept.Start();
            return accept;
        }

        private static void Serve(TcpClient client, string database)
        {
            using (client)
            {
                NetworkStream stream = client.GetStream();
                SqlCeConnection conn = new SqlCeConnection("data source='" + database + "'");
                conn.Open();
                byte type;
                byte[] message;
                while ((message = Read(stream, out type)) != null)
                {
                    MemoryStream reply = new MemoryStream();
                    BinaryWriter w = new BinaryWriter(reply, Encoding.Unicode);
                    // Only prelogin, login and RPC messages are acted on. Any other type, such as
                    // a plain SQL batch that SQL Server would run, gets an empty reply.
                    if (type == 0x12)
                    {
                        PreLogin(w);
                    }
                    else if (type == 0x10)
                    {
                        Login(message, w);
                    }
                    else if (type == 0x03)
                    {
                        Rpc(message, conn, w);
                    }
                    Send(stream, reply.ToArray());
                }
            }
        }

        // One message: the payloads of its packets up to the one marked end of message; null at end of stream.
        private static byte[] Read(Stream stream, out byte type)
        {
            MemoryStream message = new MemoryStream();
            byte[] header = new byte[8];
            type = 0;
            do
            {
                if (!Fill(stream, header))
                {
                    return null;
                }
                type = header[0];
                byte[] payload = new byte[((header[2] << 8) | header[3]) - 8];
                if (!Fill(stream, payload))
                {
                    return null;
                }
                message.Write(payload, 0, payload.Length);
            }
            while ((header[1] & 0x01) == 0);
            return message.ToArray();
        }

        private static bool Fill(Stream stream, byte[] buffer)
        {
            for (int read = 0, n; read < buffer.Length; read += n)
            {
                if ((n = stream.Read(buffer, read, buffer.Length - read)) == 0)
                {
                    return false;
                }
            }
            return true;
        }

        // A tabular result, in packets of at most 4096 bytes.
        private static void Send(Stream stream, byte[] data)
        {
            byte id = 1;
            int offset = 0;
            do
            {
                int length = Math.Min(4088, data.Length - offset);
                bool last = offset + length == data.Length;
                stream.Write(new byte[] { 0x04, (byte)(last ? 1 : 0), (byte)((length + 8) >> 8), (byte)(length + 8), 0, 0, id++, 0 }, 0, 8);
                stream.Write(data, offset, length);
                offset += length;
            }
            while (offset < data.Length);
        }

        // Options: version, encryption not supported, instance matched, thread id, no MARS.
        private static void PreLogin(BinaryWriter w)
        {
            byte[][] options = { new byte[] { 15, 0, 0x07, 0xD0, 0, 0 }, new byte[] { 0x02 }, new byte[] { 0 }, new byte[4], new byte[] { 0 } };
            int offset = (options.Length * 5) + 1;
            for (int i = 0; i < options.Length; i++)
            {
                w.Write(new byte[] { (byte)i, (byte)(offset >> 8), (byte)offset, 0, (byte)options[i].Length });
                offset += options[i].Length;
            }
            w.Write((byte)0xFF);
            foreach (byte[] option in options)
            {
                w.Write(option);
            }
        }

        // Any login is accepted: the database it names, LOGINACK for TDS 7.4, its packet size, the collation, DONE.
        private static void Login(byte[] login, BinaryWriter w)
        {
            string database = Encoding.Unicode.GetString(login, BitConverter.ToUInt16(login, 68), BitConverter.ToUInt16(login, 70) * 2);
            EnvChange(w, 1, BVarChar(database), BVarChar("master"));
            w.Write((byte)0xAD);
            byte[] name = BVarChar("SqlServer");
            w.Write((ushort)(1 + 4 + name.Length + 4));
            w.Write(new byte[] { 1, 0x74, 0, 0, 0x04 });
            w.Write(name);
            w.Write(new byte[] { 15, 0, 0x07, 0xD0 });
            EnvChange(w, 4, BVarChar(BitConverter.ToUInt32(login, 8).ToString()), BVarChar("4096"));
            EnvChange(w, 7, Concat(new byte[] { 5 }, Collation), new byte[] { 0 });
            Done(w, 0, 0);
        }

        // sp_executesql: the statement (T-SQL turned into SQLite's), its declarations, then the parameters' values.
        private static void Rpc(byte[] rpc, SqlCeConnection conn, BinaryWriter w)
        {
            int pos = BitConverter.ToInt32(rpc, 0);
            ushort nameLength = BitConverter.ToUInt16(rpc, pos);
            // The procedure's name or id is skipped, so every RPC is run as if it were
            // sp_executesql, where SQL Server would call the procedure named.
            pos += (nameLength == 0xFFFF ? 4 : 2 + (nameLength * 2)) + 2;
            List<KeyValuePair<string, string>> parameters = new List<KeyValuePair<string, string>>();
            while (pos < rpc.Length)
            {
                string name = Encoding.Unicode.GetString(rpc, pos + 1, rpc[pos] * 2);
                pos += 1 + (rpc[pos] * 2) + 1;
                parameters.Add(new KeyValuePair<string, string>(name, Value(rpc, ref pos)));
            }
            DataSet set = new DataSet();
            try
            {
                SqlCeCommand command = new SqlCeCommand(Translate(parameters[0].Value), conn);
                for (int i = 2; i < parameters.Count; i++)
                {
                    command.Parameters.Add(new SqlCeParameter(parameters[i].Key, parameters[i].Value));
                }
                SqlCeDataAdapter adapter = new SqlCeDataAdapter();
                adapter.SelectCommand = command;
                adapter.Fill(set);
            }
            catch (SqlCeException e)
            {
                Error(w, e.Message);
                Done(w, 0x02, 0);
                return;
            }
            // Only the first result table is sent, while SQL Server returns every result set of
            // the statement.
            DataTable table = set.Tables.Count > 0 ? set.Tables[0] : new DataTable();
            if (table.Columns.Count > 0)
            {
                Columns(w, table);
                foreach (DataRow row in table.Rows)
                {
                    w.Write((byte)0xD1);
                    foreach (object item in row.ItemArray)
                    {
                        byte[] text = Encoding.Unicode.GetBytes(item.ToString());
                        w.Write((ushort)(item is DBNull ? 0xFFFF : text.Length));
                        w.Write(text);
                    }
                }
            }
            // The count is the number of rows sent, so an INSERT, UPDATE or DELETE reports 0 here,
            // where SQL Server reports the rows affected.
            Done(w, 0x10, table.Rows.Count);
        }

        // (NOLOCK) goes, "top N" becomes a limit of N rows; '+' between strings is the Compact stand-in's work.
        private static string Translate(string sql)
        {
            sql = sql.Replace("(NOLOCK)", "");
            Match top = Regex.Match(sql, @"\btop\s+(\d+)\s", RegexOptions.IgnoreCase);
            return top.Success ? sql.Remove(top.Index, top.Length) + " limit " + top.Groups[1].Value : sql;
        }

        // A parameter's NVARCHAR or NCHAR value, its length on two bytes, or in chunks when the type's length is max.
        private static string Value(byte[] rpc, ref int pos)
        {
            byte type = rpc[pos];
            if ((type != 0xE7) && (type != 0xEF))
            {
                // Parameters of other types, such as int or datetime, which SQL Server accepts,
                // are refused by throwing, and no reply is sent.
                throw new NotSupportedException("Parameter type 0x" + type.ToString("X2"));
            }
            bool chunked = BitConverter.ToUInt16(rpc, pos + 1) == 0xFFFF;
            pos += 1 + 2 + 5;
            MemoryStream value = new MemoryStream();
            if (!chunked)
            {
                int length = BitConverter.ToUInt16(rpc, pos);
                pos += 2;
                if (length == 0xFFFF)
                {
                    return null;
                }
                value.Write(rpc, pos, length);
                pos += length;
            }
            else if (BitConverter.ToInt64(rpc, pos) == -1)
            {
                pos += 8;
                return null;
            }
            else
            {
                for (pos += 8; BitConverter.ToInt32(rpc, pos) > 0; pos += 4 + BitConverter.ToInt32(rpc, pos))
                {
                    value.Write(rpc, pos + 4, BitConverter.ToInt32(rpc, pos));
                }
                pos += 4;
            }
            return Encoding.Unicode.GetString(value.ToArray());
        }

        // COLMETADATA: every column as a nullable NVARCHAR(4000).
        private static void Columns(BinaryWriter w, DataTable table)
        {
            w.Write((byte)0x81);
            w.Write((ushort)table.Columns.Count);
            foreach (DataColumn column in table.Columns)
            {
                w.Write(0);
                w.Write((ushort)0x0001);
                w.Write((byte)0xE7);
                w.Write((ushort)8000);
                w.Write(Collation);
                w.Write(BVarChar(column.ColumnName));
            }
        }

        private static void Error(BinaryWriter w, string message)
        {
            MemoryStream body = new MemoryStream();
            BinaryWriter b = new BinaryWriter(body, Encoding.Unicode);
            // Every failure gets the same fixed number, state and class whatever SQLite reported,
            // unlike SQL Server, which sends its own error numbers.
            b.Write(50000);
            b.Write(new byte[] { 1, 16 });
            b.Write((ushort)message.Length);
            b.Write(Encoding.Unicode.GetBytes(message));
            b.Write(BVarChar("SqlServer"));
            b.Write(BVarChar(""));
            b.Write(1);
            w.Write((byte)0xAA);
            w.Write((ushort)body.Length);
            w.Write(body.ToArray());
        }

        private static void Done(BinaryWriter w, ushort status, long count)
        {
            w.Write((byte)0xFD);
            w.Write(status);
            w.Write((ushort)0xC1);
            w.Write(count);
        }

        private static void EnvChange(BinaryWriter w, byte type, byte[] newValue, byte[] oldValue)
        {
            w.Write((byte)0xE3);
            w.Write((ushort)(1 + newValue.Length + oldValue.Length));
            w.Write(type);
            w.Write(newValue);
            w.Write(oldValue);
        }

        private static byte[] BVarChar(string s)
        {
            return Concat(new byte[] { (byte)s.Length }, Encoding.Unicode.GetBytes(s));
        }

        private static byte[] Concat(byte[] a, byte[] b)
        {
            byte[] result = new byte[a.Length + b.Length];
            a.CopyTo(result, 0);
            b.CopyTo(result, a.Length);
            return result;
        }
    }
}
