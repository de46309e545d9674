// Stand-in for Microsoft SQL Server, which cannot run here: a small TDS 7.4 server on 127.0.0.1
// (port 1433, or SPG_SQLSERVER_PORT) that hands the work to MariaDB (SPG_MARIADB_HOST and
// SPG_MARIADB_PORT, 127.0.0.1:3306 unless set). It logs in to MariaDB with the login, password
// and database that the client sends, runs each SQL batch and each sp_executesql call there with
// its @ parameters, and sends the rows back. It turns TOP n into LIMIT n and the two-argument
// ISNULL into IFNULL, which MariaDB lacks; stubs/sqlserver.sql gives the database OBJECT_ID,
// COLUMNPROPERTY and COL_LENGTH. No TLS: PRELOGIN answers that encryption is not supported.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using MySqlConnector;

namespace SqlServerStandIn
{
	internal static class TdsServer
	{
		private static void Main()
		{
			int port = int.Parse(Environment.GetEnvironmentVariable("SPG_SQLSERVER_PORT") ?? "1433");
			TcpListener listener = new TcpListener(IPAddress.Loopback, port);
			listener.Start();
			Console.WriteLine("SQL Server stand-in listening on 127.0.0.1:" + port);
			while (true)
			{
				TcpClient client = listener.AcceptTcpClient();
				new Thread(() => new TdsSession(client).Run()) { IsBackground = true }.Start();
			}
		}
	}

	/// <summary>
	/// One client connection and the MariaDB connection that serves it.
	/// </summary>
	internal class TdsSession
	{
		private const byte SqlBatch = 0x01, Rpc = 0x03, Reply = 0x04, Attention = 0x06, Login7 = 0x10, PreLogin = 0x12;
		private const int PacketSize = 4096;

		private readonly TcpClient client;
		private readonly NetworkStream stream;
		private MySqlConnection connection;

		public TdsSession(TcpClient client)
		{
			this.client = client;
			stream = client.GetStream();
		}

		public void Run()
		{
			try
			{
				byte type;
				byte[] message;
				while ((message = ReadMessage(out type)) != null)
				{
					switch (type)
					{
						case PreLogin: Send(PreLoginReply()); break;
						case Login7: if (!Login(message)) return; break;
						case SqlBatch: Execute(Encoding.Unicode.GetString(message, AllHeadersLength(message), message.Length - AllHeadersLength(message)), new List<MySqlParameter>(), false); break;
						case Rpc: ExecuteRpc(message); break;
						case Attention: Send(Done(0xFD, 0x0020, 0)); break;
					}
				}
			}
			catch (IOException)
			{
			}
			finally
			{
				if (connection != null)
					connection.Dispose();
				client.Close();
			}
		}

		#region Packets
		/// <summary>
		/// Reads the packets of one message up to the one marked end of message.
		/// </summary>
		private byte[] ReadMessage(out byte type)
		{
			MemoryStream message = new MemoryStream();
			byte[] header = new byte[8];
			type = 0;
			while (true)
			{
				if (!ReadFully(header, 8))
					return null;
				type = header[0];
				int length = (header[2] << 8) | header[3];
				byte[] body = new byte[length - 8];
				if (!ReadFully(body, body.Length))
					return null;
				message.Write(body, 0, body.Length);
				if ((header[1] & 0x01) != 0)
					return message.ToArray();
			}
		}

		private bool ReadFully(byte[] buffer, int count)
		{
			int read = 0;
			while (read < count)
			{
				int n = stream.Read(buffer, read, count - read);
				if (n == 0)
					return false;
				read += n;
			}
			return true;
		}

		/// <summary>
		/// Sends a reply, split into packets of PacketSize bytes.
		/// </summary>
		private void Send(byte[] payload)
		{
			int offset = 0;
			byte packetId = 1;
			do
			{
				int length = Math.Min(PacketSize - 8, payload.Length - offset);
				bool last = offset + length == payload.Length;
				byte[] packet = new byte[length + 8];
				packet[0] = Reply;
				packet[1] = (byte)(last ? 0x01 : 0x00);
				packet[2] = (byte)(packet.Length >> 8);
				packet[3] = (byte)packet.Length;
				packet[6] = packetId++;
				Buffer.BlockCopy(payload, offset, packet, 8, length);
				stream.Write(packet, 0, packet.Length);
				offset += length;
			}
			while (offset < payload.Length);
		}
		#endregion

