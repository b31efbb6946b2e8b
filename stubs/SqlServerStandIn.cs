// Stand-in for SQL Server: a TDS 7.4 front on 127.0.0.1:1433 that answers what the program's
// SqlClient sends (PRELOGIN, LOGIN7 and sp_executesql) and hands each query to SQLite. It offers
// no encryption and checks no credentials.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Microsoft.Data.Sqlite;

namespace Stubs
{
    public class SqlServerStandIn
    {
        // LCID 0x0409 and its sort flags, sent at login and with every NVARCHAR column.
        static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };

        SqliteConnection db;
        TcpListener listener = new TcpListener(IPAddress.Loopback, 1433);

        public SqlServerStandIn(SqliteConnection db)
        {
            this.db = db;
        }

        public void Start()
        {
            listener.Start();
            new Thread(() =>
            {
                while (true)
                {
                    TcpClient client = listener.AcceptTcpClient();
                    new Thread(() => Serve(client)) { IsBackground = true }.Start();
                }
            }) { IsBackground = true }.Start();
        }

        void Serve(TcpClient client)
        {
            using (client)
            {
                try
                {
                    NetworkStream stream = client.GetStream();
                    byte[] message;
                    while ((message = ReadMessage(stream)) != null)
                    {
                        if (message[0] == 0x12)
                            Send(stream, PreLogin());
                        else if (message[0] == 0x10)
                            Send(stream, Login());
                        else if (message[0] == 0x03)
                            Send(stream, Query(message));
                    }
                }
                catch (Exception ex)
                {
                    // A SQL error, or a client that goes away, closes the connection.
                    Console.WriteLine("SQL Server stand-in: " + ex.Message);
                }
            }
        }

        // Reads the packets of one request, up to the one with the end-of-message bit, and
        // returns the message type followed by the joined payloads; null when the client is gone.
        static byte[] ReadMessage(Stream stream)
        {
            MemoryStream message = new MemoryStream();
            byte[] header = new byte[8];
            do
            {
                if (stream.ReadAtLeast(header, 8, false) < 8)
                    return null;
                if (message.Length == 0)
                    message.WriteByte(header[0]);
                byte[] payload = new byte[(header[2] << 8 | header[3]) - 8];
                stream.ReadExactly(payload);
                message.Write(payload);
            }
            while ((header[1] & 0x01) == 0);
            return message.ToArray();
        }

        // Sends a reply as tabular result packets of at most 4096 bytes.
        static void Send(Stream stream, byte[] reply)
        {
            int offset = 0;
            byte packetID = 1;
            do
            {
                int length = Math.Min(4088, reply.Length - offset);
                byte status = (byte)(offset + length == reply.Length ? 0x01 : 0x00);
                stream.Write(new byte[] { 0x04, status, (byte)((length + 8) >> 8), (byte)(length + 8), 0, 0, packetID++, 0 });
                stream.Write(reply, offset, length);
                offset += length;
            }
            while (offset < reply.Length);
        }

        // VERSION and ENCRYPTION = 2 (not supported), so the client never starts TLS.
        static byte[] PreLogin()
        {
            return new byte[] { 0x00, 0, 11, 0, 6, 0x01, 0, 17, 0, 1, 0xFF, 16, 0, 0, 0, 0, 0, 2 };
        }

        // ENVCHANGE with the collation, LOGINACK for TDS 7.4, DONE.
        static byte[] Login()
        {
            MemoryStream ms = new MemoryStream();
            BinaryWriter w = new BinaryWriter(ms);
            w.Write(new byte[] { 0xE3, 8, 0, 7, 5 });
            w.Write(Collation);
            w.Write((byte)0);
            byte[] name = Encoding.Unicode.GetBytes("Stand-in");
            w.Write((byte)0xAD);
            w.Write((short)(10 + name.Length));
            w.Write(new byte[] { 1, 0x74, 0, 0, 4, (byte)(name.Length / 2) });
            w.Write(name);
            w.Write(new byte[] { 16, 0, 0, 0 });
            Done(w, 0, 0);
            return ms.ToArray();
        }

