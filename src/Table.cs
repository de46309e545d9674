/*
 * Holds one table's name, schema and type with its stored procedures and key lists. Procedures sit
 * in a SortedList keyed by ProcGuid, so they enumerate in key order, not insertion order.
 */
using System.Collections;

namespace Caltatec.SPGenerator
{
	/// <summary>
	/// Summary description for Table.
	/// </summary>
	public class Table
	{
		private string sTableName;
		private string sTableSchema;
		private string sTableType;

		private System.Collections.SortedList spCollection;
		private ArrayList pkCollection;
		private ArrayList fkCollection;

		public Table()
		{
			spCollection = new SortedList();
			pkCollection = new ArrayList();
			fkCollection = new ArrayList();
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
		/// Table Owner/Schema (for Oracle)
		/// </summary>
		public string TableSchema
		{
			get
			{
				return sTableSchema;
			}
			set
			{
				sTableSchema = value;
			}
		}

		/// <summary>
		/// TableType
		/// </summary>
		public string TableType
		{
			get
			{
				return sTableType;
			}
			set
			{
				sTableType = value;
			}
		}

		/// <summary>
		/// StoredProcedure Collection
		/// </summary> 
		public System.Collections.SortedList StoredProcedures
		{
			get
			{
				return spCollection;
			}
			set
			{
				spCollection = value;
			}
		}

		public ArrayList PrimaryKeys
		{
			get
			{
				return pkCollection;
			}
		}

		public ArrayList ForeignKeys
		{
			get
			{
				return fkCollection;
			}
		}

		public void AddStoredProcedure(StoredProcedure sp)
		{
			// SortedList.Add throws if ProcGuid is null or already present, so each procedure's
			// guid must be unique within the table.
			spCollection.Add(sp.ProcGuid, sp);
		}

		/// <summary>
		/// Despite the name, replaces the whole list with the caller's own list instead of
		/// appending, so later changes to that list show here.
		/// </summary>
		public void AddPrimaryKey(ArrayList pk)
		{
			pkCollection = pk;
		}

		public void AddForeignKey(ArrayList fk)
		{
			fkCollection = fk;
		}
	}
}