		#region Login
		private static byte[] PreLoginReply()
		{
			// options: version, encryption (2 = not supported), instance, MARS
			return new byte[]
			{
				0x00, 0, 21, 0, 6,
				0x01, 0, 27, 0, 1,
				0x02, 0, 28, 0, 1,
				0x04, 0, 29, 0, 1,
				0xFF,
				15, 0, 0x07, 0xD0, 0, 0,
				0x02,
				0x00,
				0x00
			};
		}

		/// <summary>
		/// Reads the login, password and database of LOGIN7 and logs in to MariaDB with them.
		/// </summary>
		private bool Login(byte[] login)
		{
			string user = LoginField(login, 40);
			string database = LoginField(login, 68);
			int passwordOffset = BitConverter.ToUInt16(login, 44);
			byte[] password = new byte[BitConverter.ToUInt16(login, 46) * 2];
			for (int i = 0; i < password.Length; i++)
			{
				int b = login[passwordOffset + i] ^ 0xA5;
				password[i] = (byte)(((b & 0x0F) << 4) | (b >> 4));
			}

			MySqlConnectionStringBuilder builder = new MySqlConnectionStringBuilder();
			builder.Server = Environment.GetEnvironmentVariable("SPG_MARIADB_HOST") ?? "127.0.0.1";
			builder.Port = uint.Parse(Environment.GetEnvironmentVariable("SPG_MARIADB_PORT") ?? "3306");
			builder.UserID = user;
			builder.Password = Encoding.Unicode.GetString(password);
			builder.Database = database;
			builder.Pooling = false;
			try
			{
				connection = new MySqlConnection(builder.ConnectionString);
				connection.Open();
			}
			catch (MySqlException ex)
			{
				TokenWriter error = new TokenWriter();
				error.Error(18456, 14, "Login failed for user '" + user + "'. " + ex.Message);
				error.Append(Done(0xFD, 0x0002, 0));
				Send(error.ToArray());
				return false;
			}

			TokenWriter reply = new TokenWriter();
			reply.EnvChange(1, database, "master");
			reply.Byte(0xE3);
			reply.UShort(3 + TokenWriter.Collation.Length);
			reply.Byte(7);
			reply.Byte((byte)TokenWriter.Collation.Length);
			reply.Bytes(TokenWriter.Collation);
			reply.Byte(0);
			reply.EnvChange(4, PacketSize.ToString(), PacketSize.ToString());
			// LOGINACK: interface, TDS 7.4, program name and version
			byte[] name = Encoding.Unicode.GetBytes("Microsoft SQL Server");
			reply.Byte(0xAD);
			reply.UShort(1 + 4 + 1 + name.Length + 4);
			reply.Byte(1);
			reply.Bytes(new byte[] { 0x74, 0x00, 0x00, 0x04 });
			reply.Byte((byte)(name.Length / 2));
			reply.Bytes(name);
			reply.Bytes(new byte[] { 15, 0, 0x07, 0xD0 });
			reply.Append(Done(0xFD, 0, 0));
			Send(reply.ToArray());
			return true;
		}

		private static string LoginField(byte[] login, int position)
		{
			return Encoding.Unicode.GetString(login, BitConverter.ToUInt16(login, position), BitConverter.ToUInt16(login, position + 2) * 2);
		}
		#endregion

		#region Requests
		private static int AllHeadersLength(byte[] message)
		{
			return BitConverter.ToInt32(message, 0);
		}

		/// <summary>
		/// Runs sp_executesql: @stmt with the parameters that follow @params.
		/// </summary>
		private void ExecuteRpc(byte[] message)
		{
			int position = AllHeadersLength(message);
			int nameLength = BitConverter.ToUInt16(message, position);
			position += 2;
			string procedure = "sp_executesql";
			if (nameLength != 0xFFFF)
			{
				procedure = Encoding.Unicode.GetString(message, position, nameLength * 2);
				position += nameLength * 2;
			}
			else if (BitConverter.ToUInt16(message, position) != 10)
				procedure = "#" + BitConverter.ToUInt16(message, position);
			else
				position += 2;
			position += 2;

			if (!procedure.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase))
			{
				TokenWriter error = new TokenWriter();
				error.Error(2812, 16, "Could not find stored procedure '" + procedure + "'.");
				error.Append(Done(0xFE, 0x0002, 0));
				Send(error.ToArray());
				return;
			}

			List<MySqlParameter> parameters = new List<MySqlParameter>();
			string statement = null;
			for (int index = 0; position < message.Length; index++)
			{
				string name = Encoding.Unicode.GetString(message, position + 1, message[position] * 2);
				position += 1 + message[position] * 2 + 1;
				object value = ReadValue(message, ref position);
				if (index == 0)
					statement = (string)value;
				else if (index > 1)
					parameters.Add(new MySqlParameter(name, value));
			}
			Execute(statement, parameters, true);
		}

