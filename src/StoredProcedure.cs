/*
 * Describes one stored procedure by name, type, table and guid, and carries three lists of Column
 * objects for its columns, primary keys and foreign keys. The constructor fills the text fields
 * and creates the empty lists, so the Add methods work at once. Table stores each instance keyed
 * by its ProcGuid.
 */
using System;
using System.Collections;

namespace Caltatec.SPGenerator
{
	/// <summary>
	/// Summary description for StoredProcedure.
	/// </summary>
	public class StoredProcedure
	{
		private string sTableName;
		private string sProcName;
		private string sProcType;
		private string sGuid;

		private ArrayList columnCollection;
		private ArrayList pkCollection;
		private ArrayList fkCollection;


		public StoredProcedure(string name, string type, string tableName, string procGuid)
		{
			columnCollection = new ArrayList();
			pkCollection = new ArrayList();
			fkCollection = new ArrayList();

			sProcName = name;
			sProcType = type;
			sTableName = tableName;
			sGuid = procGuid;
		}

		/// <summary>
		/// StoredProcedure Guid
		/// </summary>
		public string ProcGuid
		{
			// Changing this after the procedure was added to a Table does not re-key its entry in
			// that Table's SortedList.
			get
			{
				return sGuid;
			}
			set
			{
				sGuid = value;
			}
		}

		/// <summary>
		/// StoredProcedure Name
		/// </summary>
		public string ProcName
		{
			get
			{
				return sProcName;
			}
			set
			{
				sProcName = value;
			}
		}

		/// <summary>
		/// StoredProcedure Type
		/// </summary>
		public string ProcType
		{
			get
			{
				return sProcType;
			}
			set
			{
				sProcType = value;
			}
		}

		/// <summary>
		/// TableName
		/// </summary>
		public string TableName
		{
			get
			{
				return sTableName;
			}
			set
			{
				sTableName = value;
			}
		}

		/// <summary>
		/// Column Collection
		/// </summary>
		public ArrayList Columns
		{
			get
			{
				return columnCollection;
			}
			// Replaces the list object itself; lists fetched earlier from the getter are no longer
			// the ones held here.
			set
			{
				columnCollection = value;
			}
		}

		/// <summary>
		/// PrimaryKey Collection
		/// </summary>
		public ArrayList PrimaryKeys
		{
			get
			{
				return pkCollection;
			}
			set
			{
				pkCollection = value;
			}
		}

		/// <summary>
		/// ForeignKey Collection
		/// </summary>
		public ArrayList ForeignKeys
		{
			// With no setter, this list only grows through AddForeignKey or the returned
			// reference.
			get
			{
				return fkCollection;
			}
		}

		public void AddColumn(Column c)
		{
			columnCollection.Add(c);
		}

		public void AddPrimaryKey(Column c)
		{
			pkCollection.Add(c);
		}

		public void AddForeignKey(Column c)
		{
			fkCollection.Add(c);
		}
	}
}
