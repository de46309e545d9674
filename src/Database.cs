using System;
using System.Collections;

namespace Caltatec.SPGenerator
{
	/// <summary>
	/// Summary description for Database.
	/// </summary>
	public class Database
	{
		private string sDatabaseName;
		private string sDatabaseType;
		private string sServerName;
		private string sPort;
		private string sLoginName;
		private string sPassword;
		/// <summary>
		/// WindowsAuthentication is a string here while IEngine exposes it as a bool, so a caller
		/// must convert between the two.
		/// </summary>
		private string sWindowsAuthentication;
		/// <summary>
		/// The procedure name fields, Prefix and Suffix, start null until set.
		/// </summary>
		private string sInsertProc;
		private string sUpdateProc;
		private string sDeleteProc;
		private string sReadProc;
		private string sReadAllProc;
		private string sReadByFKProc;
		private string sViewProc;
		private string sPrefix;
		private string sSuffix;

		/// <summary>
		/// spCollection is created here but nothing in this class reads or exposes it.
		/// </summary>
		private Hashtable spCollection;
		/// <summary>
		/// Tables holds Table objects added through AddTable, kept in the order they were added.
		/// </summary>
		private ArrayList tableCollection;

		public Database()
		{
			spCollection = new Hashtable();
			tableCollection = new ArrayList();
		}

		/// <summary>
		/// Database Name
		/// </summary>
		public string DatabaseName
		{
			get
			{
				return sDatabaseName;
			}
			set
			{
				sDatabaseName = value;
			}
		}

		/// <summary>
		/// Database Type
		/// </summary>
		public string DatabaseType
		{
			get
			{
				return sDatabaseType;
			}
			set
			{
				sDatabaseType = value;
			}
		}

		/// <summary>
		/// Database Server Name
		/// </summary>
		public string ServerName
		{
			get
			{
				return sServerName;
			}
			set
			{
				sServerName = value;
			}
		}

		/// <summary>
		/// Port
		/// </summary>
		public string Port
		{
			get
			{
				return sPort;
			}
			set
			{
				sPort = value;
			}
		}

		/// <summary>
		/// Database Login Name
		/// </summary>
		public string LoginName
		{
			get
			{
				return sLoginName;
			}
			set
			{
				sLoginName = value;
			}
		}

		/// <summary>
		/// Database Login Password
		/// </summary>
		public string Password
		{
			get
			{
				return sPassword;
			}
			set
			{
				sPassword = value;
			}
		}

		/// <summary>
		/// Windows Authentication (for MS SQL Server and MSDE)
		/// </summary>
		public string WindowsAuthentication
		{
			get
			{
				return sWindowsAuthentication;
			}
			set
			{
				sWindowsAuthentication = value;
			}
		}

		/// <summary>
		/// Insert StoredProcedure
		/// </summary>
		public string InsertProc
		{
			get
			{
				return sInsertProc;
			}
			set
			{
				sInsertProc = value;
			}
		}

		/// <summary>
		/// Update StoredProcedure
		/// </summary>
		public string UpdateProc
		{
			get
			{
				return sUpdateProc;
			}
			set
			{
				sUpdateProc = value;
			}
		}

		/// <summary>
		/// Delete StoredProcedure
		/// </summary>
		public string DeleteProc
		{
			get
			{
				return sDeleteProc;
			}
			set
			{
				sDeleteProc = value;
			}
		}

		/// <summary>
		/// Read StoredProcedure
		/// </summary>
		public string ReadProc
		{
			get
			{
				return sReadProc;
			}
			set
			{
				sReadProc = value;
			}
		}

		/// <summary>
		/// ReadAll StoredProcedure
		/// </summary>
		public string ReadAllProc
		{
			get
			{
				return sReadAllProc;
			}
			set
			{
				sReadAllProc = value;
			}
		}
		/// <summary>
		/// View StoredProcedure
		/// </summary>
		public string ViewProc
		{
			get
			{
				return sViewProc;
			}
			set
			{
				sViewProc = value;
			}
		}

		/// <summary>
		/// ReadbyForeignKey StoredProcedure
		/// </summary>
		public string ReadByFKProc
		{
			get
			{
				return sReadByFKProc;
			}
			set
			{
				sReadByFKProc = value;
			}
		}

		/// <summary>
		/// Prefix
		/// </summary>
		public string Prefix
		{
			get
			{
				return sPrefix;
			}
			set
			{
				sPrefix = value;
			}
		}

		/// <summary>
		/// Suffix
		/// </summary>
		public string Suffix
		{
			get
			{
				return sSuffix;
			}
			set
			{
				sSuffix = value;
			}
		}

		/// <summary>
		/// Table Collection
		/// </summary>
		public ArrayList Tables
		{
			get
			{
				return tableCollection;
			}
			// Assigning Tables swaps the list reference itself, so later AddTable calls go into
			// the new list and a null value makes AddTable throw.
			set
			{
				tableCollection = value;
			}
		}

		/// <summary>
		/// AddTable accepts duplicates and null, because ArrayList.Add checks neither.
		/// </summary>
		public void AddTable(Table table)
		{
			tableCollection.Add(table);
		}
	}
}
