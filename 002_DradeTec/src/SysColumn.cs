/*
 * Maps rows of the sys.columns catalog view to SysColumn objects for LINQ to SQL. Each mapped
 * property setter runs the same steps in order: return if the value is unchanged, call a partial
 * Changing hook, raise PropertyChanging, store the field, raise PropertyChanged, then call a
 * partial Changed hook. Three association properties link a column to a SysType, a SysObject and a
 * SysIndexColumn. Assigning one of them copies that entity's key values straight into the matching
 * key fields. ObjectID and ColumnID together form the primary key. ObjectID is also written by two
 * of the three associations, so whichever of those is assigned last decides its value.
 */
namespace DradeTec
{
	using System.Data.Linq;
	using System.Data.Linq.Mapping;
	using System;
	using System.Collections.Generic;
	using System.Linq.Expressions;
	using System.ComponentModel;
	
	
	[global::System.Data.Linq.Mapping.TableAttribute(Name="sys.columns")]
	internal partial class SysColumn : INotifyPropertyChanging, INotifyPropertyChanged
	{
		
		/// <summary>
		/// Holds the object half of the two-part primary key. Besides its own setter, the SysObject
		/// and SysIndexColumn association setters overwrite it directly.
		/// </summary>
		private int _object_id;
		
		private string _name;
		
		/// <summary>
		/// Second half of the primary key. The SysIndexColumn setter also writes it without going
		/// through ColumnID.
		/// </summary>
		private int _column_id;
		
		/// <summary>
		/// Together with _user_type_id this forms the composite foreign key matched against
		/// SysType. The SysType setter copies both from the assigned type, or resets both to zero
		/// when given null.
		/// </summary>
		private byte _system_type_id;
		
		private int _user_type_id;
		
		/// <summary>
		/// Stored as a 16-bit short to match the SmallInt column, so it can only hold values from
		/// -32768 to 32767.
		/// </summary>
		private short _max_length;
		
		private byte _precision;
		
		private byte _scale;
		
		private string _CollationName;
		
		/// <summary>
		/// Nullable because the mapped column is plain Bit without NOT NULL, so null, false and
		/// true are three distinct states here.
		/// </summary>
		private System.Nullable<bool> _is_nullable;
		
		private bool _IsAnsiPadded;
		
		private bool _IsRowguidcol;
		
		private bool _is_identity;
		
		private bool _is_computed;
		
		private bool _IsFilestream;
		
		private System.Nullable<bool> _IsReplicated;
		
		private System.Nullable<bool> _IsNonSqlSubscribed;
		
		private System.Nullable<bool> _IsMergePublished;
		
		private System.Nullable<bool> _IsDtsReplicated;
		
		private bool _IsXmlDocument;
		
		private int _XmlCollectionID;
		
		private int _DefaultObjectID;
		
		private int _RuleObjectID;
		
		/// <summary>
		/// Each EntityRef holds the related entity and tracks whether it has been loaded or
		/// assigned. The association setters read HasLoadedOrAssignedValue to let a first
		/// assignment through even when the value matches.
		/// </summary>
		private EntityRef<SysType> _sys_type;
		
		private EntityRef<SysObject> _SysObject;
		
		private EntityRef<SysIndexColumn> _SysIndexColumn;

		#region Extensibility Method Definitions
		/// <summary>
		/// Partial hooks that another part of this partial class may implement; where none is
		/// implemented, each call does nothing. The Changing variants receive the new value before
		/// it is stored, and the Changed variants run after PropertyChanged has been raised.
		/// </summary>
		partial void OnCreated();
		partial void OnObjectIDChanging(int value);
		partial void OnObjectIDChanged();
		partial void OnNameChanging(string value);
		partial void OnNameChanged();
		partial void OnColumnIDChanging(int value);
		partial void OnColumnIDChanged();
		partial void OnSystemTypeIDChanging(byte value);
		partial void OnSystemTypeIDChanged();
		partial void OnUserTypeIDChanging(int value);
		partial void OnUserTypeIDChanged();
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
		partial void OnIsAnsiPaddedChanging(bool value);
		partial void OnIsAnsiPaddedChanged();
		partial void OnIsRowguidcolChanging(bool value);
		partial void OnIsRowguidcolChanged();
		partial void OnIsIdentityChanging(bool value);
		partial void OnIsIdentityChanged();
		partial void OnIsComputedChanging(bool value);
		partial void OnIsComputedChanged();
		partial void OnIsFilestreamChanging(bool value);
		partial void OnIsFilestreamChanged();
		partial void OnIsReplicatedChanging(System.Nullable<bool> value);
		partial void OnIsReplicatedChanged();
		partial void OnIsNonSqlSubscribedChanging(System.Nullable<bool> value);
		partial void OnIsNonSqlSubscribedChanged();
		partial void OnIsMergePublishedChanging(System.Nullable<bool> value);
		partial void OnIsMergePublishedChanged();
		partial void OnIsDtsReplicatedChanging(System.Nullable<bool> value);
		partial void OnIsDtsReplicatedChanged();
		partial void OnIsXmlDocumentChanging(bool value);
		partial void OnIsXmlDocumentChanged();
		partial void OnXmlCollectionIDChanging(int value);
		partial void OnXmlCollectionIDChanged();
		partial void OnDefaultObjectIDChanging(int value);
		partial void OnDefaultObjectIDChanged();
		partial void OnRuleObjectIDChanging(int value);
		partial void OnRuleObjectIDChanged();
		#endregion

