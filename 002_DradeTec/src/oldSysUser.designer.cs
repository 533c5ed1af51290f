#pragma warning disable 1591

namespace DradeTec
{
	using System.Data.Linq;
	using System.Data.Linq.Mapping;
	using System;

	

	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.sysusers")]
	internal class oldSysUser
	{
		private short _uid;
		private short _status;
		private string _name;
		private System.Data.Linq.Binary _sid;
		private System.Data.Linq.Binary _roles;
		private System.DateTime _createdate;
		private System.DateTime _updatedate;
		private short _altuid;
		private System.Data.Linq.Binary _password;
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

		#region Properties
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

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_sid", DbType="VarBinary(85)", UpdateCheck=UpdateCheck.Never)]
		public System.Data.Linq.Binary sid
		{
			get
			{
				return this._sid;
			}
			set
			{
				if ((this._sid != value))
				{
					this._sid = value;
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_roles", DbType="VarBinary(2048) NOT NULL", CanBeNull=false, UpdateCheck=UpdateCheck.Never)]
		public System.Data.Linq.Binary roles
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

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_password", DbType="VarBinary(256)", UpdateCheck=UpdateCheck.Never)]
		public System.Data.Linq.Binary password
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

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_gid", AutoSync=AutoSync.Always, DbType="SmallInt", IsDbGenerated=true, UpdateCheck=UpdateCheck.Never)]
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

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_environ", AutoSync=AutoSync.Always, DbType="VarChar(255)", IsDbGenerated=true, UpdateCheck=UpdateCheck.Never)]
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

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_hasdbaccess", AutoSync=AutoSync.Always, DbType="Int", IsDbGenerated=true, UpdateCheck=UpdateCheck.Never)]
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

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_islogin", AutoSync=AutoSync.Always, DbType="Int", IsDbGenerated=true, UpdateCheck=UpdateCheck.Never)]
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

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_isntname", AutoSync=AutoSync.Always, DbType="Int", IsDbGenerated=true, UpdateCheck=UpdateCheck.Never)]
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

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_isntgroup", AutoSync=AutoSync.Always, DbType="Int", IsDbGenerated=true, UpdateCheck=UpdateCheck.Never)]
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

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_isntuser", AutoSync=AutoSync.Always, DbType="Int", IsDbGenerated=true, UpdateCheck=UpdateCheck.Never)]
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

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_issqluser", AutoSync=AutoSync.Always, DbType="Int", IsDbGenerated=true, UpdateCheck=UpdateCheck.Never)]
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

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_isaliased", AutoSync=AutoSync.Always, DbType="Int", IsDbGenerated=true, UpdateCheck=UpdateCheck.Never)]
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

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_issqlrole", AutoSync=AutoSync.Always, DbType="Int", IsDbGenerated=true, UpdateCheck=UpdateCheck.Never)]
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

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_isapprole", AutoSync=AutoSync.Always, DbType="Int", IsDbGenerated=true, UpdateCheck=UpdateCheck.Never)]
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
		#endregion
	}
}
#pragma warning restore 1591
