/*
 * Reads one row of dbo.sysindexes into an object whose 29 properties mirror the table's columns
 * one to one. LINQ to SQL builds the object through the parameterless constructor and writes each
 * column into its backing field via Storage, bypassing the setters. Binary(6), VarBinary and Image
 * columns map to System.Data.Linq.Binary. SmallInt, TinyInt, Int and BigInt map to short, byte,
 * int and long. The last two columns are database-generated, and with no primary key declared the
 * type can only be read.
 */
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System;
using System.Linq.Expressions;

namespace DradeTec
{
	/// <summary>
	/// Mixed-case properties such as OrigFillFactor and FirstIAM take their column names from the
	/// property name as written, because no Name is given.
	/// </summary>
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.sysindexes")]
	internal class oldSysIndex
	{
		private int _id;
		
		private int _status;
		
		/// <summary>
		/// Binary(6) is fixed length, so a value read from a row always holds exactly six bytes;
		/// this applies to first, root and FirstIAM alike.
		/// </summary>
		private System.Data.Linq.Binary _first;
		
		private short _indid;
		
		private System.Data.Linq.Binary _root;
		
		private short _minlen;
		
		private short _keycnt;
		
		private short _groupid;
		
		private int _dpages;
		
		private int _reserved;
		
		private int _used;
		
		/// <summary>
		/// This is the only long in the class, matching BigInt. The Int columns around it stop at
		/// 2,147,483,647, while this one reaches 9,223,372,036,854,775,807.
		/// </summary>
		private long _rowcnt;
		
		private int _rowmodctr;
		
		/// <summary>
		/// TinyInt is unsigned, matching byte's range of 0 to 255, so no value read into reserved3,
		/// reserved4, OrigFillFactor or StatVersion can be negative.
		/// </summary>
		private byte _reserved3;
		
		private byte _reserved4;
		
		private short _xmaxlen;
		
		private short _maxirow;
		
		private byte _OrigFillFactor;
		
		private byte _StatVersion;
		
		private int _reserved2;
		
		private System.Data.Linq.Binary _FirstIAM;
		
		private short _impid;
		
		private short _lockflags;
		
		private int _pgmodctr;
		
		/// <summary>
		/// keys is a binary column without NOT NULL or CanBeNull=false, so after a query it can be
		/// null as well as hold up to 1088 bytes.
		/// </summary>
		private System.Data.Linq.Binary _keys;
		
		private string _name;
		
		private System.Data.Linq.Binary _statblob;
		
		private int _maxlen;
		
		private System.Nullable<int> _rows;
		
