// Stand-in for the ADODB COM library, which Mono does not have: a Connection to the SQLite file that
// the connection string's "Data Source" names (through Mono.Data.Sqlite), and a Recordset that runs
// the SQL and walks its rows.
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Runtime.InteropServices;
using Mono.Data.Sqlite;

namespace ADODB
{
	public enum CursorTypeEnum { adOpenKeyset = 1 }

	public enum LockTypeEnum { adLockOptimistic = 3 }

	public enum ObjectStateEnum { adStateClosed = 0, adStateOpen = 1 }

	public class Field
	{
		public object Value;
	}

	public class Connection
	{
		internal SqliteConnection m_sqliteConnection;

		public void Open(string ConnectionString, string UserID, string Password, int Options)
		{
			DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
			builder.ConnectionString = ConnectionString;
			// a missing database file is an error, as it is for ADO
			m_sqliteConnection = new SqliteConnection("Data Source=" + builder["Data Source"] + ";FailIfMissing=True");
			m_sqliteConnection.Open();
		}

		public int State
		{
			get { return m_sqliteConnection != null && m_sqliteConnection.State == System.Data.ConnectionState.Open ? (int)ObjectStateEnum.adStateOpen : (int)ObjectStateEnum.adStateClosed; }
		}

		/// <summary> Closes the SQLite connection; as in ADO, closing a closed connection is an error.</summary>
		public void Close()
		{
			if (State == (int)ObjectStateEnum.adStateClosed)
				throw new COMException("Operation is not allowed when the object is closed.");
			m_sqliteConnection.Close();
		}
	}

	public class Recordset
	{
		private const string m_strNoRecord = "Either BOF or EOF is True, or the current record has been deleted.";
		private List<Dictionary<string, Field>> m_listRows = new List<Dictionary<string, Field>>();
		private int m_nPosition;

		public void Open(object Source, object ActiveConnection, CursorTypeEnum CursorType, LockTypeEnum LockType, int Options)
		{
			using (SqliteCommand command = new SqliteCommand((string)Source, ((Connection)ActiveConnection).m_sqliteConnection))
			using (SqliteDataReader reader = command.ExecuteReader())
			{
				while (reader.Read())
				{
					Dictionary<string, Field> row = new Dictionary<string, Field>(StringComparer.OrdinalIgnoreCase);
					for (int i = 0; i < reader.FieldCount; i++)
					{
						Field field = new Field();
						field.Value = reader.GetValue(i);
						row[reader.GetName(i)] = field;
					}
					m_listRows.Add(row);
				}
			}
			m_nPosition = 0;
		}

		public bool EOF
		{
			get { return m_nPosition >= m_listRows.Count; }
		}

		/// <summary> The current row's fields by column name.</summary>
		public Dictionary<string, Field> Fields
		{
			get
			{
				if (EOF)
					throw new COMException(m_strNoRecord);
				return m_listRows[m_nPosition];
			}
		}

		/// <summary> Raises an error on an empty recordset, as ADO does.</summary>
		public void MoveFirst()
		{
			if (m_listRows.Count == 0)
				throw new COMException(m_strNoRecord);
			m_nPosition = 0;
		}

		public void MoveNext()
		{
			if (EOF)
				throw new COMException(m_strNoRecord);
			m_nPosition++;
		}
	}
}
