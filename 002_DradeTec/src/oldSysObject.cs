/*
 * Projects rows of dbo.sysobjects into objects for LINQ to SQL queries, one property per column.
 * Eleven columns are plain values that LINQ to SQL copies into the backing fields. The other
 * fourteen are database-generated with AutoSync.Always, and all of those except two Int columns
 * allow null. Instances come from the empty constructor followed by field writes via Storage, and
 * without a primary key the type supports reads only.
 */
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System;
using System.Linq.Expressions;

namespace DradeTec
{
	/// <summary>
	/// Property names such as type and version double as column names, since no column gives a
	/// Name; renaming them would change the SQL generated.
	/// </summary>
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.sysobjects")]
	internal class oldSysObject
	{
		private string _name;
		
		private int _id;
		
		/// <summary>
		/// Char(2) is fixed width, so a one-character value comes back padded with a trailing space
		/// to two characters; comparisons must allow for that.
		/// </summary>
		private string _xtype;
		
		private short _uid;
		
		private short _info;
		
		private int _status;
		
		private int _base_schema_ver;
		
		private int _replinfo;
		
		private int _parent_obj;
		
		/// <summary>
		/// A fresh instance holds DateTime.MinValue, which lies below the smallest value SQL
		/// Server's DateTime accepts, so crdate means something only after a row is read.
		/// </summary>
		private System.DateTime _crdate;
		
		private short _ftcatid;
		
		private int _schema_ver;
		
		private int _stats_schema_ver;
		
		private string _type;
		
		private System.Nullable<short> _userstat;
		
		private System.Nullable<short> _sysstat;
		
		private System.Nullable<short> _indexdel;
		
		private System.Nullable<System.DateTime> _refdate;
		
		private System.Nullable<int> _version;
		
		private System.Nullable<int> _deltrig;
		
		private System.Nullable<int> _instrig;
		
		private System.Nullable<int> _updtrig;
		
		private System.Nullable<int> _seltrig;
		
		private System.Nullable<int> _category;
		
		private System.Nullable<short> _cache;
		
		public oldSysObject()
		{
		}
		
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
		
