using System;

namespace Caltatec.SPGenerator
{
	/// <summary>
	/// Summary description for Column.
	/// </summary>
	public class Column
	{
		/// <summary>
		/// Column flags and sizes are stored exactly as set, and no setter checks that they agree
		/// with each other.
		/// </summary>
		private string sName;
		private string sDataType;
		/// <summary>
		/// Nullable, Length, Precision and Scale are kept as strings, so a caller that needs a
		/// number must parse them and handle null.
		/// </summary>
		private string sNullable;
		/// <summary>
		/// SequenceName stays null unless a caller sets it.
		/// </summary>
		private string sSequenceName;
		private bool rowGuidCol;
		private bool identity;
		private bool primaryKey;
		private bool foreignKey;
		private bool computeColumn;
		private string length;
		private string precision;
		private string scale;
		/// <summary>
		/// Every bool field starts false, so a new Column is included and carries no key, identity
		/// or computed flag until set.
		/// </summary>
		private bool isExcluded;

		public Column()
		{
		}

		/// <summary>
		/// Column Name
		/// </summary>
		public string Name
		{
			get
			{
				return sName;
			}
			set
			{
				sName = value;
			}
		}
		/// <summary>
		/// Data Type
		/// </summary>
		public string DataType
		{
			get
			{
				return sDataType;
			}
			set
			{
				sDataType = value;
			}
		}
		/// <summary>
		/// Nullable
		/// </summary>
		public string Nullable
		{
			get
			{
				return sNullable;
			}
			set
			{
				sNullable = value;
			}
		}
		/// <summary>
		/// SequenceName (for Oracle usage)
		/// </summary>
		public string SequenceName
		{
			get
			{
				return sSequenceName;
			}
			set
			{
				sSequenceName = value;
			}
		}
		/// <summary>
		/// Excluded
		/// </summary>
		public bool Excluded
		{
			get
			{
				return isExcluded;
			}
			set
			{
				isExcluded = value;
			}
		}
		/// <summary>
		/// ROWGUIDCOL
		/// </summary>
		public bool RowGuidCol
		{
			get
			{
				return rowGuidCol;
			}
			set
			{
				rowGuidCol = value;
			}
		}
		/// <summary>
		/// IsIdentity
		/// </summary>
		public bool Identity
		{
			get
			{
				return identity;
			}
			set
			{
				identity = value;
			}
		}
		/// <summary>
		/// IsComputed
		/// </summary>
		public bool ComputeColumn
		{
			get
			{
				return computeColumn;
			}
			set
			{
				computeColumn = value;
			}
		}
		/// <summary>
		/// IsPrimaryKey
		/// </summary>
		public bool PrimaryKey
		{
			get
			{
				return primaryKey;
			}
			set
			{
				primaryKey = value;
			}
		}
		/// <summary>
		/// IsForeignKey
		/// </summary>
		public bool ForeignKey
		{
			get
			{
				return foreignKey;
			}
			set
			{
				foreignKey = value;
			}
		}
		/// <summary>
		/// Length
		/// </summary>
		public string Length
		{
			get
			{
				return length;
			}
			set
			{
				length = value;
			}
		}
		/// <summary>
		/// Precision
		/// </summary>
		public string Precision
		{
			get
			{
				return precision;
			}
			set
			{
				precision = value;
			}
		}
		/// <summary>
		/// Scale
		/// </summary>
		public string Scale
		{
			get
			{
				return scale;
			}
			set
			{
				scale = value;
			}
		}
	}
}
