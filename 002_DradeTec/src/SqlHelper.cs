/*
 * Defines two plain row classes that LINQ to SQL can fill from a query result. Each Column
 * attribute's Storage names the private field that the mapper writes directly, so the setters are
 * bypassed when rows are read. Setters only assign when the value differs. Neither class declares
 * a table or raises change notifications.
 */
using System.Data;
using System.Data.Linq;
using System.Data.SqlClient;

namespace DradeTec
{
	#region spHelpResult
	internal class spHelpResult
	{
		private string _Name;

		private string _Owner;

		private string _Object_type;

		/// <summary>
		/// LINQ to SQL creates each row through a parameterless constructor before filling the
		/// fields, so this constructor must stay.
		/// </summary>
		public spHelpResult()
		{
		}

		/// <summary>
		/// Declared NOT NULL with CanBeNull=false, unlike Owner and Object_type, which may come
		/// back null.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_Name", DbType = "NVarChar(128) NOT NULL", CanBeNull = false)]
		public string Name
		{
			get
			{
				return this._Name;
			}
			set
			{
				if ((this._Name != value))
				{
					this._Name = value;
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_Owner", DbType = "NVarChar(128)")]
		public string Owner
		{
			get
			{
				return this._Owner;
			}
			set
			{
				if ((this._Owner != value))
				{
					this._Owner = value;
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_Object_type", DbType = "NVarChar(31)")]
		public string Object_type
		{
			get
			{
				return this._Object_type;
			}
			set
			{
				if ((this._Object_type != value))
				{
					this._Object_type = value;
				}
			}
		}
	}
	#endregion
	#region spSpaceUsedResult
	internal class spSpaceUsedResult
	{
		private string _TableName;

		private string _RowCount;

		private string _ReservedSpace;

		private string _DataSize;

		private string _IndexSize;

		private string _UnusedSpace;

		public spSpaceUsedResult()
		{
		}

		/// <summary>
		/// Name maps the result's lowercase column to this property; without it the mapper would
		/// look for a column called TableName.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name = "name", Storage = "_TableName", DbType = "NVarChar(128)")]
		public string TableName
		{
			get
			{
				return this._TableName;
			}
			set
			{
				if ((this._TableName != value))
				{
					this._TableName = value;
				}
			}
		}

		/// <summary>
		/// Row count and every size are kept as VarChar strings, not numbers, so callers must parse
		/// them before doing arithmetic.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name = "rows", Storage = "_RowCount", DbType = "VarChar(100)")]
		public string RowCount
		{
			get
			{
				return this._RowCount;
			}
			set
			{
				if ((this._RowCount != value))
				{
					this._RowCount = value;
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Name = "reserved", Storage = "_ReservedSpace", DbType = "VarChar(100)")]
		public string ReservedSpace
		{
			get
			{
				return this._ReservedSpace;
			}
			set
			{
				if ((this._ReservedSpace != value))
				{
					this._ReservedSpace = value;
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Name = "data", Storage = "_DataSize", DbType = "VarChar(100)")]
		public string DataSize
		{
			get
			{
				return this._DataSize;
			}
			set
			{
				if ((this._DataSize != value))
				{
					this._DataSize = value;
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Name = "index_size", Storage = "_IndexSize", DbType = "VarChar(100)")]
		public string IndexSize
		{
			get
			{
				return this._IndexSize;
			}
			set
			{
				if ((this._IndexSize != value))
				{
					this._IndexSize = value;
				}
			}
		}

		/// <summary>
		/// Storage names must match the field names exactly, or the mapper cannot write this
		/// column.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name = "unused", Storage = "_UnusedSpace", DbType = "VarChar(100)")]
		public string UnusedSpace
		{
			get
			{
				return this._UnusedSpace;
			}
			set
			{
				if ((this._UnusedSpace != value))
				{
					this._UnusedSpace = value;
				}
			}
		}
	}
	#endregion
}