		/// <summary>
		/// Reads the type and value of an RPC parameter: NVARCHAR and NCHAR, up to NVARCHAR(MAX).
		/// </summary>
		private static object ReadValue(byte[] message, ref int position)
		{
			byte type = message[position];
			if (type != 0xE7 && type != 0xEF)
				throw new NotSupportedException(string.Format("parameter type 0x{0:X2}", type));
			int maxLength = BitConverter.ToUInt16(message, position + 1);
			position += 1 + 2 + TokenWriter.Collation.Length;
			if (maxLength != 0xFFFF)
			{
				int length = BitConverter.ToUInt16(message, position);
				position += 2;
				if (length == 0xFFFF)
					return DBNull.Value;
				position += length;
				return Encoding.Unicode.GetString(message, position - length, length);
			}
			ulong total = BitConverter.ToUInt64(message, position);
			position += 8;
			if (total == ulong.MaxValue)
				return DBNull.Value;
			MemoryStream value = new MemoryStream();
			int chunk;
			while ((chunk = BitConverter.ToInt32(message, position)) != 0)
			{
				value.Write(message, position + 4, chunk);
				position += 4 + chunk;
			}
			position += 4;
			return Encoding.Unicode.GetString(value.ToArray());
		}

		/// <summary>
		/// Runs the statement on MariaDB and sends each result, or the error, back.
		/// </summary>
		private void Execute(string sql, List<MySqlParameter> parameters, bool rpc)
		{
			byte done = rpc ? (byte)0xFF : (byte)0xFD;
			TokenWriter reply = new TokenWriter();
			try
			{
				using (MySqlCommand command = new MySqlCommand(Dialect.Translate(sql), connection))
				{
					command.Parameters.AddRange(parameters.ToArray());
					using (MySqlDataReader reader = command.ExecuteReader())
					{
						do
						{
							long rows = reader.RecordsAffected < 0 ? 0 : reader.RecordsAffected;
							if (reader.FieldCount > 0)
								rows = reply.Result(reader);
							reply.Append(Done(done, 0x0011, rows));
						}
						while (reader.NextResult());
					}
				}
			}
			catch (MySqlException ex)
			{
				reply = new TokenWriter();
				reply.Error(ex.Number, 16, ex.Message);
				reply.Append(Done(done, 0x0002, 0));
			}
			if (rpc)
			{
				reply.Byte(0x79);
				reply.Int(0);
				reply.Append(Done(0xFE, 0, 0));
			}
			else
				reply.LastDone();
			Send(reply.ToArray());
		}