        /// <summary>
        /// Starts all three associations as empty EntityRef values, so none counts as loaded or
        /// assigned, then lets OnCreated finish initialization.
        /// </summary>
        public SysColumn()
		{
			this._sys_type = default(EntityRef<SysType>);
			this._SysObject = default(EntityRef<SysObject>);
			this._SysIndexColumn = default(EntityRef<SysIndexColumn>);
			OnCreated();
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="object_id", Storage="_object_id", DbType="Int NOT NULL", IsPrimaryKey=true)]
		public int ObjectID
		{
			get
			{
				return this._object_id;
			}
			set
			{
				// Assigning the same number again raises no events and skips both hooks.
				if ((this._object_id != value))
				{
					// The hook runs before the field changes, so an implementation can still read
					// the old value through ObjectID.
					this.OnObjectIDChanging(value);
					// Fires while the old value is still stored, so listeners such as LINQ to SQL
					// change tracking can see the state before the change; moving it after the
					// assignment would hide that state.
					this.SendPropertyChanging();
					this._object_id = value;
					this.SendPropertyChanged("ObjectID");
					this.OnObjectIDChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="name", Storage="_name", DbType="NVarChar(128)")]
		public string Name
		{
			get
			{
				return this._name;
			}
			set
			{
				// String != compares contents rather than references, so an equal string held in a
				// different instance counts as no change.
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
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="column_id", Storage="_column_id", DbType="Int NOT NULL", IsPrimaryKey=true)]
		public int ColumnID
		{
			get
			{
				return this._column_id;
			}
			set
			{
				if ((this._column_id != value))
				{
					this.OnColumnIDChanging(value);
					this.SendPropertyChanging();
					this._column_id = value;
					this.SendPropertyChanged("ColumnID");
					this.OnColumnIDChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="system_type_id", Storage="_system_type_id", DbType="TinyInt NOT NULL")]
		public byte SystemTypeID
		{
			get
			{
				return this._system_type_id;
			}
			set
			{
				// Writing this key does not change the SysType entity held in _sys_type.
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
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="user_type_id", Storage="_user_type_id", DbType="Int NOT NULL")]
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
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="is_nullable", Storage="_is_nullable", DbType="Bit")]
		public System.Nullable<bool> IsNullable
		{
			get
			{
				return this._is_nullable;
			}
			set
			{
				// Nullable<bool> != treats null as a value of its own. Going from null to false
				// counts as a change and fires both events, while null to null does not.
				if ((this._is_nullable != value))
				{
					this.OnIsNullableChanging(value);
					this.SendPropertyChanging();
					this._is_nullable = value;
					this.SendPropertyChanged("IsNullable");
					this.OnIsNullableChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="is_ansi_padded", Storage="_IsAnsiPadded", DbType="Bit NOT NULL")]
		public bool IsAnsiPadded
		{
			get
			{
				return this._IsAnsiPadded;
			}
			set
			{
				if ((this._IsAnsiPadded != value))
				{
					this.OnIsAnsiPaddedChanging(value);
					this.SendPropertyChanging();
					this._IsAnsiPadded = value;
					this.SendPropertyChanged("IsAnsiPadded");
					this.OnIsAnsiPaddedChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="is_rowguidcol", Storage="_IsRowguidcol", DbType="Bit NOT NULL")]
		public bool IsRowguidcol
		{
			get
			{
				return this._IsRowguidcol;
			}
			set
			{
				if ((this._IsRowguidcol != value))
				{
					this.OnIsRowguidcolChanging(value);
					this.SendPropertyChanging();
					this._IsRowguidcol = value;
					this.SendPropertyChanged("IsRowguidcol");
					this.OnIsRowguidcolChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="is_identity", Storage="_is_identity", DbType="Bit NOT NULL")]
		public bool IsIdentity
		{
			get
			{
				return this._is_identity;
			}
			set
			{
				if ((this._is_identity != value))
				{
					this.OnIsIdentityChanging(value);
					this.SendPropertyChanging();
					this._is_identity = value;
					this.SendPropertyChanged("IsIdentity");
					this.OnIsIdentityChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="is_computed", Storage="_is_computed", DbType="Bit NOT NULL")]
		public bool IsComputed
		{
			get
			{
				return this._is_computed;
			}
			set
			{
				if ((this._is_computed != value))
				{
					this.OnIsComputedChanging(value);
					this.SendPropertyChanging();
					this._is_computed = value;
					this.SendPropertyChanged("IsComputed");
					this.OnIsComputedChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="is_filestream", Storage="_IsFilestream", DbType="Bit NOT NULL")]
		public bool IsFilestream
		{
			get
			{
				return this._IsFilestream;
			}
			set
			{
				if ((this._IsFilestream != value))
				{
					this.OnIsFilestreamChanging(value);
					this.SendPropertyChanging();
					this._IsFilestream = value;
					this.SendPropertyChanged("IsFilestream");
					this.OnIsFilestreamChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="is_replicated", Storage="_IsReplicated", DbType="Bit")]
		public System.Nullable<bool> IsReplicated
		{
			get
			{
				return this._IsReplicated;
			}
			set
			{
				if ((this._IsReplicated != value))
				{
					this.OnIsReplicatedChanging(value);
					this.SendPropertyChanging();
					this._IsReplicated = value;
					this.SendPropertyChanged("IsReplicated");
					this.OnIsReplicatedChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="is_non_sql_subscribed", Storage="_IsNonSqlSubscribed", DbType="Bit")]
		public System.Nullable<bool> IsNonSqlSubscribed
		{
			get
			{
				return this._IsNonSqlSubscribed;
			}
			set
			{
				if ((this._IsNonSqlSubscribed != value))
				{
					this.OnIsNonSqlSubscribedChanging(value);
					this.SendPropertyChanging();
					this._IsNonSqlSubscribed = value;
					this.SendPropertyChanged("IsNonSqlSubscribed");
					this.OnIsNonSqlSubscribedChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="is_merge_published", Storage="_IsMergePublished", DbType="Bit")]
		public System.Nullable<bool> IsMergePublished
		{
			get
			{
				return this._IsMergePublished;
			}
			set
			{
				if ((this._IsMergePublished != value))
				{
					this.OnIsMergePublishedChanging(value);
					this.SendPropertyChanging();
					this._IsMergePublished = value;
					this.SendPropertyChanged("IsMergePublished");
					this.OnIsMergePublishedChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="is_dts_replicated", Storage="_IsDtsReplicated", DbType="Bit")]
		public System.Nullable<bool> IsDtsReplicated
		{
			get
			{
				return this._IsDtsReplicated;
			}
			set
			{
				if ((this._IsDtsReplicated != value))
				{
					this.OnIsDtsReplicatedChanging(value);
					this.SendPropertyChanging();
					this._IsDtsReplicated = value;
					this.SendPropertyChanged("IsDtsReplicated");
					this.OnIsDtsReplicatedChanged();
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
					this.OnIsXmlDocumentChanging(value);
					this.SendPropertyChanging();
					this._IsXmlDocument = value;
					this.SendPropertyChanged("IsXmlDocument");
					this.OnIsXmlDocumentChanged();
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
					this.OnXmlCollectionIDChanging(value);
					this.SendPropertyChanging();
					this._XmlCollectionID = value;
					this.SendPropertyChanged("XmlCollectionID");
					this.OnXmlCollectionIDChanged();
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

        /// <summary>
        /// Links the column to its type through the composite key (SystemTypeID, UserTypeID), and
        /// both parts must match on the SysType side.
        /// </summary>
        [global::System.Data.Linq.Mapping.AssociationAttribute(Name="SysType_SysColumn", Storage="_sys_type", ThisKey="SystemTypeID,UserTypeID", OtherKey="SystemTypeID,UserTypeID", IsForeignKey=true)]
		public SysType SysType
		{
			get
			{
				return this._sys_type.Entity;
			}
			set
			{
				// Captures the current entity before anything changes, so the column can later be
				// detached from it.
				SysType previousValue = this._sys_type.Entity;
				// Proceeds when the entity differs, or when nothing was ever loaded or assigned.
				// This means an initial assignment of null is still recorded in the EntityRef.
				if (((previousValue != value) 
							|| (this._sys_type.HasLoadedOrAssignedValue == false)))
				{
					// Only the general PropertyChanging event fires here; association setters call
					// none of the per-property Changing or Changed hooks.
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						// Clearing the reference before removing this column from the old type's
						// SysColumns handles re-entry. A call back into this setter with null then
						// finds previousValue and value both null and the EntityRef already
						// assigned, so it exits without acting.
						this._sys_type.Entity = null;
						previousValue.SysColumns.Remove(this);
					}
					this._sys_type.Entity = value;
					if ((value != null))
					{
						// Adds this column to the new type's SysColumns so both sides agree, then
						// copies the key. For a type with SystemTypeID 10 and UserTypeID 20, the
						// two fields become 10 and 20.
						value.SysColumns.Add(this);
						// The key fields are written directly, bypassing their setters. No
						// PropertyChanged is raised for SystemTypeID or UserTypeID, and their
						// hooks do not run.
						this._system_type_id = value.SystemTypeID;
						this._user_type_id = value.UserTypeID;
					}
					else
					{
						// With no type assigned, both key parts fall back to 0.
						this._system_type_id = default(byte);
						this._user_type_id = default(int);
					}
					this.SendPropertyChanged("SysType");
				}
			}
		}
		
		/// <summary>
		/// Links on ObjectID alone. The SysObject side holds a single SysColumns reference rather
		/// than a collection, so this setter assigns and clears that reference instead of adding or
		/// removing.
		/// </summary>
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="SysObject_SysColumn", Storage="_SysObject", ThisKey="ObjectID", OtherKey="ObjectID", IsForeignKey=true)]
		public SysObject SysObject
		{
			get
			{
				return this._SysObject.Entity;
			}
			set
			{
				SysObject previousValue = this._SysObject.Entity;
				if (((previousValue != value) 
							|| (this._SysObject.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						// Cleared first for the same re-entry reason as in the SysType setter,
						// then the old object's back-reference is emptied.
						this._SysObject.Entity = null;
						previousValue.SysColumns = null;
					}
					this._SysObject.Entity = value;
					if ((value != null))
					{
						// Points the new object's SysColumns at this column, replacing any column
						// it referenced before, and copies its ObjectID into the key. A null value
						// resets ObjectID to 0.
						value.SysColumns = this;
						this._object_id = value.ObjectID;
					}
					else
					{
						this._object_id = default(int);
					}
					this.SendPropertyChanged("SysObject");
				}
			}
		}
		
		/// <summary>
		/// Matches on both halves of the primary key, ObjectID and ColumnID, so assigning it
		/// rewrites the whole key of this column.
		/// </summary>
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="SysIndexColumn_SysColumn", Storage="_SysIndexColumn", ThisKey="ObjectID,ColumnID", OtherKey="ObjectID,ColumnID", IsForeignKey=true)]
		public SysIndexColumn SysIndexColumn
		{
			get
			{
				return this._SysIndexColumn.Entity;
			}
			set
			{
				SysIndexColumn previousValue = this._SysIndexColumn.Entity;
				if (((previousValue != value) 
							|| (this._SysIndexColumn.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						this._SysIndexColumn.Entity = null;
						previousValue.SysColumns = null;
					}
					this._SysIndexColumn.Entity = value;
					if ((value != null))
					{
						// Copies both key parts. Assigning an index column with ObjectID 5 and
						// ColumnID 3 leaves this column keyed (5, 3), replacing any ObjectID set
						// earlier through SysObject.
						value.SysColumns = this;
						this._object_id = value.ObjectID;
						this._column_id = value.ColumnID;
					}
					else
					{
						// Without an index column both key parts become 0, which also clears any
						// ObjectID that SysObject had set.
						this._object_id = default(int);
						this._column_id = default(int);
					}
					this.SendPropertyChanged("SysIndexColumn");
				}
			}
		}

		#region INotifyPropertyChanging Members
		public event PropertyChangingEventHandler PropertyChanging;
        /// <summary>
        /// One static args instance with an empty property name is shared by every SysColumn and
        /// every change. PropertyChanging handlers therefore learn that something is about to
        /// change, but not which property.
        /// </summary>
        private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
        protected virtual void SendPropertyChanging()
		{
            // Skipped when no handler is attached.
            if ((this.PropertyChanging != null))
			{
                this.PropertyChanging(this, emptyChangingEventArgs);
			}
		}
		#endregion
		#region INotifyPropertyChanged Members
		public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Unlike the changing event, each call creates new args carrying the property name. For
        /// association changes that name is the association's, such as "SysType".
        /// </summary>
        protected virtual void SendPropertyChanged(String propertyName)
		{
            if ((this.PropertyChanged != null))
			{
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
        #endregion
    }
}
