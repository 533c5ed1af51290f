/*
 * Maps rows of the sys.foreign_keys catalog view to SysForeignKey objects for LINQ to SQL, with
 * one property per view column and no associations to other entities. Each setter runs the same
 * sequence: return if the value is unchanged, call the partial Changing hook with the new value,
 * raise PropertyChanging, store, raise PropertyChanged with the property name, then call the
 * partial Changed hook. The primary key is the combination of ObjectID, ParentObjectID and
 * ReferencedObjectID, and the last of these is nullable.
 */
namespace DradeTec
{
	using System.Data.Linq;
	using System.Data.Linq.Mapping;
	using System.Data;
	using System.Linq.Expressions;
	using System.ComponentModel;
	using System;

	[Table(Name="sys.foreign_keys")]
	internal partial class SysForeignKey : INotifyPropertyChanging, INotifyPropertyChanged
	{
		
		/// <summary>
		/// Mapped with CanBeNull=false, which declares that the column holds no nulls to LINQ to
		/// SQL. The property setter itself does not reject null.
		/// </summary>
		private string _Name;
		
		private int _ObjectID;
		
		/// <summary>
		/// Nullable fields mirror columns mapped without NOT NULL. Their setters treat null as a
		/// distinct value, so changing from null to 0 counts as a change and raises both events.
		/// </summary>
		private System.Nullable<int> _PrincipalID;
		
		private int _SchemaID;
		
		private int _ParentObjectID;
		
		/// <summary>
		/// Backs a Char(2) column. The setter checks no length, so the two-character limit exists
		/// only in the column mapping.
		/// </summary>
		private string _Type;
		
		private string _TypeDesc;
		
		/// <summary>
		/// The DateTime setters compare with !=, which compares ticks and ignores Kind. Two values
		/// with the same ticks but different Kind therefore count as equal and raise nothing.
		/// </summary>
		private System.DateTime _CreateDate;
		
		private System.DateTime _ModifyDate;
		
		private bool _IsMsShipped;
		
		private bool _IsPublished;
		
		private bool _IsSchemaPublished;
		
		private System.Nullable<int> _ReferencedObjectID;
		
		private System.Nullable<int> _KeyIndexID;
		
		private bool _IsDisabled;
		
		private bool _IsNotForReplication;
		
		private bool _IsNotTrusted;
		
		/// <summary>
		/// Each referential action is held twice, as a nullable byte code and as separate text. No
		/// setter updates one from the other, so each must be assigned on its own.
		/// </summary>
		private System.Nullable<byte> _DeleteReferentialAction;
		
		private string _DeleteReferentialActionDesc;
		
		private System.Nullable<byte> _UpdateReferentialAction;
		
		private string _UpdateReferentialActionDesc;

		private bool _IsSystemNamed;

		#region Extensibility Method Definitions
		/// <summary>
		/// Partial hooks that another part of this partial class may implement; without an
		/// implementation each call does nothing. Changing hooks see the incoming value while the
		/// old one is still stored.
		/// </summary>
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
		partial void OnReferencedObjectIDChanging(System.Nullable<int> value);
		partial void OnReferencedObjectIDChanged();
		partial void OnKeyIndexIDChanging(System.Nullable<int> value);
		partial void OnKeyIndexIDChanged();
		partial void OnIsDisabledChanging(bool value);
		partial void OnIsDisabledChanged();
		partial void OnIsNotForReplicationChanging(bool value);
		partial void OnIsNotForReplicationChanged();
		partial void OnIsNotTrustedChanging(bool value);
		partial void OnIsNotTrustedChanged();
		partial void OnDeleteReferentialActionChanging(System.Nullable<byte> value);
		partial void OnDeleteReferentialActionChanged();
		partial void OnDeleteReferentialActionDescChanging(string value);
		partial void OnDeleteReferentialActionDescChanged();
		partial void OnUpdateReferentialActionChanging(System.Nullable<byte> value);
		partial void OnUpdateReferentialActionChanged();
		partial void OnUpdateReferentialActionDescChanging(string value);
		partial void OnUpdateReferentialActionDescChanged();
		partial void OnIsSystemNamedChanging(bool value);
		partial void OnIsSystemNamedChanged();
		#endregion

        /// <summary>
        /// There are no associations to initialize, so the constructor only calls OnCreated.
        /// </summary>
        public SysForeignKey()
		{
			OnCreated();
		}
		
		[Column(Name="name", Storage="_Name", DbType="NVarChar(128) NOT NULL", CanBeNull=false)]
		public string Name
		{
			get
			{
				return this._Name;
			}
			set
			{
				// Strings compare by content, so assigning an equal name skips both hooks and both
				// events.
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
		
		/// <summary>
		/// First of the three key members. Changing it changes the identity LINQ to SQL uses for
		/// this row.
		/// </summary>
		[Column(Name="object_id", Storage="_ObjectID", DbType="Int NOT NULL", IsPrimaryKey=true)]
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
					// Raised before the store so that listeners can still observe the old key
					// value.
					this.SendPropertyChanging();
					this._ObjectID = value;
					this.SendPropertyChanged("ObjectID");
					this.OnObjectIDChanged();
				}
			}
		}
		