        static void Done(BinaryWriter w, short status, long rowCount)
        {
            w.Write((byte)0xFD);
            w.Write(status);
            w.Write((short)0xC1);
            w.Write(rowCount);
        }

        // An sp_executesql call: the statement, its declarations, then the named values, all
        // NVARCHAR. Runs the statement on SQLite and returns its columns and rows.
        byte[] Query(byte[] message)
        {
            BinaryReader r = new BinaryReader(new MemoryStream(message, 1, message.Length - 1));
            r.ReadBytes(r.ReadInt32() - 4 + 6);  // ALL_HEADERS, then ProcID 0xFFFF 10 and OptionFlags
            SqliteCommand cmd = db.CreateCommand();
            while (r.BaseStream.Position < r.BaseStream.Length)
            {
                string name = Encoding.Unicode.GetString(r.ReadBytes(r.ReadByte() * 2));
                r.ReadBytes(2);  // status and type 0xE7
                int maxLength = r.ReadUInt16();
                r.ReadBytes(5);  // collation
                object value = ReadValue(r, maxLength == 0xFFFF);
                if (cmd.CommandText == "")
                    cmd.CommandText = (string)value;
                else if (name != "")
                    cmd.Parameters.AddWithValue(name, value);
            }
            Console.WriteLine("SQL Server stand-in: " + cmd.CommandText);

            MemoryStream ms = new MemoryStream();
            BinaryWriter w = new BinaryWriter(ms);
            lock (db)
            {
                using (SqliteDataReader reader = cmd.ExecuteReader())
                {
                    // Columns declared smallint or int go as INTN, the rest as NVARCHAR.
                    int[] sizes = new int[reader.FieldCount];
                    w.Write((byte)0x81);
                    w.Write((short)reader.FieldCount);
                    for (int i = 0; i < reader.FieldCount; i++)
                    {
                        string type = reader.GetDataTypeName(i).ToLower();
                        sizes[i] = type == "smallint" ? 2 : type == "int" ? 4 : 0;
                        w.Write(0);
                        w.Write((short)0x0001);  // nullable
                        if (sizes[i] > 0)
                            w.Write(new byte[] { 0x26, (byte)sizes[i] });
                        else
                        {
                            w.Write((byte)0xE7);
                            w.Write((short)8000);
                            w.Write(Collation);
                        }
                        w.Write((byte)reader.GetName(i).Length);
                        w.Write(Encoding.Unicode.GetBytes(reader.GetName(i)));
                    }
                    long rowCount = 0;
                    for (; reader.Read(); rowCount++)
                    {
                        w.Write((byte)0xD1);
                        for (int i = 0; i < sizes.Length; i++)
                        {
                            if (sizes[i] > 0)
                            {
                                w.Write((byte)(reader.IsDBNull(i) ? 0 : sizes[i]));
                                if (!reader.IsDBNull(i))
                                    w.Write(BitConverter.GetBytes(reader.GetInt64(i)), 0, sizes[i]);
                            }
                            else if (reader.IsDBNull(i))
                                w.Write((ushort)0xFFFF);
                            else
                            {
                                byte[] text = Encoding.Unicode.GetBytes(reader.GetString(i));
                                w.Write((ushort)text.Length);
                                w.Write(text);
                            }
                        }
                    }
                    Done(w, 0x10, rowCount);
                }
            }
            return ms.ToArray();
        }

        // An NVARCHAR value: a 2-byte length, or, for nvarchar(max), an 8-byte total and then
        // chunks with 4-byte lengths up to a zero one. All ones stand for NULL.
        static object ReadValue(BinaryReader r, bool plp)
        {
            MemoryStream text = new MemoryStream();
            if (!plp)
            {
                int length = r.ReadUInt16();
                if (length == 0xFFFF)
                    return DBNull.Value;
                text.Write(r.ReadBytes(length));
            }
            else if (r.ReadUInt64() == ulong.MaxValue)
                return DBNull.Value;
            else
            {
                for (int length = r.ReadInt32(); length > 0; length = r.ReadInt32())
                    text.Write(r.ReadBytes(length));
            }
            return Encoding.Unicode.GetString(text.ToArray());
        }
    }
}
