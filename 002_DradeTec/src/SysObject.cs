/*
 * Maps rows of sys.objects to change-tracked LINQ to SQL objects and links each object to its
 * schema, to its indexes and to a single SysColumn. Column setters skip equal values and raise
 * PropertyChanging before and PropertyChanged after each write. The SysSchema reference is the
 * foreign key: setting it adds this object to the schema's SysObjects set and copies SchemaID,
 * while the SysIndexes set calls each index's SysObject setter on add and remove, which in turn
 * copies ObjectID into the index.
 */
using System;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Data;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.ComponentModel;

namespace DradeTec
{
	[Table(Name = "sys.objects")]
	internal class SysObject : INotifyPropertyChanging, INotifyPropertyChanged
	{
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);

		private string _name;

		private int _object_id;

		private System.Nullable<int> _principal_id;

		private int _schema_id;

		private int _parent_object_id;

		private string _type;

		private string _type_desc;

		private System.DateTime _create_date;

		private System.DateTime _modify_date;

		private bool _is_ms_shipped;

		private bool _is_published;

		private bool _is_schema_published;

		private EntityRef<SysColumn> _SysColumns;

		private EntitySet<SysIndex> _SysIndexes;

		private EntityRef<SysSchema> _SysSchema;

		/// <summary>
		/// Only the SysIndexes set gets attach and detach callbacks; the two references start empty
		/// and read null until loaded or assigned.
		/// </summary>
		public SysObject()
		{
		this._SysColumns = default(EntityRef<SysColumn>);
		this._SysIndexes = new EntitySet<SysIndex>(new Action<SysIndex>(this.attach_SysIndexes), new Action<SysIndex>(this.detach_SysIndexes));
		this._SysSchema = default(EntityRef<SysSchema>);
		}
		