		[Column(Name="principal_id", Storage="_PrincipalID", DbType="Int")]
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
		
		[Column(Name="schema_id", Storage="_SchemaID", DbType="Int NOT NULL")]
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
		
		/// <summary>
		/// Second of the three key members, mapped as a plain int.
		/// </summary>
		[Column(Name="parent_object_id", Storage="_ParentObjectID", DbType="Int NOT NULL", IsPrimaryKey=true)]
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
					this.SendPropertyChanging();
					this._ParentObjectID = value;
					this.SendPropertyChanged("ParentObjectID");
					this.OnParentObjectIDChanged();
				}
			}
		}
		
		[Column(Name="type", Storage="_Type", DbType="Char(2) NOT NULL", CanBeNull=false)]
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
					this.SendPropertyChanging();
					this._Type = value;
					this.SendPropertyChanged("Type");
					this.OnTypeChanged();
				}
			}
		}
		
		[Column(Name="type_desc", Storage="_TypeDesc", DbType="NVarChar(60)")]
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
					this.SendPropertyChanging();
					this._TypeDesc = value;
					this.SendPropertyChanged("TypeDesc");
					this.OnTypeDescChanged();
				}
			}
		}
		
		[Column(Name="create_date", Storage="_CreateDate", DbType="DateTime NOT NULL")]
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
					this.SendPropertyChanging();
					this._CreateDate = value;
					this.SendPropertyChanged("CreateDate");
					this.OnCreateDateChanged();
				}
			}
		}
		
		[Column(Name="modify_date", Storage="_ModifyDate", DbType="DateTime NOT NULL")]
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
					this.SendPropertyChanging();
					this._ModifyDate = value;
					this.SendPropertyChanged("ModifyDate");
					this.OnModifyDateChanged();
				}
			}
		}
		
		[Column(Name="is_ms_shipped", Storage="_IsMsShipped", DbType="Bit NOT NULL")]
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
					this.SendPropertyChanging();
					this._IsMsShipped = value;
					this.SendPropertyChanged("IsMsShipped");
					this.OnIsMsShippedChanged();
				}
			}
		}
		
		[Column(Name="is_published", Storage="_IsPublished", DbType="Bit NOT NULL")]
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
					this.SendPropertyChanging();
					this._IsPublished = value;
					this.SendPropertyChanged("IsPublished");
					this.OnIsPublishedChanged();
				}
			}
		}
		
		[Column(Name="is_schema_published", Storage="_IsSchemaPublished", DbType="Bit NOT NULL")]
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
					this.SendPropertyChanging();
					this._IsSchemaPublished = value;
					this.SendPropertyChanged("IsSchemaPublished");
					this.OnIsSchemaPublishedChanged();
				}
			}
		}
		
		/// <summary>
		/// Third key member. It is Nullable&lt;int&gt;, while the other two key members are plain
		/// int.
		/// </summary>
		[Column(Name="referenced_object_id", Storage="_ReferencedObjectID", DbType="Int", IsPrimaryKey=true)]
		public System.Nullable<int> ReferencedObjectID
		{
			get
			{
				return this._ReferencedObjectID;
			}
			set
			{
				// Lifted != on int? means null to 5 and 5 to null are changes, while null to null
				// is not.
				if ((this._ReferencedObjectID != value))
				{
					this.OnReferencedObjectIDChanging(value);
					this.SendPropertyChanging();
					this._ReferencedObjectID = value;
					this.SendPropertyChanged("ReferencedObjectID");
					this.OnReferencedObjectIDChanged();
				}
			}
		}
		
		[Column(Name="key_index_id", Storage="_KeyIndexID", DbType="Int")]
		public System.Nullable<int> KeyIndexID
		{
			get
			{
				return this._KeyIndexID;
			}
			set
			{
				if ((this._KeyIndexID != value))
				{
					this.OnKeyIndexIDChanging(value);
					this.SendPropertyChanging();
					this._KeyIndexID = value;
					this.SendPropertyChanged("KeyIndexID");
					this.OnKeyIndexIDChanged();
				}
			}
		}
		
		[Column(Name="is_disabled", Storage="_IsDisabled", DbType="Bit NOT NULL")]
		public bool IsDisabled
		{
			get
			{
				return this._IsDisabled;
			}
			set
			{
				if ((this._IsDisabled != value))
				{
					this.OnIsDisabledChanging(value);
					this.SendPropertyChanging();
					this._IsDisabled = value;
					this.SendPropertyChanged("IsDisabled");
					this.OnIsDisabledChanged();
				}
			}
		}
		
		[Column(Name="is_not_for_replication", Storage="_IsNotForReplication", DbType="Bit NOT NULL")]
		public bool IsNotForReplication
		{
			get
			{
				return this._IsNotForReplication;
			}
			set
			{
				if ((this._IsNotForReplication != value))
				{
					this.OnIsNotForReplicationChanging(value);
					this.SendPropertyChanging();
					this._IsNotForReplication = value;
					this.SendPropertyChanged("IsNotForReplication");
					this.OnIsNotForReplicationChanged();
				}
			}
		}
		
		[Column(Name="is_not_trusted", Storage="_IsNotTrusted", DbType="Bit NOT NULL")]
		public bool IsNotTrusted
		{
			get
			{
				return this._IsNotTrusted;
			}
			set
			{
				if ((this._IsNotTrusted != value))
				{
					this.OnIsNotTrustedChanging(value);
					this.SendPropertyChanging();
					this._IsNotTrusted = value;
					this.SendPropertyChanged("IsNotTrusted");
					this.OnIsNotTrustedChanged();
				}
			}
		}
		
		[Column(Name="delete_referential_action", Storage="_DeleteReferentialAction", DbType="TinyInt")]
		public System.Nullable<byte> DeleteReferentialAction
		{
			get
			{
				return this._DeleteReferentialAction;
			}
			set
			{
				// The byte code is compared alone; DeleteReferentialActionDesc keeps its text
				// whatever value is stored here.
				if ((this._DeleteReferentialAction != value))
				{
					this.OnDeleteReferentialActionChanging(value);
					this.SendPropertyChanging();
					this._DeleteReferentialAction = value;
					this.SendPropertyChanged("DeleteReferentialAction");
					this.OnDeleteReferentialActionChanged();
				}
			}
		}
		
		[Column(Name="delete_referential_action_desc", Storage="_DeleteReferentialActionDesc", DbType="NVarChar(60)")]
		public string DeleteReferentialActionDesc
		{
			get
			{
				return this._DeleteReferentialActionDesc;
			}
			set
			{
				if ((this._DeleteReferentialActionDesc != value))
				{
					this.OnDeleteReferentialActionDescChanging(value);
					this.SendPropertyChanging();
					this._DeleteReferentialActionDesc = value;
					this.SendPropertyChanged("DeleteReferentialActionDesc");
					this.OnDeleteReferentialActionDescChanged();
				}
			}
		}
		
		[Column(Name="update_referential_action", Storage="_UpdateReferentialAction", DbType="TinyInt")]
		public System.Nullable<byte> UpdateReferentialAction
		{
			get
			{
				return this._UpdateReferentialAction;
			}
			set
			{
				if ((this._UpdateReferentialAction != value))
				{
					this.OnUpdateReferentialActionChanging(value);
					this.SendPropertyChanging();
					this._UpdateReferentialAction = value;
					this.SendPropertyChanged("UpdateReferentialAction");
					this.OnUpdateReferentialActionChanged();
				}
			}
		}
		
		[Column(Name="update_referential_action_desc", Storage="_UpdateReferentialActionDesc", DbType="NVarChar(60)")]
		public string UpdateReferentialActionDesc
		{
			get
			{
				return this._UpdateReferentialActionDesc;
			}
			set
			{
				if ((this._UpdateReferentialActionDesc != value))
				{
					this.OnUpdateReferentialActionDescChanging(value);
					this.SendPropertyChanging();
					this._UpdateReferentialActionDesc = value;
					this.SendPropertyChanged("UpdateReferentialActionDesc");
					this.OnUpdateReferentialActionDescChanged();
				}
			}
		}
		
		[Column(Name="is_system_named", Storage="_IsSystemNamed", DbType="Bit NOT NULL")]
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
					this.SendPropertyChanging();
					this._IsSystemNamed = value;
					this.SendPropertyChanged("IsSystemNamed");
					this.OnIsSystemNamedChanged();
				}
			}
		}
		/// <summary>
		/// The two events work as in SysColumn: PropertyChanging carries a shared args object with
		/// an empty name, and PropertyChanged carries the property name.
		/// </summary>
		public event PropertyChangingEventHandler PropertyChanging;
        /// <summary>
        /// A single static args object, shared by all instances, is reused for every
        /// PropertyChanging raise. Its property name is empty, so handlers cannot tell which
        /// property is changing.
        /// </summary>
        private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);

		/// <summary>
		/// Virtual, so a derived class can intercept the changing notification. Nothing is raised
		/// when no handler is attached.
		/// </summary>
		protected virtual void SendPropertyChanging()
		{
            if ((this.PropertyChanging != null))
			{
                this.PropertyChanging(this, emptyChangingEventArgs);
			}
		}
		
		public event PropertyChangedEventHandler PropertyChanged;
		
		/// <summary>
		/// Allocates new args on each call, holding the name passed by the setter, for example
		/// "IsDisabled".
		/// </summary>
		protected virtual void SendPropertyChanged(string propertyName)
		{
			if ((this.PropertyChanged != null))
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}
}
