/*
 * Defines LINQ to SQL mappings for the dbo.systypes and dbo.sysusers catalog tables, along with
 * two unmapped row shapes for procedure-style results. It also provides a static per-connection
 * cache of ConnectionInfo objects, and a DDL provider that turns a list of statements into one
 * script. ConnectionExtensions.GetConnectionInfo is the single entry point that creates a
 * ConnectionInfo. Each ConnectionInfo wraps a DBSchemaDataContext and a server version, and lazily
 * fetches and memoizes tables, columns, foreign keys and indexes by table name.
 * GarbelioSQLDDLProvider holds a list of DDLStatement objects and, in GetSQLDDL, emits them
 * grouped by concrete type in a fixed dependency order, ending each statement with a "go"
 * separator.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Linq;
using System.Linq.Expressions;
using System.Text;

namespace Garbelio.DBMLTools.Runtime
{
	/// <summary>
	/// Read-only row type for dbo.systypes: it has no change notification and no primary-key
	/// column, so it serves queries rather than tracked updates. Each setter only stores the value
	/// when it differs from the current one.
	/// </summary>
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.systypes")]
	internal class oldSysType
	{
		private string _name;
		
		private byte _xtype;
		
		private byte _status;
		
		private short _xusertype;
		
		private short _length;
		
		private byte _xprec;
		
		private byte _xscale;
		
		private int _tdefault;
		
		private int _domain;
		
		private short _uid;
		
		private short _reserved;
		
		private System.Nullable<int> _collationid;
		
		private System.Nullable<short> _usertype;
		
		private System.Nullable<bool> _variable;
		
		private System.Nullable<bool> _allownulls;
		
		private System.Nullable<byte> _type;
		
		private string _printfmt;
		
		private System.Nullable<short> _prec;
		
		private System.Nullable<byte> _scale;
		
		private string _collation;
		
		public oldSysType()
		{
		}
		
		/// <summary>
		/// The column is declared non-nullable (CanBeNull=false) to match NOT NULL in the database,
		/// so LINQ to SQL translates null comparisons on it accordingly.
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
				// The inequality guard only skips a redundant store, because no property-changed
				// events are raised; every setter in these entity classes follows this pattern.
				if ((this._name != value))
				{
					this._name = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_xtype", DbType="TinyInt NOT NULL")]
		public byte xtype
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
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_status", DbType="TinyInt NOT NULL")]
		public byte status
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
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_xusertype", DbType="SmallInt NOT NULL")]
		public short xusertype
		{
			get
			{
				return this._xusertype;
			}
			set
			{
				if ((this._xusertype != value))
				{
					this._xusertype = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_length", DbType="SmallInt NOT NULL")]
		public short length
		{
			get
			{
				return this._length;
			}
			set
			{
				if ((this._length != value))
				{
					this._length = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_xprec", DbType="TinyInt NOT NULL")]
		public byte xprec
		{
			get
			{
				return this._xprec;
			}
			set
			{
				if ((this._xprec != value))
				{
					this._xprec = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_xscale", DbType="TinyInt NOT NULL")]
		public byte xscale
		{
			get
			{
				return this._xscale;
			}
			set
			{
				if ((this._xscale != value))
				{
					this._xscale = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_tdefault", DbType="Int NOT NULL")]
		public int tdefault
		{
			get
			{
				return this._tdefault;
			}
			set
			{
				if ((this._tdefault != value))
				{
					this._tdefault = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_domain", DbType="Int NOT NULL")]
		public int domain
		{
			get
			{
				return this._domain;
			}
			set
			{
				if ((this._domain != value))
				{
					this._domain = value;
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
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_reserved", DbType="SmallInt NOT NULL")]
		public short reserved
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
		
		/// <summary>
		/// A nullable int is used because the Int column allows NULL; a SQL NULL arrives as a
		/// Nullable without a value rather than zero.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_collationid", DbType="Int")]
		public System.Nullable<int> collationid
		{
			get
			{
				return this._collationid;
			}
			set
			{
				if ((this._collationid != value))
				{
					this._collationid = value;
				}
			}
		}
		
		/// <summary>
		/// This column and the rest of the class are flagged IsDbGenerated with AutoSync.Always.
		/// LINQ to SQL therefore treats them as computed by the server and never writes them,
		/// re-reads them after any insert or update, and leaves them out of optimistic-concurrency
		/// WHERE clauses (UpdateCheck.Never).
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_usertype", AutoSync=global::System.Data.Linq.Mapping.AutoSync.Always, DbType="SmallInt", IsDbGenerated=true, UpdateCheck=global::System.Data.Linq.Mapping.UpdateCheck.Never)]
		public System.Nullable<short> usertype
		{
			get
			{
				return this._usertype;
			}
			set
			{
				if ((this._usertype != value))
				{
					this._usertype = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_variable", AutoSync=global::System.Data.Linq.Mapping.AutoSync.Always, DbType="Bit", IsDbGenerated=true, UpdateCheck=global::System.Data.Linq.Mapping.UpdateCheck.Never)]
		public System.Nullable<bool> variable
		{
			get
			{
				return this._variable;
			}
			set
			{
				if ((this._variable != value))
				{
					this._variable = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_allownulls", AutoSync=global::System.Data.Linq.Mapping.AutoSync.Always, DbType="Bit", IsDbGenerated=true, UpdateCheck=global::System.Data.Linq.Mapping.UpdateCheck.Never)]
		public System.Nullable<bool> allownulls
		{
			get
			{
				return this._allownulls;
			}
			set
			{
				if ((this._allownulls != value))
				{
					this._allownulls = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_type", AutoSync=global::System.Data.Linq.Mapping.AutoSync.Always, DbType="TinyInt", IsDbGenerated=true, UpdateCheck=global::System.Data.Linq.Mapping.UpdateCheck.Never)]
		public System.Nullable<byte> type
		{
			get
			{
				return this._type;
			}
			set
			{
				if ((this._type != value))
				{
					this._type = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_printfmt", AutoSync=global::System.Data.Linq.Mapping.AutoSync.Always, DbType="VarChar(255)", IsDbGenerated=true, UpdateCheck=global::System.Data.Linq.Mapping.UpdateCheck.Never)]
		public string printfmt
		{
			get
			{
				return this._printfmt;
			}
			set
			{
				if ((this._printfmt != value))
				{
					this._printfmt = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_prec", AutoSync=global::System.Data.Linq.Mapping.AutoSync.Always, DbType="SmallInt", IsDbGenerated=true, UpdateCheck=global::System.Data.Linq.Mapping.UpdateCheck.Never)]
		public System.Nullable<short> prec
		{
			get
			{
				return this._prec;
			}
			set
			{
				if ((this._prec != value))
				{
					this._prec = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_scale", AutoSync=global::System.Data.Linq.Mapping.AutoSync.Always, DbType="TinyInt", IsDbGenerated=true, UpdateCheck=global::System.Data.Linq.Mapping.UpdateCheck.Never)]
		public System.Nullable<byte> scale
		{
			get
			{
				return this._scale;
			}
			set
			{
				if ((this._scale != value))
				{
					this._scale = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_collation", AutoSync=global::System.Data.Linq.Mapping.AutoSync.Always, DbType="NVarChar(128)", IsDbGenerated=true, UpdateCheck=global::System.Data.Linq.Mapping.UpdateCheck.Never)]
		public string collation
		{
			get
			{
				return this._collation;
			}
			set
			{
				if ((this._collation != value))
				{
					this._collation = value;
				}
			}
		}
	}

	/// <summary>
	/// Row type for dbo.sysusers, mapped the same way as oldSysType: plain stored columns first,
	/// then server-computed nullable columns from gid onward.
	/// </summary>
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.sysusers")]
	internal class oldSysUser
	{
		private short _uid;
		
		private short _status;
		
		private string _name;
		
		private global::System.Data.Linq.Binary _sid;
		
		private global::System.Data.Linq.Binary _roles;
		
		private System.DateTime _createdate;
		
		private System.DateTime _updatedate;
		
		private short _altuid;
		
		private global::System.Data.Linq.Binary _password;
		
		private System.Nullable<short> _gid;
		
		private string _environ;
		
		private System.Nullable<int> _hasdbaccess;
		
		private System.Nullable<int> _islogin;
		
		private System.Nullable<int> _isntname;
		
		private System.Nullable<int> _isntgroup;
		
		private System.Nullable<int> _isntuser;
		
		private System.Nullable<int> _issqluser;
		
		private System.Nullable<int> _isaliased;
		
		private System.Nullable<int> _issqlrole;
		
		private System.Nullable<int> _isapprole;
		
		public oldSysUser()
		{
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
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_status", DbType="SmallInt NOT NULL")]
		public short status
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
		/// Binary columns are excluded from update checks, so their contents never appear in
		/// concurrency WHERE clauses; VarBinary(85) caps the stored length.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_sid", DbType="VarBinary(85)", UpdateCheck=global::System.Data.Linq.Mapping.UpdateCheck.Never)]
		public global::System.Data.Linq.Binary sid
		{
			get
			{
				return this._sid;
			}
			set
			{
				// System.Data.Linq.Binary overloads == and != to compare byte contents, so
				// assigning an equal value is skipped even when it is a different instance.
				if ((this._sid != value))
				{
					this._sid = value;
				}
			}
		}
		
		/// <summary>
		/// Declared NOT NULL with CanBeNull=false, so it must hold a Binary instance even though it
		/// is also excluded from update checks.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_roles", DbType="VarBinary(2048) NOT NULL", CanBeNull=false, UpdateCheck=global::System.Data.Linq.Mapping.UpdateCheck.Never)]
		public global::System.Data.Linq.Binary roles
		{
			get
			{
				return this._roles;
			}
			set
			{
				if ((this._roles != value))
				{
					this._roles = value;
				}
			}
		}
		
		/// <summary>
		/// A non-nullable DateTime maps a NOT NULL column; a newly constructed instance holds
		/// DateTime.MinValue, which lies below the SQL datetime range that starts in 1753.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_createdate", DbType="DateTime NOT NULL")]
		public System.DateTime createdate
		{
			get
			{
				return this._createdate;
			}
			set
			{
				if ((this._createdate != value))
				{
					this._createdate = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_updatedate", DbType="DateTime NOT NULL")]
		public System.DateTime updatedate
		{
			get
			{
				return this._updatedate;
			}
			set
			{
				if ((this._updatedate != value))
				{
					this._updatedate = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_altuid", DbType="SmallInt NOT NULL")]
		public short altuid
		{
			get
			{
				return this._altuid;
			}
			set
			{
				if ((this._altuid != value))
				{
					this._altuid = value;
				}
			}
		}
		
		/// <summary>
		/// Same mapping rules as sid: nullable VarBinary with no update check, capped at 256 bytes.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_password", DbType="VarBinary(256)", UpdateCheck=global::System.Data.Linq.Mapping.UpdateCheck.Never)]
		public global::System.Data.Linq.Binary password
		{
			get
			{
				return this._password;
			}
			set
			{
				if ((this._password != value))
				{
					this._password = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_gid", AutoSync=global::System.Data.Linq.Mapping.AutoSync.Always, DbType="SmallInt", IsDbGenerated=true, UpdateCheck=global::System.Data.Linq.Mapping.UpdateCheck.Never)]
		public System.Nullable<short> gid
		{
			get
			{
				return this._gid;
			}
			set
			{
				if ((this._gid != value))
				{
					this._gid = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_environ", AutoSync=global::System.Data.Linq.Mapping.AutoSync.Always, DbType="VarChar(255)", IsDbGenerated=true, UpdateCheck=global::System.Data.Linq.Mapping.UpdateCheck.Never)]
		public string environ
		{
			get
			{
				return this._environ;
			}
			set
			{
				if ((this._environ != value))
				{
					this._environ = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_hasdbaccess", AutoSync=global::System.Data.Linq.Mapping.AutoSync.Always, DbType="Int", IsDbGenerated=true, UpdateCheck=global::System.Data.Linq.Mapping.UpdateCheck.Never)]
		public System.Nullable<int> hasdbaccess
		{
			get
			{
				return this._hasdbaccess;
			}
			set
			{
				if ((this._hasdbaccess != value))
				{
					this._hasdbaccess = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_islogin", AutoSync=global::System.Data.Linq.Mapping.AutoSync.Always, DbType="Int", IsDbGenerated=true, UpdateCheck=global::System.Data.Linq.Mapping.UpdateCheck.Never)]
		public System.Nullable<int> islogin
		{
			get
			{
				return this._islogin;
			}
			set
			{
				if ((this._islogin != value))
				{
					this._islogin = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_isntname", AutoSync=global::System.Data.Linq.Mapping.AutoSync.Always, DbType="Int", IsDbGenerated=true, UpdateCheck=global::System.Data.Linq.Mapping.UpdateCheck.Never)]
		public System.Nullable<int> isntname
		{
			get
			{
				return this._isntname;
			}
			set
			{
				if ((this._isntname != value))
				{
					this._isntname = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_isntgroup", AutoSync=global::System.Data.Linq.Mapping.AutoSync.Always, DbType="Int", IsDbGenerated=true, UpdateCheck=global::System.Data.Linq.Mapping.UpdateCheck.Never)]
		public System.Nullable<int> isntgroup
		{
			get
			{
				return this._isntgroup;
			}
			set
			{
				if ((this._isntgroup != value))
				{
					this._isntgroup = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_isntuser", AutoSync=global::System.Data.Linq.Mapping.AutoSync.Always, DbType="Int", IsDbGenerated=true, UpdateCheck=global::System.Data.Linq.Mapping.UpdateCheck.Never)]
		public System.Nullable<int> isntuser
		{
			get
			{
				return this._isntuser;
			}
			set
			{
				if ((this._isntuser != value))
				{
					this._isntuser = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_issqluser", AutoSync=global::System.Data.Linq.Mapping.AutoSync.Always, DbType="Int", IsDbGenerated=true, UpdateCheck=global::System.Data.Linq.Mapping.UpdateCheck.Never)]
		public System.Nullable<int> issqluser
		{
			get
			{
				return this._issqluser;
			}
			set
			{
				if ((this._issqluser != value))
				{
					this._issqluser = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_isaliased", AutoSync=global::System.Data.Linq.Mapping.AutoSync.Always, DbType="Int", IsDbGenerated=true, UpdateCheck=global::System.Data.Linq.Mapping.UpdateCheck.Never)]
		public System.Nullable<int> isaliased
		{
			get
			{
				return this._isaliased;
			}
			set
			{
				if ((this._isaliased != value))
				{
					this._isaliased = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_issqlrole", AutoSync=global::System.Data.Linq.Mapping.AutoSync.Always, DbType="Int", IsDbGenerated=true, UpdateCheck=global::System.Data.Linq.Mapping.UpdateCheck.Never)]
		public System.Nullable<int> issqlrole
		{
			get
			{
				return this._issqlrole;
			}
			set
			{
				if ((this._issqlrole != value))
				{
					this._issqlrole = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_isapprole", AutoSync=global::System.Data.Linq.Mapping.AutoSync.Always, DbType="Int", IsDbGenerated=true, UpdateCheck=global::System.Data.Linq.Mapping.UpdateCheck.Never)]
		public System.Nullable<int> isapprole
		{
			get
			{
				return this._isapprole;
			}
			set
			{
				if ((this._isapprole != value))
				{
					this._isapprole = value;
				}
			}
		}
	}

	/// <summary>
	/// Has no TableAttribute, so it maps no table; its ColumnAttributes only bind result columns by
	/// property name when the type is used as a query result element.
	/// </summary>
	internal class spHelpResult
	{
		private string _Name;
		
		private string _Owner;
		
		private string _Object_type;
		
		public spHelpResult()
		{
		}
		
		/// <summary>
		/// Name is the only non-nullable column here, so Owner and Object_type may come back null.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Name", DbType="NVarChar(128) NOT NULL", CanBeNull=false)]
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
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Owner", DbType="NVarChar(128)")]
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
		
		/// <summary>
		/// Object_type is bounded at 31 characters, as opposed to 128 for Name and Owner.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Object_type", DbType="NVarChar(31)")]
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

	/// <summary>
	/// A result shape that uses ColumnAttribute.Name to bind lower-case result columns to
	/// differently named properties. Every value, including the row count, is typed as VarChar(100)
	/// text, so any numeric parsing is left to callers.
	/// </summary>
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
		/// Name="name" binds the result column "name" to TableName; the properties below are
		/// remapped the same way, for example "index_size" to IndexSize.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="name", Storage="_TableName", DbType="NVarChar(128)")]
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
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="rows", Storage="_RowCount", DbType="VarChar(100)")]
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
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="reserved", Storage="_ReservedSpace", DbType="VarChar(100)")]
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
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="data", Storage="_DataSize", DbType="VarChar(100)")]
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
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="index_size", Storage="_IndexSize", DbType="VarChar(100)")]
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
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="unused", Storage="_UnusedSpace", DbType="VarChar(100)")]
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
}

namespace Garbelio.DBMLTools.Runtime
{
	/// <summary>
	/// Keeps one ConnectionInfo per connection object in a process-wide dictionary, using the
	/// connection's default equality as the key. Cached schema data therefore outlives individual
	/// calls and stays until one of the ClearCache overloads removes it.
	/// </summary>
	public static class ConnectionExtensions{
		/// <summary>
		/// Replaces the whole dictionary, so every connection's DataContext, server version and
		/// schema lists are dropped. The next GetConnectionInfo call for any connection rebuilds
		/// them from the database.
		/// </summary>
		public static void ClearCache()
		{
			_connectionInfos = new Dictionary<IDbConnection, ConnectionInfo>();
		}

		/// <summary>
		/// Forgets only this connection's cached info. A later GetConnectionInfo constructs a new
		/// ConnectionInfo, which creates a fresh DataContext and fetches the server version again;
		/// a connection that was never cached is ignored.
		/// </summary>
		public static void ClearCache(this IDbConnection connection)
		{
			if (_connectionInfos.ContainsKey(connection))
				_connectionInfos.Remove(connection);
		}

		/// <summary>
		/// Runs a non-query command on the connection and enlists it in the transaction recorded in
		/// the cached ConnectionInfo, if any. Providers such as SqlClient reject commands left
		/// unenlisted while a local transaction is pending, which is why the transaction is
		/// attached.
		/// </summary>
		internal static void ExecuteCommand(this IDbConnection connection, string commandText)
		{
			// Fetching the info first also creates and caches it when absent, so even a plain
			// command causes a server-version lookup on the first call for that connection.
			var cInfo = GetConnectionInfo(connection);
			var command = connection.CreateCommand();
			command.CommandText = commandText;
			if (cInfo.Transaction != null)
				command.Transaction = cInfo.Transaction;
			command.ExecuteNonQuery();
		}

		/// <summary>
		/// Static field initializers run before any static member is used, so declaring this below
		/// the methods that read it is fine.
		/// </summary>
		private static Dictionary<IDbConnection, ConnectionInfo> _connectionInfos =
			new Dictionary<IDbConnection, ConnectionInfo>();

		/// <summary>
		/// Returns the cached info or builds and stores one. A first call per connection constructs
		/// a DBSchemaDataContext and calls DBTools.GetDBServerVersion, so it touches the database;
		/// later calls are only a dictionary lookup.
		/// </summary>
		internal static ConnectionInfo GetConnectionInfo(this IDbConnection connection)
		{
			if (_connectionInfos.ContainsKey(connection))
				return _connectionInfos[connection];
			else
			{
				var cInfo = new ConnectionInfo(connection);
				_connectionInfos.Add(connection, cInfo);
				return cInfo;
			}

		}
	}
}

namespace Garbelio.DBMLTools.Runtime
{
	/// <summary>
	/// Per-connection state: the DataContext used for schema queries, the detected server version,
	/// an optional transaction, and lazily filled schema caches. The table-keyed caches use the
	/// default case-sensitive string comparer, so "Orders" and "orders" are fetched and stored
	/// separately.
	/// </summary>
	internal class ConnectionInfo
	{
		private IDbConnection _connection;

		private IDbTransaction _transaction;

		/// <summary>
		/// All four caches stay null until first requested; the dictionaries are created on demand
		/// by their Get methods.
		/// </summary>
		private List<DBTable> _tables;
		private Dictionary<string, List<DBColumn>> _tableColumns;
		private Dictionary<string, List<DBForeignKey>> _tableFKs;
		private Dictionary<string, List<DBIndex>> _tableIndexes;

		/// <summary>
		/// DC must be assigned before ServerVersion, because the version lookup runs against that
		/// DataContext.
		/// </summary>
		public ConnectionInfo(IDbConnection connection)
		{
			_connection = connection;
			DC = new DBSchemaDataContext(connection);
			ServerVersion = DBTools.GetDBServerVersion(DC);
		}

		public DataContext DC { get; set; }
		public DBServerVersion ServerVersion { get; set; }

		public IDbConnection Connection
		{
			get => _connection;
			set => _connection = value;
		}

		public IDbTransaction Transaction
		{
			get => _transaction;
			// Mirrors the transaction onto the DataContext so LINQ queries and ExecuteCommand
			// share it. The cast needs a DbTransaction subclass or null; null clears the
			// transaction on both.
			set
			{
				_transaction = value;
				DC.Transaction = (System.Data.Common.DbTransaction)value;
			}
		}

		/// <summary>
		/// Loads the table list once through DBTable.GetDBTables with the cached server version.
		/// The setter ignores its value, and RemoveCachedTableInfo does not reset this list, so
		/// dropping the whole ConnectionInfo via ClearCache is what forces a reload.
		/// </summary>
		public List<DBTable> Tables
		{
			get
			{
				if (_tables == null)
				{
					// The cast holds because the constructor assigns a DBSchemaDataContext; since
					// DC has a public setter, assigning another DataContext type would make this
					// cast throw.
					_tables = DBTable.GetDBTables((DBSchemaDataContext)DC, ServerVersion, true, true);
				}
				return _tables;
			}
			set
			{
			}
		}

		/// <summary>
		/// Memoized per table name. The first call for "dbo.X" queries DBColumn.GetTableColumns and
		/// stores the list, and later calls return that same list instance, so changes a caller
		/// makes to it persist in the cache.
		/// </summary>
		public List<DBColumn> GetTableColumns(string tableName)
		{
			if (_tableColumns == null)
				_tableColumns = new Dictionary<string, List<DBColumn>>();

			if (!_tableColumns.ContainsKey(tableName))
			{
				var columns = DBColumn.GetTableColumns((DBSchemaDataContext)DC, tableName, ServerVersion);
				_tableColumns.Add(tableName, columns);

				return columns;
			}
			else
				return _tableColumns[tableName];
		}

		/// <summary>
		/// Same memoization as GetTableColumns, here for foreign keys from
		/// DBForeignKey.GetTableForeignKeys.
		/// </summary>
		public List<DBForeignKey> GetTableFKs(string tableName)
		{
			if (_tableFKs == null)
				_tableFKs = new Dictionary<string, List<DBForeignKey>>();

			if (!_tableFKs.ContainsKey(tableName))
			{
				var FKs = DBForeignKey.GetTableForeignKeys((DBSchemaDataContext)DC, tableName, ServerVersion);
				_tableFKs.Add(tableName, FKs);
				return FKs;
			}
			else
				return _tableFKs[tableName];
		}

		/// <summary>
		/// Same memoization, here for indexes from DBIndex.GetTableIndexes.
		/// </summary>
		internal List<DBIndex> GetTableIndexes(string tableName)
		{
			if (_tableIndexes == null)
				_tableIndexes = new Dictionary<string, List<DBIndex>>();

			if (!_tableIndexes.ContainsKey(tableName))
			{
				var indexes = DBIndex.GetTableIndexes((DBSchemaDataContext)DC, tableName, ServerVersion);
				_tableIndexes.Add(tableName, indexes);
				return indexes;
			}
			else
				return _tableIndexes[tableName];
		}

		/// <summary>
		/// Invalidates the column, foreign-key and index caches for one table so the next Get call
		/// re-queries it, for example after DDL changed that table. Caches that were never created,
		/// and names that are not present, are skipped without error.
		/// </summary>
		internal void RemoveCachedTableInfo(string tableName)
		{
			if (_tableColumns != null && _tableColumns.ContainsKey(tableName))
				_tableColumns.Remove(tableName);

			if (_tableFKs != null && _tableFKs.ContainsKey(tableName))
				_tableFKs.Remove(tableName);

			if (_tableIndexes != null && _tableIndexes.ContainsKey(tableName))
				_tableIndexes.Remove(tableName);
		}

	}
}

namespace Garbelio.DBMLTools.Runtime.DDLProvider
{
	/// <summary>
	/// Base for anything that renders itself as DDL text through GetDDLCode.
	/// </summary>
	internal abstract class DDLCodeElement
	{
		protected DDLCodeElement()
		{
		}

		public abstract string GetDDLCode();
	}

	/// <summary>
	/// Collects DDL statements in any order and renders them as one script whose order respects
	/// dependencies between objects.
	/// </summary>
	internal class GarbelioSQLDDLProvider
	{
		private List<DDLStatement> _codeStatements = new List<DDLStatement>();

		public List<DDLStatement> CodeStatements { get => _codeStatements; set => _codeStatements = value; }

		public string CommentText { get; set; }

		/// <summary>
		/// Builds the script in nine passes over the list, one per statement type. Within a pass,
		/// statements keep their list order, and an empty list with no comment yields an empty
		/// string.
		/// </summary>
		public string GetSQLDDL()
		{
			var sb = new StringBuilder();
			if (!string.IsNullOrEmpty(CommentText))
				sb.AppendLine($"/*{CommentText.Replace("*/", "* /")}*/");

			// Matching uses the exact runtime type, so subclasses of these statement types and any
			// other DDLStatement types are never emitted. Foreign keys are dropped first so the
			// keys and tables they reference can be dropped next.
			foreach (var stmt in _codeStatements.Where(st => st.GetType() == typeof(DropForeignKeyStatement)))
			{
				sb.AppendLine(stmt.GetDDLCode());
				// "go" is the batch separator understood by client tools such as sqlcmd, not by
				// the server, so each statement runs as its own batch.
				sb.AppendLine("go");
			}

			foreach (var stmt in _codeStatements.Where(st => st.GetType() == typeof(DropTablePKStatement)))
			{
				sb.AppendLine(stmt.GetDDLCode());
				sb.AppendLine("go");
			}

			foreach (var stmt in _codeStatements.Where(st => st.GetType() == typeof(DropTableStatement)))
			{
				sb.AppendLine(stmt.GetDDLCode());
				sb.AppendLine("go");
			}

			// Column alterations come after all drops and before schema and table creation.
			foreach (var stmt in _codeStatements.Where(st => st.GetType() == typeof(AlterTableColsStatement)))
			{
				sb.AppendLine(stmt.GetDDLCode());
				sb.AppendLine("go");
			}

			// Each CREATE SCHEMA gets its own batch, which the server requires, and comes before
			// the CREATE TABLE statements that may place tables in it.
			foreach (var stmt in _codeStatements.Where(st => st.GetType() == typeof(CreateSchemaStatement)))
			{
				sb.AppendLine(stmt.GetDDLCode());
				sb.AppendLine("go");
			}

			foreach (var stmt in _codeStatements.Where(st => st.GetType() == typeof(CreateTableStatement)))
			{
				sb.AppendLine(stmt.GetDDLCode());
				sb.AppendLine("go");
			}

			// Primary keys, then indexes, then foreign keys are added after every table exists, so
			// a foreign key finds both its tables and the key it references.
			foreach (var stmt in _codeStatements.Where(st => st.GetType() == typeof(AddPKStatement)))
			{
				sb.AppendLine(stmt.GetDDLCode());
				sb.AppendLine("go");
			}

			foreach (var stmt in _codeStatements.Where(st => st.GetType() == typeof(AddIndexStatement)))
			{
				sb.AppendLine(stmt.GetDDLCode());
				sb.AppendLine("go");
			}

			foreach (var stmt in _codeStatements.Where(st => st.GetType() == typeof(AddForeignKeyStatement)))
			{
				sb.AppendLine(stmt.GetDDLCode());
				sb.AppendLine("go");
			}
			return sb.ToString();
		}
	}
}