		/// <summary>
		/// CanBeNull = false marks the name as never null even though string allows it; the same
		/// holds for Type below.
		/// </summary>
		[Column(Name="name", Storage="_name", DbType="NVarChar(128) NOT NULL", CanBeNull=false)]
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
					this.SendPropertyChanging();
					this._name = value;
					this.SendPropertyChanged("Name");
				}
			}
		}
		
		/// <summary>
		/// ObjectID alone is the primary key, and it is the value SysIndex rows match on.
		/// </summary>
		[Column(Name="object_id", Storage="_object_id", DbType="Int NOT NULL", IsPrimaryKey=true)]
		public int ObjectID
		{
			get
			{
				return this._object_id;
			}
			set
			{
				if ((this._object_id != value))
				{
					this.SendPropertyChanging();
					this._object_id = value;
					this.SendPropertyChanged("ObjectID");
				}
			}
		}
		
		/// <summary>
		/// PrincipalID is nullable, and != treats null and 0 as different, so moving between them
		/// raises both events.
		/// </summary>
		[Column(Name="principal_id", Storage="_principal_id", DbType="Int")]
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
					this.SendPropertyChanging();
					this._principal_id = value;
					this.SendPropertyChanged("PrincipalID");
				}
			}
		}
		
		[Column(Name="schema_id", Storage="_schema_id", DbType="Int NOT NULL")]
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
					this.SendPropertyChanging();
					this._schema_id = value;
					this.SendPropertyChanged("SchemaID");
				}
			}
		}
		
		[Column(Name="parent_object_id", Storage="_parent_object_id", DbType="Int NOT NULL")]
		public int ParentObjectID
		{
			get
			{
				return this._parent_object_id;
			}
			set
			{
				if ((this._parent_object_id != value))
				{
					this.SendPropertyChanging();
					this._parent_object_id = value;
					this.SendPropertyChanged("ParentObjectID");
				}
			}
		}
		
		[Column(Name="type", Storage="_type", DbType="Char(2) NOT NULL", CanBeNull=false)]
		public string Type
		{
			get
			{
				return this._type;
			}
			set
			{
				if ((this._type != value))
				{
					this.SendPropertyChanging();
					this._type = value;
					this.SendPropertyChanged("Type");
				}
			}
		}
		
		[Column(Name="type_desc", Storage="_type_desc", DbType="NVarChar(60)")]
		public string TypeDesc
		{
			get
			{
				return this._type_desc;
			}
			set
			{
				if ((this._type_desc != value))
				{
					this.SendPropertyChanging();
					this._type_desc = value;
					this.SendPropertyChanged("TypeDesc");
				}
			}
		}
		
		/// <summary>
		/// DateTime inequality compares ticks only, so two values that differ just in Kind count as
		/// equal and raise no events.
		/// </summary>
		[Column(Name="create_date", Storage="_create_date", DbType="DateTime NOT NULL")]
		public System.DateTime CreateDate
		{
			get
			{
				return this._create_date;
			}
			set
			{
				if ((this._create_date != value))
				{
					this.SendPropertyChanging();
					this._create_date = value;
					this.SendPropertyChanged("CreateDate");
				}
			}
		}
		
		[Column(Name="modify_date", Storage="_modify_date", DbType="DateTime NOT NULL")]
		public System.DateTime ModifyDate
		{
			get
			{
				return this._modify_date;
			}
			set
			{
				if ((this._modify_date != value))
				{
					this.SendPropertyChanging();
					this._modify_date = value;
					this.SendPropertyChanged("ModifyDate");
				}
			}
		}
		
		[Column(Name="is_ms_shipped", Storage="_is_ms_shipped", DbType="Bit NOT NULL")]
		public bool IsMsShipped
		{
			get
			{
				return this._is_ms_shipped;
			}
			set
			{
				if ((this._is_ms_shipped != value))
				{
					this.SendPropertyChanging();
					this._is_ms_shipped = value;
					this.SendPropertyChanged("IsMsShipped");
				}
			}
		}
		
		[Column(Name="is_published", Storage="_is_published", DbType="Bit NOT NULL")]
		public bool IsPublished
		{
			get
			{
				return this._is_published;
			}
			set
			{
				if ((this._is_published != value))
				{
					this.SendPropertyChanging();
					this._is_published = value;
					this.SendPropertyChanged("IsPublished");
				}
			}
		}
		
		[Column(Name="is_schema_published", Storage="_is_schema_published", DbType="Bit NOT NULL")]
		public bool IsSchemaPublished
		{
			get
			{
				return this._is_schema_published;
			}
			set
			{
				if ((this._is_schema_published != value))
				{
					this.SendPropertyChanging();
					this._is_schema_published = value;
					this.SendPropertyChanged("IsSchemaPublished");
				}
			}
		}
		
		/// <summary>
		/// Matched on ObjectID alone, marked unique and not a foreign key, so the setter links one
		/// SysColumn through its SysObject property and does not change this object's keys.
		/// </summary>
		[Association(Name="SysObject_SysColumn", Storage="_SysColumns", ThisKey="ObjectID", OtherKey="ObjectID", IsUnique=true, IsForeignKey=false)]
		public SysColumn SysColumns
		{
			get
			{
				return this._SysColumns.Entity;
			}
			set
			{
				SysColumn previousValue = this._SysColumns.Entity;
				// Forces the first assignment through when the reference was never loaded or
				// assigned, even if old and new are both null.
				if (((previousValue != value)
							|| (this._SysColumns.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						// This side is emptied before the old column's SysObject is cleared, so at
						// that moment this object no longer refers to it.
						this._SysColumns.Entity = null;
						previousValue.SysObject = null;
					}
					this._SysColumns.Entity = value;
					if ((value != null))
					{
						value.SysObject = this;
					}
					this.SendPropertyChanged("SysColumns");
				}
			}
		}
		
		/// <summary>
		/// Holds the indexes whose ObjectID matches this one; assigning a collection goes through
		/// Assign, so the existing set keeps its identity and callbacks.
		/// </summary>
		[Association(Name="SysObject_SysIndex", Storage="_SysIndexes", ThisKey="ObjectID", OtherKey="ObjectID")]
		public EntitySet<SysIndex> SysIndexes
		{
			get
			{
				return this._SysIndexes;
			}
			set
			{
				this._SysIndexes.Assign(value);
			}
		}
		
		/// <summary>
		/// Foreign key on SchemaID; the setter adds or removes this object in the schema's
		/// SysObjects set and keeps SchemaID equal to the schema's.
		/// </summary>
		[Association(Name="SysSchema_SysObject", Storage="_SysSchema", ThisKey="SchemaID", OtherKey="SchemaID", IsForeignKey=true)]
		public SysSchema SysSchema
		{
			get
			{
				return this._SysSchema.Entity;
			}
			set
			{
				SysSchema previousValue = this._SysSchema.Entity;
				if (((previousValue != value)
							|| (this._SysSchema.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						// The reference is emptied before this object leaves the old schema's
						// SysObjects set, so during that removal it already points nowhere.
						this._SysSchema.Entity = null;
						previousValue.SysObjects.Remove(this);
					}
					this._SysSchema.Entity = value;
					if ((value != null))
					{
						value.SysObjects.Add(this);
						// Copied into the field without a SchemaID event; a schema with SchemaID 5
						// sets it to 5, and clearing the schema sets it to 0.
						this._schema_id = value.SchemaID;
					}
					else
					{
						this._schema_id = default(int);
					}
					this.SendPropertyChanged("SysSchema");
				}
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
		
		protected virtual void SendPropertyChanged(String propertyName)
		{
			if ((this.PropertyChanged != null))
			{
				this.PropertyChanged(this, new global::System.ComponentModel.PropertyChangedEventArgs(propertyName));
			}
		}
		
		/// <summary>
		/// Runs when an index joins SysIndexes; the index's SysObject setter then copies this
		/// ObjectID into it, so an index added to object 42 gets ObjectID 42.
		/// </summary>
		private void attach_SysIndexes(SysIndex entity)
		{
			this.SendPropertyChanging();
			entity.SysObject = this;
		}
		
		/// <summary>
		/// Runs when an index leaves SysIndexes; clearing the index's SysObject resets its ObjectID
		/// to 0.
		/// </summary>
		private void detach_SysIndexes(SysIndex entity)
		{
			this.SendPropertyChanging();
			entity.SysObject = null;
		}
	}
}
