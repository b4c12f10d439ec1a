// Stand-in for SQL Server, which does not run here. It speaks as much TDS as Mono's SqlClient
// needs, on 127.0.0.1 and unencrypted, and runs no SQL: it appends every statement it receives,
// with its parameters, to a journal file, and answers from a JSON data file that maps a statement's
// exact text to rows (an array of objects) or to {"error": "..."}. Other statements get no rows.
// Run it as: SqlServer.exe PORT DATA.json JOURNAL.txt
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;

public static class SqlServer
{
    private const int PacketSize = 4096;
    private static readonly object journalLock = new object();

    private static void Main(string[] args)
    {
        Start(int.Parse(args[0]), args[1], args[2]);
        Thread.Sleep(Timeout.Infinite);
    }

    /// <summary>Listens on the port (0 picks a free one) and returns the port.</summary>
    public static int Start(int port, string dataPath, string journalPath)
    {
        var listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        new Thread(() =>
        {
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                new Thread(() => Serve(client, dataPath, journalPath)) { IsBackground = true }.Start();
            }
        }) { IsBackground = true }.Start();
        return ((IPEndPoint)listener.LocalEndpoint).Port;
    }

    private static void Serve(TcpClient client, string dataPath, string journalPath)
    {
        using (client)
        using (NetworkStream stream = client.GetStream())
        {
            byte type;
            byte[] message;
            while ((message = ReadMessage(stream, out type)) != null)
            {
                var reader = new BinaryReader(new MemoryStream(message), Encoding.Unicode);
                var answer = new BinaryWriter(new MemoryStream(), Encoding.Unicode);
                if (type == 0x12)
                {
                    // PRELOGIN: version, then encryption not supported.
                    answer.Write(new byte[] { 0x00, 0, 11, 0, 6, 0x01, 0, 17, 0, 1, 0xFF, 14, 0, 0, 0, 0, 0, 0x02 });
                }
                else if (type == 0x10)
                {
                    // LOGIN7: any login is accepted.
                    Token(answer, 0xAD, token =>
                    {
                        token.Write((byte)1);
                        token.Write(new byte[] { 0x74, 0, 0, 4 });
                        WriteBVarChar(token, "SqlServer");
                        token.Write(new byte[] { 14, 0, 0, 0 });
                    });
                    Token(answer, 0xE3, token =>
                    {
                        token.Write((byte)4);
                        WriteBVarChar(token, PacketSize.ToString());
                        WriteBVarChar(token, PacketSize.ToString());
                    });
                    Token(answer, 0xE3, token =>
                    {
                        token.Write(new byte[] { 7, 5, 0x09, 0x04, 0xD0, 0x00, 0x34, 0 });
                    });
                    WriteDone(answer, 0, 0);
                }
                else if (type == 0x01 || type == 0x03)
                {
                    reader.BaseStream.Position = reader.ReadInt32();
                    string statement = type == 0x01 ? Encoding.Unicode.GetString(reader.ReadBytes(message.Length - (int)reader.BaseStream.Position)) : null;
                    var parameters = new List<string>();
                    // Every RPC is read as sp_executesql, whatever procedure name or id it
                    // carries; SQL Server runs the procedure it names.
                    if (type == 0x03)
                    {
                        // sp_executesql: the statement, the declarations, then the values.
                        reader.ReadBytes(reader.ReadUInt16() == 0xFFFF ? 4 : 2);
                        while (reader.BaseStream.Position < message.Length)
                        {
                            string name = ReadBVarChar(reader);
                            // Status, type (NVARCHAR), maximum length and collation.
                            reader.ReadBytes(9);
                            int length = reader.ReadUInt16();
                            parameters.Add(name + "=" + (length == 0xFFFF ? null : Encoding.Unicode.GetString(reader.ReadBytes(length))));
                        }

                        statement = parameters[0].Substring(parameters[0].IndexOf('=') + 1);
                        parameters.RemoveRange(0, 2);
                    }

                    lock (journalLock)
                    {
                        File.AppendAllText(journalPath, string.Join("\t", new[] { statement }.Concat(parameters)) + "\n");
                    }

                    Answer(answer, JObject.Parse(File.ReadAllText(dataPath))[statement]);
                }

                Send(stream, ((MemoryStream)answer.BaseStream).ToArray());
            }
        }
    }

    private static void Answer(BinaryWriter answer, JToken entry)
    {
        var error = entry as JObject;
        var rows = entry as JArray;
        if (error != null)
        {
            Token(answer, 0xAA, token =>
            {
                // Every error goes out as number 50000, state 1, class 16; SQL Server sends the
                // number, state and severity of the actual error.
                token.Write(50000);
                token.Write((byte)1);
                token.Write((byte)16);
                token.Write((ushort)error.Value<string>("error").Length);
                token.Write(Encoding.Unicode.GetBytes(error.Value<string>("error")));
                WriteBVarChar(token, "SqlServer");
                WriteBVarChar(token, string.Empty);
                token.Write(1);
            });
            WriteDone(answer, 0x02, 0);
            return;
        }

        if (rows == null || rows.Count == 0)
        {
            WriteDone(answer, 0, 0);
            return;
        }

        // Integers go as INTN of length 4, everything else as NVARCHAR(4000).
        List<JProperty> columns = ((JObject)rows[0]).Properties().ToList();
        answer.Write((byte)0x81);
        answer.Write((ushort)columns.Count);
        foreach (JProperty column in columns)
        {
            answer.Write(0);
            answer.Write((ushort)1);
            answer.Write(column.Value.Type == JTokenType.Integer ? new byte[] { 0x26, 4 } : new byte[] { 0xE7, 0x40, 0x1F, 0x09, 0x04, 0xD0, 0x00, 0x34 });
            WriteBVarChar(answer, column.Name);
        }

        foreach (JObject row in rows)
        {
            answer.Write((byte)0xD1);
            foreach (JProperty column in columns)
            {
                JToken value = row[column.Name];
                if (column.Value.Type == JTokenType.Integer)
                {
                    answer.Write((byte)4);
                    answer.Write(value.Value<int>());
                }
                else
                {
                    byte[] text = Encoding.Unicode.GetBytes(value.ToString());
                    answer.Write((ushort)text.Length);
                    answer.Write(text);
                }
            }
        }

        WriteDone(answer, 0x10, rows.Count);
    }

    private static void Token(BinaryWriter answer, byte type, Action<BinaryWriter> write)
    {
        var body = new BinaryWriter(new MemoryStream(), Encoding.Unicode);
        write(body);
        byte[] bytes = ((MemoryStream)body.BaseStream).ToArray();
        answer.Write(type);
        answer.Write((ushort)bytes.Length);
        answer.Write(bytes);
    }

    private static void WriteDone(BinaryWriter answer, ushort status, long rowCount)
    {
        answer.Write((byte)0xFD);
        answer.Write(status);
        answer.Write((ushort)0);
        answer.Write(rowCount);
    }

    private static void WriteBVarChar(BinaryWriter writer, string text)
    {
        writer.Write((byte)text.Length);
        writer.Write(Encoding.Unicode.GetBytes(text));
    }

    private static string ReadBVarChar(BinaryReader reader)
    {
        return Encoding.Unicode.GetString(reader.ReadBytes(reader.ReadByte() * 2));
    }

    /// <summary>Reads packets up to the one marked last; null when the client has gone.</summary>
    private static byte[] ReadMessage(Stream stream, out byte type)
    {
        var message = new MemoryStream();
        byte[] header = new byte[8];
        type = 0;
        do
        {
            if (!ReadFully(stream, header))
            {
                return null;
            }

            type = header[0];
            byte[] payload = new byte[((header[2] << 8) | header[3]) - 8];
            if (!ReadFully(stream, payload))
            {
                return null;
            }

            message.Write(payload, 0, payload.Length);
        }
        while ((header[1] & 0x01) == 0);
        return message.ToArray();
    }

    private static bool ReadFully(Stream stream, byte[] buffer)
    {
        int read = 0;
        int count;
        while (read < buffer.Length && (count = stream.Read(buffer, read, buffer.Length - read)) > 0)
        {
            read += count;
        }

        return read == buffer.Length;
    }

    private static void Send(Stream stream, byte[] message)
    {
        int offset = 0;
        byte packetId = 1;
        do
        {
            int length = Math.Min(PacketSize - 8, message.Length - offset);
            bool last = offset + length == message.Length;
            stream.Write(new byte[] { 0x04, (byte)(last ? 1 : 0), (byte)((length + 8) >> 8), (byte)(length + 8), 0, 0, packetId++, 0 }, 0, 8);
            stream.Write(message, offset, length);
            offset += length;
        }
        while (offset < message.Length);
    }
}
