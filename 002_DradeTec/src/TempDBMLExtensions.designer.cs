#pragma warning disable 1591

namespace DradeTec
{
	[global::System.Data.Linq.Mapping.TableAttribute(Name="sys.types")]
	internal partial class SysType : global::System.ComponentModel.INotifyPropertyChanging, global::System.ComponentModel.INotifyPropertyChanged
	{
		
		private static global::System.ComponentModel.PropertyChangingEventArgs emptyChangingEventArgs = new global::System.ComponentModel.PropertyChangingEventArgs(string.Empty);
		
		private string _name;
		
		private byte _system_type_id;
		
		private int _user_type_id;
		
		private int _schema_id;
		
		private System.Nullable<int> _principal_id;
		
		private short _max_length;
		
		private byte _precision;
		
		private byte _scale;
		
		private string _CollationName;
		
		private System.Nullable<bool> _IsNullable;
		
		private bool _IsUserDefined;
		
		private bool _IsAssemblyType;

		private int _DefaultObjectID;

		private int _RuleObjectID;

		private global::System.Data.Linq.EntitySet<SysColumn> _sys_columns;

		public SysType()
		{
			this._sys_columns = new global::System.Data.Linq.EntitySet<SysColumn>(new global::System.Action<SysColumn>(this.attach_sys_columns), new global::System.Action<SysColumn>(this.detach_sys_columns));
			
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="name", Storage="_name", DbType="NVarChar(128) NOT NULL", CanBeNull=false)]
		public string Name
		{
			get
			{
				return this._name;
			}
			set
			{
				if ((this._name != value))
				{
					this.OnNameChanging(value);
					this.SendPropertyChanging();
					this._name = value;
					this.SendPropertyChanged("Name");
					this.OnNameChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="system_type_id", Storage="_system_type_id", DbType="TinyInt NOT NULL", IsPrimaryKey=true)]
		public byte SystemTypeID
		{
			get
			{
				return this._system_type_id;
			}
			set
			{
				if ((this._system_type_id != value))
				{
					this.OnSystemTypeIDChanging(value);
					this.SendPropertyChanging();
					this._system_type_id = value;
					this.SendPropertyChanged("SystemTypeID");
					this.OnSystemTypeIDChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="user_type_id", Storage="_user_type_id", DbType="Int NOT NULL", IsPrimaryKey=true)]
		public int UserTypeID
		{
			get
			{
				return this._user_type_id;
			}
			set
			{
				if ((this._user_type_id != value))
				{
					this.OnUserTypeIDChanging(value);
					this.SendPropertyChanging();
					this._user_type_id = value;
					this.SendPropertyChanged("UserTypeID");
					this.OnUserTypeIDChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="schema_id", Storage="_schema_id", DbType="Int NOT NULL")]
		public int SchemaID
		{
			get
			{
				return this._schema_id;
			}
			set
			{
				if ((this._schema_id != value))
				{
					this.OnSchemaIDChanging(value);
					this.SendPropertyChanging();
					this._schema_id = value;
					this.SendPropertyChanged("SchemaID");
					this.OnSchemaIDChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="principal_id", Storage="_principal_id", DbType="Int")]
		public System.Nullable<int> PrincipalID
		{
			get
			{
				return this._principal_id;
			}
			set
			{
				if ((this._principal_id != value))
				{
					this.OnPrincipalIDChanging(value);
					this.SendPropertyChanging();
					this._principal_id = value;
					this.SendPropertyChanged("PrincipalID");
					this.OnPrincipalIDChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="max_length", Storage="_max_length", DbType="SmallInt NOT NULL")]
		public short MaxLength
		{
			get
			{
				return this._max_length;
			}
			set
			{
				if ((this._max_length != value))
				{
					this.OnMaxLengthChanging(value);
					this.SendPropertyChanging();
					this._max_length = value;
					this.SendPropertyChanged("MaxLength");
					this.OnMaxLengthChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="precision", Storage="_precision", DbType="TinyInt NOT NULL")]
		public byte Precision
		{
			get
			{
				return this._precision;
			}
			set
			{
				if ((this._precision != value))
				{
					this.OnPrecisionChanging(value);
					this.SendPropertyChanging();
					this._precision = value;
					this.SendPropertyChanged("Precision");
					this.OnPrecisionChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="scale", Storage="_scale", DbType="TinyInt NOT NULL")]
		public byte Scale
		{
			get
			{
				return this._scale;
			}
			set
			{
				if ((this._scale != value))
				{
					this.OnScaleChanging(value);
					this.SendPropertyChanging();
					this._scale = value;
					this.SendPropertyChanged("Scale");
					this.OnScaleChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="collation_name", Storage="_CollationName", DbType="NVarChar(128)")]
		public string CollationName
		{
			get
			{
				return this._CollationName;
			}
			set
			{
				if ((this._CollationName != value))
				{
					this.OnCollationNameChanging(value);
					this.SendPropertyChanging();
					this._CollationName = value;
					this.SendPropertyChanged("CollationName");
					this.OnCollationNameChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="is_nullable", Storage="_IsNullable", DbType="Bit")]
		public System.Nullable<bool> IsNullable
		{
			get
			{
				return this._IsNullable;
			}
			set
			{
				if ((this._IsNullable != value))
				{
					this.OnIsNullableChanging(value);
					this.SendPropertyChanging();
					this._IsNullable = value;
					this.SendPropertyChanged("IsNullable");
					this.OnIsNullableChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="is_user_defined", Storage="_IsUserDefined", DbType="Bit NOT NULL")]
		public bool IsUserDefined
		{
			get
			{
				return this._IsUserDefined;
			}
			set
			{
				if ((this._IsUserDefined != value))
				{
					this.OnIsUserDefinedChanging(value);
					this.SendPropertyChanging();
					this._IsUserDefined = value;
					this.SendPropertyChanged("IsUserDefined");
					this.OnIsUserDefinedChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="is_assembly_type", Storage="_IsAssemblyType", DbType="Bit NOT NULL")]
		public bool IsAssemblyType
		{
			get
			{
				return this._IsAssemblyType;
			}
			set
			{
				if ((this._IsAssemblyType != value))
				{
					this.OnIsAssemblyTypeChanging(value);
					this.SendPropertyChanging();
					this._IsAssemblyType = value;
					this.SendPropertyChanged("IsAssemblyType");
					this.OnIsAssemblyTypeChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="default_object_id", Storage="_DefaultObjectID", DbType="Int NOT NULL")]
		public int DefaultObjectID
		{
			get
			{
				return this._DefaultObjectID;
			}
			set
			{
				if ((this._DefaultObjectID != value))
				{
					this.OnDefaultObjectIDChanging(value);
					this.SendPropertyChanging();
					this._DefaultObjectID = value;
					this.SendPropertyChanged("DefaultObjectID");
					this.OnDefaultObjectIDChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="rule_object_id", Storage="_RuleObjectID", DbType="Int NOT NULL")]
		public int RuleObjectID
		{
			get
			{
				return this._RuleObjectID;
			}
			set
			{
				if ((this._RuleObjectID != value))
				{
					this.OnRuleObjectIDChanging(value);
					this.SendPropertyChanging();
					this._RuleObjectID = value;
					this.SendPropertyChanged("RuleObjectID");
					this.OnRuleObjectIDChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="SysType_SysColumn", Storage="_sys_columns", ThisKey="SystemTypeID,UserTypeID", OtherKey="SystemTypeID,UserTypeID")]
		public global::System.Data.Linq.EntitySet<SysColumn> SysColumns
		{
			get
			{
				return this._sys_columns;
			}
			set
			{
				this._sys_columns.Assign(value);
			}
		}

		public event global::System.ComponentModel.PropertyChangingEventHandler PropertyChanging;
		
		public event global::System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
		
		protected virtual void SendPropertyChanging()
		{
			if ((this.PropertyChanging != null))
			{
				this.PropertyChanging(this, emptyChangingEventArgs);
			}
		}
		
		protected virtual void SendPropertyChanged(string propertyName)
		{
			if ((this.PropertyChanged != null))
			{
				this.PropertyChanged(this, new global::System.ComponentModel.PropertyChangedEventArgs(propertyName));
			}
		}
		
		private void attach_sys_columns(SysColumn entity)
		{
			this.SendPropertyChanging();
			entity.SysType = this;
		}
		
		private void detach_sys_columns(SysColumn entity)
		{
			this.SendPropertyChanging();
			entity.SysType = null;
		}

		#region Extensibility Method Definitions

		partial void OnLoaded();
		partial void OnValidate(global::System.Data.Linq.ChangeAction action);
		partial void OnCreated();

		partial void OnNameChanging(string value);
		partial void OnNameChanged();
		partial void OnSystemTypeIDChanging(byte value);
		partial void OnSystemTypeIDChanged();
		partial void OnUserTypeIDChanging(int value);
		partial void OnUserTypeIDChanged();
		partial void OnSchemaIDChanging(int value);
		partial void OnSchemaIDChanged();
		partial void OnPrincipalIDChanging(System.Nullable<int> value);
		partial void OnPrincipalIDChanged();
		partial void OnMaxLengthChanging(short value);
		partial void OnMaxLengthChanged();
		partial void OnPrecisionChanging(byte value);
		partial void OnPrecisionChanged();
		partial void OnScaleChanging(byte value);
		partial void OnScaleChanged();
		partial void OnCollationNameChanging(string value);
		partial void OnCollationNameChanged();
		partial void OnIsNullableChanging(System.Nullable<bool> value);
		partial void OnIsNullableChanged();
		partial void OnIsUserDefinedChanging(bool value);
		partial void OnIsUserDefinedChanged();
		partial void OnIsAssemblyTypeChanging(bool value);
		partial void OnIsAssemblyTypeChanged();
		partial void OnDefaultObjectIDChanging(int value);
		partial void OnDefaultObjectIDChanged();
		partial void OnRuleObjectIDChanging(int value);
		partial void OnRuleObjectIDChanged();
		#endregion
	}

	[global::System.Data.Linq.Mapping.TableAttribute(Name="sys.schemas")]
	internal partial class SysSchema : global::System.ComponentModel.INotifyPropertyChanging, global::System.ComponentModel.INotifyPropertyChanged
	{
		
		private static global::System.ComponentModel.PropertyChangingEventArgs emptyChangingEventArgs = new global::System.ComponentModel.PropertyChangingEventArgs(string.Empty);
		
		private string _Name;
		
		private int _SchemaID;
		
		private System.Nullable<int> _PrincipalID;

		private global::System.Data.Linq.EntitySet<SysObject> _SysObjects;

		public SysSchema()
		{
			this._SysObjects = new global::System.Data.Linq.EntitySet<SysObject>(new global::System.Action<SysObject>(this.attach_SysObjects), new global::System.Action<SysObject>(this.detach_SysObjects));
			
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="name", Storage="_Name", DbType="NVarChar(128) NOT NULL", CanBeNull=false)]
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
					this.OnNameChanging(value);
					this.SendPropertyChanging();
					this._Name = value;
					this.SendPropertyChanged("Name");
					this.OnNameChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="schema_id", Storage="_SchemaID", DbType="Int NOT NULL", IsPrimaryKey=true)]
		public int SchemaID
		{
			get
			{
				return this._SchemaID;
			}
			set
			{
				if ((this._SchemaID != value))
				{
					this.OnSchemaIDChanging(value);
					this.SendPropertyChanging();
					this._SchemaID = value;
					this.SendPropertyChanged("SchemaID");
					this.OnSchemaIDChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="principal_id", Storage="_PrincipalID", DbType="Int")]
		public System.Nullable<int> PrincipalID
		{
			get
			{
				return this._PrincipalID;
			}
			set
			{
				if ((this._PrincipalID != value))
				{
					this.OnPrincipalIDChanging(value);
					this.SendPropertyChanging();
					this._PrincipalID = value;
					this.SendPropertyChanged("PrincipalID");
					this.OnPrincipalIDChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="SysSchema_SysObject", Storage="_SysObjects", ThisKey="SchemaID", OtherKey="SchemaID")]
		public global::System.Data.Linq.EntitySet<SysObject> SysObjects
		{
			get
			{
				return this._SysObjects;
			}
			set
			{
				this._SysObjects.Assign(value);
			}
		}

		public event global::System.ComponentModel.PropertyChangingEventHandler PropertyChanging;
		
		public event global::System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
		
		protected virtual void SendPropertyChanging()
		{
			if ((this.PropertyChanging != null))
			{
				this.PropertyChanging(this, emptyChangingEventArgs);
			}
		}
		
		protected virtual void SendPropertyChanged(string propertyName)
		{
			if ((this.PropertyChanged != null))
			{
				this.PropertyChanged(this, new global::System.ComponentModel.PropertyChangedEventArgs(propertyName));
			}
		}
		
		private void attach_SysObjects(SysObject entity)
		{
			this.SendPropertyChanging();
			entity.SysSchema = this;
		}
		
		private void detach_SysObjects(SysObject entity)
		{
			this.SendPropertyChanging();
			entity.SysSchema = null;
		}

		#region Extensibility Method Definitions
		
		partial void OnLoaded();
		partial void OnValidate(global::System.Data.Linq.ChangeAction action);
		partial void OnCreated();
		partial void OnNameChanging(string value);
		partial void OnNameChanged();
		partial void OnSchemaIDChanging(int value);
		partial void OnSchemaIDChanged();
		partial void OnPrincipalIDChanging(System.Nullable<int> value);
		partial void OnPrincipalIDChanged();
		#endregion
	}

	[global::System.Data.Linq.Mapping.TableAttribute(Name="sys.default_constraints")]
	internal partial class SysDefaultConstraint
	{
		private string _Name;
		
		private int _ObjectID;
		
		private System.Nullable<int> _PrincipalID;
		
		private int _SchemaID;
		
		private int _ParentObjectID;
		
		private string _Type;
		
		private string _TypeDesc;
		
		private System.DateTime _CreateDate;
		
		private System.DateTime _ModifyDate;
		
		private bool _IsMsShipped;
		
		private bool _IsPublished;
		
		private bool _IsSchemaPublished;
		
		private int _ParentColumnID;
		
		private string _Definition;
		
		private bool _IsSystemNamed;
		
		public SysDefaultConstraint()
		{
			OnCreated();
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="name", Storage="_Name", DbType="NVarChar(128) NOT NULL", CanBeNull=false)]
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
					this.OnNameChanging(value);
					this._Name = value;
					this.OnNameChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="object_id", Storage="_ObjectID", DbType="Int NOT NULL")]
		public int ObjectID
		{
			get
			{
				return this._ObjectID;
			}
			set
			{
				if ((this._ObjectID != value))
				{
					this.OnObjectIDChanging(value);
					this._ObjectID = value;
					this.OnObjectIDChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="principal_id", Storage="_PrincipalID", DbType="Int")]
		public System.Nullable<int> PrincipalID
		{
			get
			{
				return this._PrincipalID;
			}
			set
			{
				if ((this._PrincipalID != value))
				{
					this.OnPrincipalIDChanging(value);
					this._PrincipalID = value;
					this.OnPrincipalIDChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="schema_id", Storage="_SchemaID", DbType="Int NOT NULL")]
		public int SchemaID
		{
			get
			{
				return this._SchemaID;
			}
			set
			{
				if ((this._SchemaID != value))
				{
					this.OnSchemaIDChanging(value);
					this._SchemaID = value;
					this.OnSchemaIDChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="parent_object_id", Storage="_ParentObjectID", DbType="Int NOT NULL")]
		public int ParentObjectID
		{
			get
			{
				return this._ParentObjectID;
			}
			set
			{
				if ((this._ParentObjectID != value))
				{
					this.OnParentObjectIDChanging(value);
					this._ParentObjectID = value;
					this.OnParentObjectIDChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="type", Storage="_Type", DbType="Char(2) NOT NULL", CanBeNull=false)]
		public string Type
		{
			get
			{
				return this._Type;
			}
			set
			{
				if ((this._Type != value))
				{
					this.OnTypeChanging(value);
					this._Type = value;
					this.OnTypeChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="type_desc", Storage="_TypeDesc", DbType="NVarChar(60)")]
		public string TypeDesc
		{
			get
			{
				return this._TypeDesc;
			}
			set
			{
				if ((this._TypeDesc != value))
				{
					this.OnTypeDescChanging(value);
					this._TypeDesc = value;
					this.OnTypeDescChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="create_date", Storage="_CreateDate", DbType="DateTime NOT NULL")]
		public System.DateTime CreateDate
		{
			get
			{
				return this._CreateDate;
			}
			set
			{
				if ((this._CreateDate != value))
				{
					this.OnCreateDateChanging(value);
					this._CreateDate = value;
					this.OnCreateDateChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="modify_date", Storage="_ModifyDate", DbType="DateTime NOT NULL")]
		public System.DateTime ModifyDate
		{
			get
			{
				return this._ModifyDate;
			}
			set
			{
				if ((this._ModifyDate != value))
				{
					this.OnModifyDateChanging(value);
					this._ModifyDate = value;
					this.OnModifyDateChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="is_ms_shipped", Storage="_IsMsShipped", DbType="Bit NOT NULL")]
		public bool IsMsShipped
		{
			get
			{
				return this._IsMsShipped;
			}
			set
			{
				if ((this._IsMsShipped != value))
				{
					this.OnIsMsShippedChanging(value);
					this._IsMsShipped = value;
					this.OnIsMsShippedChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="is_published", Storage="_IsPublished", DbType="Bit NOT NULL")]
		public bool IsPublished
		{
			get
			{
				return this._IsPublished;
			}
			set
			{
				if ((this._IsPublished != value))
				{
					this.OnIsPublishedChanging(value);
					this._IsPublished = value;
					this.OnIsPublishedChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="is_schema_published", Storage="_IsSchemaPublished", DbType="Bit NOT NULL")]
		public bool IsSchemaPublished
		{
			get
			{
				return this._IsSchemaPublished;
			}
			set
			{
				if ((this._IsSchemaPublished != value))
				{
					this.OnIsSchemaPublishedChanging(value);
					this._IsSchemaPublished = value;
					this.OnIsSchemaPublishedChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="parent_column_id", Storage="_ParentColumnID", DbType="Int NOT NULL")]
		public int ParentColumnID
		{
			get
			{
				return this._ParentColumnID;
			}
			set
			{
				if ((this._ParentColumnID != value))
				{
					this.OnParentColumnIDChanging(value);
					this._ParentColumnID = value;
					this.OnParentColumnIDChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="definition", Storage="_Definition", DbType="NVarChar(MAX)")]
		public string Definition
		{
			get
			{
				return this._Definition;
			}
			set
			{
				if ((this._Definition != value))
				{
					this.OnDefinitionChanging(value);
					this._Definition = value;
					this.OnDefinitionChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="is_system_named", Storage="_IsSystemNamed", DbType="Bit NOT NULL")]
		public bool IsSystemNamed
		{
			get
			{
				return this._IsSystemNamed;
			}
			set
			{
				if ((this._IsSystemNamed != value))
				{
					this.OnIsSystemNamedChanging(value);
					this._IsSystemNamed = value;
					this.OnIsSystemNamedChanged();
				}
			}
		}

		#region Extensibility Method Definitions
		partial void OnLoaded();
		partial void OnValidate(global::System.Data.Linq.ChangeAction action);
		partial void OnCreated();
		partial void OnNameChanging(string value);
		partial void OnNameChanged();
		partial void OnObjectIDChanging(int value);
		partial void OnObjectIDChanged();
		partial void OnPrincipalIDChanging(System.Nullable<int> value);
		partial void OnPrincipalIDChanged();
		partial void OnSchemaIDChanging(int value);
		partial void OnSchemaIDChanged();
		partial void OnParentObjectIDChanging(int value);
		partial void OnParentObjectIDChanged();
		partial void OnTypeChanging(string value);
		partial void OnTypeChanged();
		partial void OnTypeDescChanging(string value);
		partial void OnTypeDescChanged();
		partial void OnCreateDateChanging(System.DateTime value);
		partial void OnCreateDateChanged();
		partial void OnModifyDateChanging(System.DateTime value);
		partial void OnModifyDateChanged();
		partial void OnIsMsShippedChanging(bool value);
		partial void OnIsMsShippedChanged();
		partial void OnIsPublishedChanging(bool value);
		partial void OnIsPublishedChanged();
		partial void OnIsSchemaPublishedChanging(bool value);
		partial void OnIsSchemaPublishedChanged();
		partial void OnParentColumnIDChanging(int value);
		partial void OnParentColumnIDChanged();
		partial void OnDefinitionChanging(string value);
		partial void OnDefinitionChanged();
		partial void OnIsSystemNamedChanging(bool value);
		partial void OnIsSystemNamedChanged();
		#endregion
		
	}

	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.syscolumns")]
	internal partial class oldSysColumn
	{
		
		private string _name;
		
		private int _id;
		
		private byte _xtype;
		
		private byte _typestat;
		
		private short _xusertype;
		
		private short _length;
		
		private byte _xprec;
		
		private byte _xscale;
		
		private short _colid;
		
		private short _xoffset;
		
		private byte _bitpos;
		
		private byte _reserved;
		
		private short _colstat;
		
		private int _cdefault;
		
		private int _domain;
		
		private short _number;
		
		private short _colorder;
		
		private global::System.Data.Linq.Binary _autoval;
		
		private short _offset;
		
		private System.Nullable<int> _collationid;
		
		private int _language;
		
		private System.Nullable<int> _status;
		
		private System.Nullable<byte> _type;
		
		private System.Nullable<short> _usertype;
		
		private string _printfmt;
		
		private System.Nullable<int> _prec;
		
		private System.Nullable<int> _scale;
		
		private System.Nullable<int> _iscomputed;
		
		private System.Nullable<int> _isoutparam;
		
		private System.Nullable<int> _isnullable;
		
		private string _collation;
		
		private global::System.Data.Linq.Binary _tdscollation;
		
		public oldSysColumn()
		{
			OnCreated();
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
					this.OnnameChanging(value);
					this._name = value;
					this.OnnameChanged();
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
					this.OnidChanging(value);
					this._id = value;
					this.OnidChanged();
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
					this.OnxtypeChanging(value);
					this._xtype = value;
					this.OnxtypeChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_typestat", DbType="TinyInt NOT NULL")]
		public byte typestat
		{
			get
			{
				return this._typestat;
			}
			set
			{
				if ((this._typestat != value))
				{
					this.OntypestatChanging(value);
					this._typestat = value;
					this.OntypestatChanged();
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
					this.OnxusertypeChanging(value);
					this._xusertype = value;
					this.OnxusertypeChanged();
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
					this.OnlengthChanging(value);
					this._length = value;
					this.OnlengthChanged();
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
					this.OnxprecChanging(value);
					this._xprec = value;
					this.OnxprecChanged();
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
					this.OnxscaleChanging(value);
					this._xscale = value;
					this.OnxscaleChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_colid", DbType="SmallInt NOT NULL")]
		public short colid
		{
			get
			{
				return this._colid;
			}
			set
			{
				if ((this._colid != value))
				{
					this.OncolidChanging(value);
					this._colid = value;
					this.OncolidChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_xoffset", DbType="SmallInt NOT NULL")]
		public short xoffset
		{
			get
			{
				return this._xoffset;
			}
			set
			{
				if ((this._xoffset != value))
				{
					this.OnxoffsetChanging(value);
					this._xoffset = value;
					this.OnxoffsetChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_bitpos", DbType="TinyInt NOT NULL")]
		public byte bitpos
		{
			get
			{
				return this._bitpos;
			}
			set
			{
				if ((this._bitpos != value))
				{
					this.OnbitposChanging(value);
					this._bitpos = value;
					this.OnbitposChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_reserved", DbType="TinyInt NOT NULL")]
		public byte reserved
		{
			get
			{
				return this._reserved;
			}
			set
			{
				if ((this._reserved != value))
				{
					this.OnreservedChanging(value);
					this._reserved = value;
					this.OnreservedChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_colstat", DbType="SmallInt NOT NULL")]
		public short colstat
		{
			get
			{
				return this._colstat;
			}
			set
			{
				if ((this._colstat != value))
				{
					this.OncolstatChanging(value);
					this._colstat = value;
					this.OncolstatChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_cdefault", DbType="Int NOT NULL")]
		public int cdefault
		{
			get
			{
				return this._cdefault;
			}
			set
			{
				if ((this._cdefault != value))
				{
					this.OncdefaultChanging(value);
					this._cdefault = value;
					this.OncdefaultChanged();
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
					this.OndomainChanging(value);
					this._domain = value;
					this.OndomainChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_number", DbType="SmallInt NOT NULL")]
		public short number
		{
			get
			{
				return this._number;
			}
			set
			{
				if ((this._number != value))
				{
					this.OnnumberChanging(value);
					this._number = value;
					this.OnnumberChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_colorder", DbType="SmallInt NOT NULL")]
		public short colorder
		{
			get
			{
				return this._colorder;
			}
			set
			{
				if ((this._colorder != value))
				{
					this.OncolorderChanging(value);
					this._colorder = value;
					this.OncolorderChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_autoval", DbType="VarBinary(8000)", UpdateCheck=global::System.Data.Linq.Mapping.UpdateCheck.Never)]
		public global::System.Data.Linq.Binary autoval
		{
			get
			{
				return this._autoval;
			}
			set
			{
				if ((this._autoval != value))
				{
					this.OnautovalChanging(value);
					this._autoval = value;
					this.OnautovalChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_offset", DbType="SmallInt NOT NULL")]
		public short offset
		{
			get
			{
				return this._offset;
			}
			set
			{
				if ((this._offset != value))
				{
					this.OnoffsetChanging(value);
					this._offset = value;
					this.OnoffsetChanged();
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
					this.OncollationidChanging(value);
					this._collationid = value;
					this.OncollationidChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_language", DbType="Int NOT NULL")]
		public int language
		{
			get
			{
				return this._language;
			}
			set
			{
				if ((this._language != value))
				{
					this.OnlanguageChanging(value);
					this._language = value;
					this.OnlanguageChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_status", AutoSync=global::System.Data.Linq.Mapping.AutoSync.Always, DbType="int", IsDbGenerated=true, UpdateCheck=global::System.Data.Linq.Mapping.UpdateCheck.Never)]
		public System.Nullable<int> status
		{
			get
			{
				return this._status;
			}
			set
			{
				if ((this._status != value))
				{
					this.OnstatusChanging(value);
					this._status = value;
					this.OnstatusChanged();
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
					this.OntypeChanging(value);
					this._type = value;
					this.OntypeChanged();
				}
			}
		}
		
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
					this.OnusertypeChanging(value);
					this._usertype = value;
					this.OnusertypeChanged();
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
					this.OnprintfmtChanging(value);
					this._printfmt = value;
					this.OnprintfmtChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_prec", AutoSync=global::System.Data.Linq.Mapping.AutoSync.Always, DbType="Int", IsDbGenerated=true, UpdateCheck=global::System.Data.Linq.Mapping.UpdateCheck.Never)]
		public System.Nullable<int> prec
		{
			get
			{
				return this._prec;
			}
			set
			{
				if ((this._prec != value))
				{
					this.OnprecChanging(value);
					this._prec = value;
					this.OnprecChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_scale", AutoSync=global::System.Data.Linq.Mapping.AutoSync.Always, DbType="Int", IsDbGenerated=true, UpdateCheck=global::System.Data.Linq.Mapping.UpdateCheck.Never)]
		public System.Nullable<int> scale
		{
			get
			{
				return this._scale;
			}
			set
			{
				if ((this._scale != value))
				{
					this.OnscaleChanging(value);
					this._scale = value;
					this.OnscaleChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_iscomputed", AutoSync=global::System.Data.Linq.Mapping.AutoSync.Always, DbType="Int", IsDbGenerated=true, UpdateCheck=global::System.Data.Linq.Mapping.UpdateCheck.Never)]
		public System.Nullable<int> iscomputed
		{
			get
			{
				return this._iscomputed;
			}
			set
			{
				if ((this._iscomputed != value))
				{
					this.OniscomputedChanging(value);
					this._iscomputed = value;
					this.OniscomputedChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_isoutparam", AutoSync=global::System.Data.Linq.Mapping.AutoSync.Always, DbType="Int", IsDbGenerated=true, UpdateCheck=global::System.Data.Linq.Mapping.UpdateCheck.Never)]
		public System.Nullable<int> isoutparam
		{
			get
			{
				return this._isoutparam;
			}
			set
			{
				if ((this._isoutparam != value))
				{
					this.OnisoutparamChanging(value);
					this._isoutparam = value;
					this.OnisoutparamChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_isnullable", AutoSync=global::System.Data.Linq.Mapping.AutoSync.Always, DbType="Int", IsDbGenerated=true, UpdateCheck=global::System.Data.Linq.Mapping.UpdateCheck.Never)]
		public System.Nullable<int> isnullable
		{
			get
			{
				return this._isnullable;
			}
			set
			{
				if ((this._isnullable != value))
				{
					this.OnisnullableChanging(value);
					this._isnullable = value;
					this.OnisnullableChanged();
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
					this.OncollationChanging(value);
					this._collation = value;
					this.OncollationChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_tdscollation", AutoSync=global::System.Data.Linq.Mapping.AutoSync.Always, DbType="Binary(5)", IsDbGenerated=true, UpdateCheck=global::System.Data.Linq.Mapping.UpdateCheck.Never)]
		public global::System.Data.Linq.Binary tdscollation
		{
			get
			{
				return this._tdscollation;
			}
			set
			{
				if ((this._tdscollation != value))
				{
					this.OntdscollationChanging(value);
					this._tdscollation = value;
					this.OntdscollationChanged();
				}
			}
		}

		#region Extensibility Method Definitions
		partial void OnLoaded();
		partial void OnValidate(global::System.Data.Linq.ChangeAction action);
		partial void OnCreated();
		partial void OnnameChanging(string value);
		partial void OnnameChanged();
		partial void OnidChanging(int value);
		partial void OnidChanged();
		partial void OnxtypeChanging(byte value);
		partial void OnxtypeChanged();
		partial void OntypestatChanging(byte value);
		partial void OntypestatChanged();
		partial void OnxusertypeChanging(short value);
		partial void OnxusertypeChanged();
		partial void OnlengthChanging(short value);
		partial void OnlengthChanged();
		partial void OnxprecChanging(byte value);
		partial void OnxprecChanged();
		partial void OnxscaleChanging(byte value);
		partial void OnxscaleChanged();
		partial void OncolidChanging(short value);
		partial void OncolidChanged();
		partial void OnxoffsetChanging(short value);
		partial void OnxoffsetChanged();
		partial void OnbitposChanging(byte value);
		partial void OnbitposChanged();
		partial void OnreservedChanging(byte value);
		partial void OnreservedChanged();
		partial void OncolstatChanging(short value);
		partial void OncolstatChanged();
		partial void OncdefaultChanging(int value);
		partial void OncdefaultChanged();
		partial void OndomainChanging(int value);
		partial void OndomainChanged();
		partial void OnnumberChanging(short value);
		partial void OnnumberChanged();
		partial void OncolorderChanging(short value);
		partial void OncolorderChanged();
		partial void OnautovalChanging(global::System.Data.Linq.Binary value);
		partial void OnautovalChanged();
		partial void OnoffsetChanging(short value);
		partial void OnoffsetChanged();
		partial void OncollationidChanging(System.Nullable<int> value);
		partial void OncollationidChanged();
		partial void OnlanguageChanging(int value);
		partial void OnlanguageChanged();
		partial void OnstatusChanging(System.Nullable<int> value);
		partial void OnstatusChanged();
		partial void OntypeChanging(System.Nullable<byte> value);
		partial void OntypeChanged();
		partial void OnusertypeChanging(System.Nullable<short> value);
		partial void OnusertypeChanged();
		partial void OnprintfmtChanging(string value);
		partial void OnprintfmtChanged();
		partial void OnprecChanging(System.Nullable<int> value);
		partial void OnprecChanged();
		partial void OnscaleChanging(System.Nullable<int> value);
		partial void OnscaleChanged();
		partial void OniscomputedChanging(System.Nullable<int> value);
		partial void OniscomputedChanged();
		partial void OnisoutparamChanging(System.Nullable<int> value);
		partial void OnisoutparamChanged();
		partial void OnisnullableChanging(System.Nullable<int> value);
		partial void OnisnullableChanged();
		partial void OncollationChanging(string value);
		partial void OncollationChanged();
		partial void OntdscollationChanging(global::System.Data.Linq.Binary value);
		partial void OntdscollationChanged();
		#endregion
	}
}
#pragma warning restore 1591
