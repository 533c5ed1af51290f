namespace DradeTec
{
	using System.Data.Linq;
	using System.Data.Linq.Mapping;
	
	
	[global::System.Data.Linq.Mapping.TableAttribute(Name="sys.parameters")]
	internal class SysParameter
	{
		
		private int _ObjectID;
		
		private string _Name;
		
		private int _ParameterID;
		
		private byte _SystemTypeID;
		
		private int _UserTypeID;
		
		private short _MaxLength;
		
		private byte _Precision;
		
		private byte _Scale;
		
		private bool _IsOutput;
		
		private bool _IsCursorRef;
		
		private bool _HasDefaultValue;
		
		private bool _IsXmlDocument;
		
		private object _DefaultValue;
		
		private int _XmlCollectionID;
		
		public SysParameter()
		{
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
					this._ObjectID = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="name", Storage="_Name", DbType="NVarChar(128)")]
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
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="parameter_id", Storage="_ParameterID", DbType="Int NOT NULL")]
		public int ParameterID
		{
			get
			{
				return this._ParameterID;
			}
			set
			{
				if ((this._ParameterID != value))
				{
					this._ParameterID = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="system_type_id", Storage="_SystemTypeID", DbType="TinyInt NOT NULL")]
		public byte SystemTypeID
		{
			get
			{
				return this._SystemTypeID;
			}
			set
			{
				if ((this._SystemTypeID != value))
				{
					this._SystemTypeID = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="user_type_id", Storage="_UserTypeID", DbType="Int NOT NULL")]
		public int UserTypeID
		{
			get
			{
				return this._UserTypeID;
			}
			set
			{
				if ((this._UserTypeID != value))
				{
					this._UserTypeID = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="max_length", Storage="_MaxLength", DbType="SmallInt NOT NULL")]
		public short MaxLength
		{
			get
			{
				return this._MaxLength;
			}
			set
			{
				if ((this._MaxLength != value))
				{
					this._MaxLength = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="precision", Storage="_Precision", DbType="TinyInt NOT NULL")]
		public byte Precision
		{
			get
			{
				return this._Precision;
			}
			set
			{
				if ((this._Precision != value))
				{
					this._Precision = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="scale", Storage="_Scale", DbType="TinyInt NOT NULL")]
		public byte Scale
		{
			get
			{
				return this._Scale;
			}
			set
			{
				if ((this._Scale != value))
				{
					this._Scale = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="is_output", Storage="_IsOutput", DbType="Bit NOT NULL")]
		public bool IsOutput
		{
			get
			{
				return this._IsOutput;
			}
			set
			{
				if ((this._IsOutput != value))
				{
					this._IsOutput = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="is_cursor_ref", Storage="_IsCursorRef", DbType="Bit NOT NULL")]
		public bool IsCursorRef
		{
			get
			{
				return this._IsCursorRef;
			}
			set
			{
				if ((this._IsCursorRef != value))
				{
					this._IsCursorRef = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="has_default_value", Storage="_HasDefaultValue", DbType="Bit NOT NULL")]
		public bool HasDefaultValue
		{
			get
			{
				return this._HasDefaultValue;
			}
			set
			{
				if ((this._HasDefaultValue != value))
				{
					this._HasDefaultValue = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="is_xml_document", Storage="_IsXmlDocument", DbType="Bit NOT NULL")]
		public bool IsXmlDocument
		{
			get
			{
				return this._IsXmlDocument;
			}
			set
			{
				if ((this._IsXmlDocument != value))
				{
					this._IsXmlDocument = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="default_value", Storage="_DefaultValue", DbType="Variant", UpdateCheck=UpdateCheck.Never)]
		public object DefaultValue
		{
			get
			{
				return this._DefaultValue;
			}
			set
			{
				if ((this._DefaultValue != value))
				{
					this._DefaultValue = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="xml_collection_id", Storage="_XmlCollectionID", DbType="Int NOT NULL")]
		public int XmlCollectionID
		{
			get
			{
				return this._XmlCollectionID;
			}
			set
			{
				if ((this._XmlCollectionID != value))
				{
					this._XmlCollectionID = value;
				}
			}
		}
	}
}