		private static byte[] Done(byte token, int status, long rows)
		{
			TokenWriter done = new TokenWriter();
			done.Byte(token);
			done.UShort(status);
			done.UShort(0);
			done.Bytes(BitConverter.GetBytes(rows));
			return done.ToArray();
		}
		#endregion
	}

	/// <summary>
	/// Builds the tokens of a reply.
	/// </summary>
	internal class TokenWriter
	{
		// Latin1_General_CI_AS, the collation sent with every string
		internal static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
		private readonly MemoryStream buffer = new MemoryStream();
		private int lastDone = -1;

		public void Byte(byte value) { buffer.WriteByte(value); }
		public void Bytes(byte[] value) { buffer.Write(value, 0, value.Length); }
		public void UShort(int value) { Bytes(BitConverter.GetBytes((ushort)value)); }
		public void Int(int value) { Bytes(BitConverter.GetBytes(value)); }
		public byte[] ToArray() { return buffer.ToArray(); }

		public void Append(byte[] done)
		{
			lastDone = (int)buffer.Length;
			Bytes(done);
		}

		/// <summary>
		/// Clears the "more" bit of the last DONE, which ends the reply.
		/// </summary>
		public void LastDone()
		{
			byte[] bytes = buffer.GetBuffer();
			bytes[lastDone + 1] &= 0xFE;
		}

		private void BVarChar(string value)
		{
			Byte((byte)value.Length);
			Bytes(Encoding.Unicode.GetBytes(value));
		}

		public void EnvChange(byte type, string newValue, string oldValue)
		{
			Byte(0xE3);
			UShort(1 + 1 + newValue.Length * 2 + 1 + oldValue.Length * 2);
			Byte(type);
			BVarChar(newValue);
			BVarChar(oldValue);
		}

		public void Error(int number, byte severity, string message)
		{
			byte[] text = Encoding.Unicode.GetBytes(message);
			Byte(0xAA);
			UShort(4 + 1 + 1 + 2 + text.Length + 1 + 1 + 4);
			Int(number);
			Byte(1);
			Byte(severity);
			UShort(message.Length);
			Bytes(text);
			Byte(0);
			Byte(0);
			Int(1);
		}

		/// <summary>
		/// Writes COLMETADATA and a ROW per row: whole numbers as BIGINT, floating point as FLOAT,
		/// everything else as NVARCHAR(MAX). Returns the number of rows.
		/// </summary>
		public long Result(MySqlDataReader reader)
		{
			int count = reader.FieldCount;
			char[] kinds = new char[count];
			Byte(0x81);
			UShort(count);
			for (int i = 0; i < count; i++)
			{
				Type type = reader.GetFieldType(i);
				Int(0);
				UShort(0x0001);
				if (type == typeof(long) || type == typeof(int) || type == typeof(short) || type == typeof(sbyte)
					|| type == typeof(ulong) || type == typeof(uint) || type == typeof(ushort) || type == typeof(byte))
				{
					kinds[i] = 'i';
					Bytes(new byte[] { 0x26, 8 });
				}
				else if (type == typeof(double) || type == typeof(float))
				{
					kinds[i] = 'f';
					Bytes(new byte[] { 0x6D, 8 });
				}
				else
				{
					kinds[i] = 's';
					Byte(0xE7);
					UShort(0xFFFF);
					Bytes(Collation);
				}
				BVarChar(reader.GetName(i));
			}

			long rows = 0;
			while (reader.Read())
			{
				rows++;
				Byte(0xD1);
				for (int i = 0; i < count; i++)
				{
					object value = reader.GetValue(i);
					bool isNull = value == DBNull.Value;
					if (kinds[i] == 'i' || kinds[i] == 'f')
					{
						Byte((byte)(isNull ? 0 : 8));
						if (!isNull)
							Bytes(kinds[i] == 'i' ? BitConverter.GetBytes(Convert.ToInt64(value)) : BitConverter.GetBytes(Convert.ToDouble(value)));
					}
					else if (isNull)
						Bytes(BitConverter.GetBytes(ulong.MaxValue));
					else
					{
						byte[] text = Encoding.Unicode.GetBytes(Convert.ToString(value, CultureInfo.InvariantCulture));
						Bytes(BitConverter.GetBytes((ulong)text.Length));
						if (text.Length > 0)
						{
							Int(text.Length);
							Bytes(text);
						}
						Int(0);
					}
				}
			}
			return rows;
		}
	}

	/// <summary>
	/// Turns the parts of SQL Server's dialect that MariaDB lacks into MariaDB's.
	/// </summary>
	internal static class Dialect
	{
		public static string Translate(string sql)
		{
			// ISNULL(a, b) is IFNULL(a, b); MariaDB's one-argument ISNULL stays
			foreach (Match m in Regex.Matches(sql, @"\bISNULL\s*\(", RegexOptions.IgnoreCase))
			{
				int commas = 0;
				End(sql, m.Index + m.Length, ref commas);
				if (commas == 1)
					sql = sql.Substring(0, m.Index) + "IFNULL" + sql.Substring(m.Index + 6);
			}
			// SELECT TOP n ... is SELECT ... LIMIT n, at the end of the same query
			Match top;
			while ((top = Regex.Match(sql, @"\bSELECT\s+TOP\s+(\d+)\s+", RegexOptions.IgnoreCase)).Success)
			{
				int start = top.Index + top.Length;
				int commas = 0;
				int end = End(sql, start, ref commas);
				sql = sql.Substring(0, top.Index) + "SELECT " + sql.Substring(start, end - start) + " LIMIT " + top.Groups[1].Value + sql.Substring(end);
			}
			return sql;
		}

		/// <summary>
		/// Finds where the text that starts at start ends: at the parenthesis that closes it, a
		/// semicolon or the end. Counts the commas outside parentheses and quotes on the way.
		/// </summary>
		private static int End(string sql, int start, ref int commas)
		{
			int depth = 0;
			bool quoted = false;
			for (int i = start; i < sql.Length; i++)
			{
				char c = sql[i];
				if (c == '\'')
					quoted = !quoted;
				else if (quoted)
					continue;
				else if (c == '(')
					depth++;
				else if (c == ')' && depth-- == 0)
					return i;
				else if (c == ';' && depth == 0)
					return i;
				else if (c == ',' && depth == 0)
					commas++;
			}
			return sql.Length;
		}
	}
}