		public oldSysIndex()
		{
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_id", DbType="Int NOT NULL")]
		public int id
		{
			get
			{
				return this._id;
			}
			set
			{
				if ((this._id != value))
				{	
					this._id = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_status", DbType="Int NOT NULL")]
		public int status
		{
			get
			{
				return this._status;
			}
			set
			{
				if ((this._status != value))
				{	
					this._status = value;
				}
			}
		}
		
		/// <summary>
		/// UpdateCheck.Never is set on every binary column, so none of them would take part in an
		/// optimistic concurrency check.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_first", DbType="Binary(6) NOT NULL", CanBeNull=false, UpdateCheck=UpdateCheck.Never)]
		public System.Data.Linq.Binary first
		{
			get
			{
				return this._first;
			}
			// Binary's != compares bytes, so a new Binary with identical content leaves the
			// current reference in place.
			set
			{
				if ((this._first != value))
				{	
					this._first = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_indid", DbType="SmallInt NOT NULL")]
		public short indid
		{
			get
			{
				return this._indid;
			}
			set
			{
				if ((this._indid != value))
				{	
					this._indid = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_root", DbType="Binary(6) NOT NULL", CanBeNull=false, UpdateCheck=UpdateCheck.Never)]
		public System.Data.Linq.Binary root
		{
			get
			{
				return this._root;
			}
			set
			{
				if ((this._root != value))
				{	
					this._root = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_minlen", DbType="SmallInt NOT NULL")]
		public short minlen
		{
			get
			{
				return this._minlen;
			}
			set
			{
				if ((this._minlen != value))
				{	
					this._minlen = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_keycnt", DbType="SmallInt NOT NULL")]
		public short keycnt
		{
			get
			{
				return this._keycnt;
			}
			set
			{
				if ((this._keycnt != value))
				{	
					this._keycnt = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_groupid", DbType="SmallInt NOT NULL")]
		public short groupid
		{
			get
			{
				return this._groupid;
			}
			set
			{
				if ((this._groupid != value))
				{	
					this._groupid = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_dpages", DbType="Int NOT NULL")]
		public int dpages
		{
			get
			{
				return this._dpages;
			}
			set
			{
				if ((this._dpages != value))
				{	
					this._dpages = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_reserved", DbType="Int NOT NULL")]
		public int reserved
		{
			get
			{
				return this._reserved;
			}
			set
			{
				if ((this._reserved != value))
				{	
					this._reserved = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_used", DbType="Int NOT NULL")]
		public int used
		{
			get
			{
				return this._used;
			}
			set
			{
				if ((this._used != value))
				{	
					this._used = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_rowcnt", DbType="BigInt NOT NULL")]
		public long rowcnt
		{
			get
			{
				return this._rowcnt;
			}
			set
			{
				if ((this._rowcnt != value))
				{	
					this._rowcnt = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_rowmodctr", DbType="Int NOT NULL")]
		public int rowmodctr
		{
			get
			{
				return this._rowmodctr;
			}
			set
			{
				if ((this._rowmodctr != value))
				{	
					this._rowmodctr = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_reserved3", DbType="TinyInt NOT NULL")]
		public byte reserved3
		{
			get
			{
				return this._reserved3;
			}
			set
			{
				if ((this._reserved3 != value))
				{	
					this._reserved3 = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_reserved4", DbType="TinyInt NOT NULL")]
		public byte reserved4
		{
			get
			{
				return this._reserved4;
			}
			set
			{
				if ((this._reserved4 != value))
				{	
					this._reserved4 = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_xmaxlen", DbType="SmallInt NOT NULL")]
		public short xmaxlen
		{
			get
			{
				return this._xmaxlen;
			}
			set
			{
				if ((this._xmaxlen != value))
				{	
					this._xmaxlen = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_maxirow", DbType="SmallInt NOT NULL")]
		public short maxirow
		{
			get
			{
				return this._maxirow;
			}
			set
			{
				if ((this._maxirow != value))
				{	
					this._maxirow = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_OrigFillFactor", DbType="TinyInt NOT NULL")]
		public byte OrigFillFactor
		{
			get
			{
				return this._OrigFillFactor;
			}
			set
			{
				if ((this._OrigFillFactor != value))
				{	
					this._OrigFillFactor = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_StatVersion", DbType="TinyInt NOT NULL")]
		public byte StatVersion
		{
			get
			{
				return this._StatVersion;
			}
			set
			{
				if ((this._StatVersion != value))
				{	
					this._StatVersion = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_reserved2", DbType="Int NOT NULL")]
		public int reserved2
		{
			get
			{
				return this._reserved2;
			}
			set
			{
				if ((this._reserved2 != value))
				{	
					this._reserved2 = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_FirstIAM", DbType="Binary(6) NOT NULL", CanBeNull=false, UpdateCheck=UpdateCheck.Never)]
		public System.Data.Linq.Binary FirstIAM
		{
			get
			{
				return this._FirstIAM;
			}
			set
			{
				if ((this._FirstIAM != value))
				{	
					this._FirstIAM = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_impid", DbType="SmallInt NOT NULL")]
		public short impid
		{
			get
			{
				return this._impid;
			}
			set
			{
				if ((this._impid != value))
				{	
					this._impid = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_lockflags", DbType="SmallInt NOT NULL")]
		public short lockflags
		{
			get
			{
				return this._lockflags;
			}
			set
			{
				if ((this._lockflags != value))
				{	
					this._lockflags = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_pgmodctr", DbType="Int NOT NULL")]
		public int pgmodctr
		{
			get
			{
				return this._pgmodctr;
			}
			set
			{
				if ((this._pgmodctr != value))
				{	
					this._pgmodctr = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_keys", DbType="VarBinary(1088)", UpdateCheck=UpdateCheck.Never)]
		public System.Data.Linq.Binary keys
		{
			get
			{
				return this._keys;
			}
			set
			{
				if ((this._keys != value))
				{	
					this._keys = value;
				}
			}
		}
		
		/// <summary>
		/// NOT NULL together with CanBeNull=false declares that name always carries a value of at
		/// most 128 characters.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_name", DbType="NVarChar(128) NOT NULL", CanBeNull=false)]
		public string name
		{
			get
			{
				return this._name;
			}
			set
			{
				if ((this._name != value))
				{	
					this._name = value;
				}
			}
		}
		
		/// <summary>
		/// Image is a large-object binary type with no stated length. It maps to Binary like the
		/// fixed-width columns and may be null, because its DbType lacks NOT NULL.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_statblob", DbType="Image", UpdateCheck=UpdateCheck.Never)]
		public System.Data.Linq.Binary statblob
		{
			get
			{
				return this._statblob;
			}
			set
			{
				if ((this._statblob != value))
				{	
					this._statblob = value;
				}
			}
		}
		
		/// <summary>
		/// maxlen is database-generated yet NOT NULL, so it stays a plain int. A new instance holds
		/// 0 until a row is read, and AutoSync.Always would refresh it after any submit.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_maxlen", AutoSync=AutoSync.Always, DbType="Int NOT NULL", IsDbGenerated=true, UpdateCheck=UpdateCheck.Never)]
		public int maxlen
		{
			get
			{
				return this._maxlen;
			}
			set
			{
				if ((this._maxlen != value))
				{	
					this._maxlen = value;
				}
			}
		}
		
		/// <summary>
		/// rows is generated and nullable Int, so it reads as null whenever the column is null for
		/// that row.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_rows", AutoSync=AutoSync.Always, DbType="Int", IsDbGenerated=true, UpdateCheck=UpdateCheck.Never)]
		public System.Nullable<int> rows
		{
			get
			{
				return this._rows;
			}
			set
			{
				// The lifted != on int? counts null and a number as different. Assigning null over
				// 5 stores null, while assigning null over null does nothing.
				if ((this._rows != value))
				{	
					this._rows = value;
				}
			}
		}
	}
}