		/// <summary>
		/// CanBeNull=false matches NOT NULL on this string column, unlike type further down, which
		/// shares the Char(2) width but allows null.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_xtype", DbType="Char(2) NOT NULL", CanBeNull=false)]
		public string xtype
		{
			get
			{
				return this._xtype;
			}
			set
			{
				if ((this._xtype != value))
				{	
					this._xtype = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_uid", DbType="SmallInt NOT NULL")]
		public short uid
		{
			get
			{
				return this._uid;
			}
			set
			{
				if ((this._uid != value))
				{	
					this._uid = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_info", DbType="SmallInt NOT NULL")]
		public short info
		{
			get
			{
				return this._info;
			}
			set
			{
				if ((this._info != value))
				{	
					this._info = value;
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
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_base_schema_ver", DbType="Int NOT NULL")]
		public int base_schema_ver
		{
			get
			{
				return this._base_schema_ver;
			}
			set
			{
				if ((this._base_schema_ver != value))
				{	
					this._base_schema_ver = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_replinfo", DbType="Int NOT NULL")]
		public int replinfo
		{
			get
			{
				return this._replinfo;
			}
			set
			{
				if ((this._replinfo != value))
				{	
					this._replinfo = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_parent_obj", DbType="Int NOT NULL")]
		public int parent_obj
		{
			get
			{
				return this._parent_obj;
			}
			set
			{
				if ((this._parent_obj != value))
				{	
					this._parent_obj = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_crdate", DbType="DateTime NOT NULL")]
		public System.DateTime crdate
		{
			get
			{
				return this._crdate;
			}
			// DateTime's != compares ticks and ignores Kind, so a value that differs only in Kind
			// is not stored.
			set
			{
				if ((this._crdate != value))
				{	
					this._crdate = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ftcatid", DbType="SmallInt NOT NULL")]
		public short ftcatid
		{
			get
			{
				return this._ftcatid;
			}
			set
			{
				if ((this._ftcatid != value))
				{	
					this._ftcatid = value;
				}
			}
		}
		
		/// <summary>
		/// schema_ver and stats_schema_ver are database-generated yet NOT NULL, so they stay plain
		/// int. They are the only generated columns here that cannot be null.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_schema_ver", AutoSync=AutoSync.Always, DbType="Int NOT NULL", IsDbGenerated=true, UpdateCheck=UpdateCheck.Never)]
		public int schema_ver
		{
			get
			{
				return this._schema_ver;
			}
			set
			{
				if ((this._schema_ver != value))
				{	
					this._schema_ver = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_stats_schema_ver", AutoSync=AutoSync.Always, DbType="Int NOT NULL", IsDbGenerated=true, UpdateCheck=UpdateCheck.Never)]
		public int stats_schema_ver
		{
			get
			{
				return this._stats_schema_ver;
			}
			set
			{
				if ((this._stats_schema_ver != value))
				{	
					this._stats_schema_ver = value;
				}
			}
		}
		
		/// <summary>
		/// type is generated and nullable Char(2), so it may be null or space-padded in the same
		/// way as xtype.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_type", AutoSync=AutoSync.Always, DbType="Char(2)", IsDbGenerated=true, UpdateCheck=UpdateCheck.Never)]
		public string type
		{
			get
			{
				return this._type;
			}
			set
			{
				// String != compares characters ordinally, so a padded value and its trimmed form
				// count as different and the padded one is kept.
				if ((this._type != value))
				{	
					this._type = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_userstat", AutoSync=AutoSync.Always, DbType="SmallInt", IsDbGenerated=true, UpdateCheck=UpdateCheck.Never)]
		public System.Nullable<short> userstat
		{
			get
			{
				return this._userstat;
			}
			set
			{
				if ((this._userstat != value))
				{	
					this._userstat = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_sysstat", AutoSync=AutoSync.Always, DbType="SmallInt", IsDbGenerated=true, UpdateCheck=UpdateCheck.Never)]
		public System.Nullable<short> sysstat
		{
			get
			{
				return this._sysstat;
			}
			set
			{
				if ((this._sysstat != value))
				{	
					this._sysstat = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_indexdel", AutoSync=AutoSync.Always, DbType="SmallInt", IsDbGenerated=true, UpdateCheck=UpdateCheck.Never)]
		public System.Nullable<short> indexdel
		{
			get
			{
				return this._indexdel;
			}
			set
			{
				if ((this._indexdel != value))
				{	
					this._indexdel = value;
				}
			}
		}
		
		/// <summary>
		/// refdate is the nullable counterpart of crdate, holding null when the column has no date
		/// for that row.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_refdate", AutoSync=AutoSync.Always, DbType="DateTime", IsDbGenerated=true, UpdateCheck=UpdateCheck.Never)]
		public System.Nullable<System.DateTime> refdate
		{
			get
			{
				return this._refdate;
			}
			set
			{
				if ((this._refdate != value))
				{	
					this._refdate = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_version", AutoSync=AutoSync.Always, DbType="Int", IsDbGenerated=true, UpdateCheck=UpdateCheck.Never)]
		public System.Nullable<int> version
		{
			get
			{
				return this._version;
			}
			set
			{
				if ((this._version != value))
				{	
					this._version = value;
				}
			}
		}
		
		/// <summary>
		/// deltrig, instrig, updtrig and seltrig share one mapping: nullable Int,
		/// database-generated and excluded from update checks.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_deltrig", AutoSync=AutoSync.Always, DbType="Int", IsDbGenerated=true, UpdateCheck=UpdateCheck.Never)]
		public System.Nullable<int> deltrig
		{
			get
			{
				return this._deltrig;
			}
			set
			{
				if ((this._deltrig != value))
				{	
					this._deltrig = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_instrig", AutoSync=AutoSync.Always, DbType="Int", IsDbGenerated=true, UpdateCheck=UpdateCheck.Never)]
		public System.Nullable<int> instrig
		{
			get
			{
				return this._instrig;
			}
			set
			{
				if ((this._instrig != value))
				{	
					this._instrig = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_updtrig", AutoSync=AutoSync.Always, DbType="Int", IsDbGenerated=true, UpdateCheck=UpdateCheck.Never)]
		public System.Nullable<int> updtrig
		{
			get
			{
				return this._updtrig;
			}
			set
			{
				if ((this._updtrig != value))
				{	
					this._updtrig = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_seltrig", AutoSync=AutoSync.Always, DbType="Int", IsDbGenerated=true, UpdateCheck=UpdateCheck.Never)]
		public System.Nullable<int> seltrig
		{
			get
			{
				return this._seltrig;
			}
			set
			{
				if ((this._seltrig != value))
				{	
					this._seltrig = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_category", AutoSync=AutoSync.Always, DbType="Int", IsDbGenerated=true, UpdateCheck=UpdateCheck.Never)]
		public System.Nullable<int> category
		{
			get
			{
				return this._category;
			}
			set
			{
				if ((this._category != value))
				{	
					this._category = value;
				}
			}
		}
		
		/// <summary>
		/// cache is the last generated column; like the other nullable SmallInt columns, it reads
		/// as null when the row stores no value.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_cache", AutoSync=AutoSync.Always, DbType="SmallInt", IsDbGenerated=true, UpdateCheck=UpdateCheck.Never)]
		public System.Nullable<short> cache
		{
			get
			{
				return this._cache;
			}
			set
			{
				if ((this._cache != value))
				{	
					this._cache = value;
				}
			}
		}
	}
}
