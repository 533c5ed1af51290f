#pragma warning disable 1591

namespace DradeTec
{
	using System.Data.Linq;
	using System.Data.Linq.Mapping;
	
	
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
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_usertype", AutoSync=AutoSync.Always, DbType="SmallInt", IsDbGenerated=true, UpdateCheck=UpdateCheck.Never)]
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
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_variable", AutoSync=AutoSync.Always, DbType="Bit", IsDbGenerated=true, UpdateCheck=UpdateCheck.Never)]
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
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_allownulls", AutoSync=AutoSync.Always, DbType="Bit", IsDbGenerated=true, UpdateCheck=UpdateCheck.Never)]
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
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_type", AutoSync=AutoSync.Always, DbType="TinyInt", IsDbGenerated=true, UpdateCheck=UpdateCheck.Never)]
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
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_printfmt", AutoSync=AutoSync.Always, DbType="VarChar(255)", IsDbGenerated=true, UpdateCheck=UpdateCheck.Never)]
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
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_prec", AutoSync=AutoSync.Always, DbType="SmallInt", IsDbGenerated=true, UpdateCheck=UpdateCheck.Never)]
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
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_scale", AutoSync=AutoSync.Always, DbType="TinyInt", IsDbGenerated=true, UpdateCheck=UpdateCheck.Never)]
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
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_collation", AutoSync=AutoSync.Always, DbType="NVarChar(128)", IsDbGenerated=true, UpdateCheck=UpdateCheck.Never)]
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
}
#pragma warning restore 1591
