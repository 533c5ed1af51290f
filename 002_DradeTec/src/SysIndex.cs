/*
 * Maps rows of sys.indexes to objects that LINQ to SQL can track through change events, and links
 * each index both to its owning SysObject and to its SysIndexColumn rows. Every column setter
 * skips equal values, raises PropertyChanging before writing the field and PropertyChanged with
 * the property name after. The two associations keep both ends in step: setting SysObject adds
 * this index to that object's SysIndexes set, and the SysIndexColumns set calls back into each
 * column's SysIndex setter when items are added or removed.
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
	[Table(Name = "sys.indexes")]
	internal class SysIndex : INotifyPropertyChanging, INotifyPropertyChanged
	{
		/// <summary>
		/// One shared argument object with an empty property name serves every PropertyChanging
		/// event, so listeners learn that something is about to change but not which property.
		/// </summary>
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);

		private int _ObjectID;

		private string _Name;

		private int _IndexID;

		private byte _Type;

		private string _TypeDesc;

		private System.Nullable<bool> _IsUnique;

		private int _DataSpaceID;

		private System.Nullable<bool> _IgnoreDupKey;

		private System.Nullable<bool> _IsPrimaryKey;

		private System.Nullable<bool> _IsUniqueConstraint;

		private byte _FillFactor;

		private System.Nullable<bool> _IsPadded;

		private System.Nullable<bool> _IsDisabled;

		private System.Nullable<bool> _IsHypothetical;

		private System.Nullable<bool> _AllowRowLocks;

		private System.Nullable<bool> _AllowPageLocks;

		private EntitySet<SysIndexColumn> _SysIndexColumns;

		private EntityRef<SysObject> _SysObject;

		/// <summary>
		/// The EntitySet is built with the attach and detach callbacks so that adding or removing a
		/// column in the set also sets or clears that column's SysIndex; the EntityRef starts
		/// empty, so SysObject reads null until loaded or assigned.
		/// </summary>
		public SysIndex()
		{
			this._SysIndexColumns = new EntitySet<SysIndexColumn>(new Action<SysIndexColumn>(this.attach_SysIndexColumns), new Action<SysIndexColumn>(this.detach_SysIndexColumns));
			this._SysObject = default(EntityRef<SysObject>);
		}

		/// <summary>
		/// ObjectID and IndexID together form the primary key, so a SysIndex is identified by the
		/// pair, not by either value alone.
		/// </summary>
		[Column(Name = "object_id", Storage = "_ObjectID", DbType = "Int NOT NULL", IsPrimaryKey = true)]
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
					this.SendPropertyChanging();
					this._ObjectID = value;
					this.SendPropertyChanged("ObjectID");
				}
			}
		}

		[Column(Name = "name", Storage = "_Name", DbType = "NVarChar(128)")]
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
					this.SendPropertyChanging();
					this._Name = value;
					this.SendPropertyChanged("Name");
				}
			}
		}

		[Column(Name = "index_id", Storage = "_IndexID", DbType = "Int NOT NULL", IsPrimaryKey = true)]
		public int IndexID
		{
			get
			{
				return this._IndexID;
			}
			set
			{
				if ((this._IndexID != value))
				{
					this.SendPropertyChanging();
					this._IndexID = value;
					this.SendPropertyChanged("IndexID");
				}
			}
		}

		[Column(Name = "type", Storage = "_Type", DbType = "TinyInt NOT NULL")]
		public byte Type
		{
			get
			{
				return this._Type;
			}
			set
			{
				if ((this._Type != value))
				{
					this.SendPropertyChanging();
					this._Type = value;
					this.SendPropertyChanged("Type");
				}
			}
		}

		[Column(Name = "type_desc", Storage = "_TypeDesc", DbType = "NVarChar(60)")]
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
					this.SendPropertyChanging();
					this._TypeDesc = value;
					this.SendPropertyChanged("TypeDesc");
				}
			}
		}

		/// <summary>
		/// For nullable bit columns the inequality check treats null and false as different, so
		/// going from null to false raises both events, while null to null raises none.
		/// </summary>
		[Column(Name = "is_unique", Storage = "_IsUnique", DbType = "Bit")]
		public System.Nullable<bool> IsUnique
		{
			get
			{
				return this._IsUnique;
			}
			set
			{
				if ((this._IsUnique != value))
				{
					this.SendPropertyChanging();
					this._IsUnique = value;
					this.SendPropertyChanged("IsUnique");
				}
			}
		}

		[Column(Name = "data_space_id", Storage = "_DataSpaceID", DbType = "Int NOT NULL")]
		public int DataSpaceID
		{
			get
			{
				return this._DataSpaceID;
			}
			set
			{
				if ((this._DataSpaceID != value))
				{
					this.SendPropertyChanging();
					this._DataSpaceID = value;
					this.SendPropertyChanged("DataSpaceID");
				}
			}
		}

		[Column(Name = "ignore_dup_key", Storage = "_IgnoreDupKey", DbType = "Bit")]
		public System.Nullable<bool> IgnoreDupKey
		{
			get
			{
				return this._IgnoreDupKey;
			}
			set
			{
				if ((this._IgnoreDupKey != value))
				{
					this.SendPropertyChanging();
					this._IgnoreDupKey = value;
					this.SendPropertyChanged("IgnoreDupKey");
				}
			}
		}

		[Column(Name = "is_primary_key", Storage = "_IsPrimaryKey", DbType = "Bit")]
		public System.Nullable<bool> IsPrimaryKey
		{
			get
			{
				return this._IsPrimaryKey;
			}
			set
			{
				if ((this._IsPrimaryKey != value))
				{
					this.SendPropertyChanging();
					this._IsPrimaryKey = value;
					this.SendPropertyChanged("IsPrimaryKey");
				}
			}
		}

		[Column(Name = "is_unique_constraint", Storage = "_IsUniqueConstraint", DbType = "Bit")]
		public System.Nullable<bool> IsUniqueConstraint
		{
			get
			{
				return this._IsUniqueConstraint;
			}
			set
			{
				if ((this._IsUniqueConstraint != value))
				{
					this.SendPropertyChanging();
					this._IsUniqueConstraint = value;
					this.SendPropertyChanged("IsUniqueConstraint");
				}
			}
		}

		/// <summary>
		/// FillFactor is a byte, so it holds 0 to 255.
		/// </summary>
		[Column(Name = "fill_factor", Storage = "_FillFactor", DbType = "TinyInt NOT NULL")]
		public byte FillFactor
		{
			get
			{
				return this._FillFactor;
			}
			set
			{
				if ((this._FillFactor != value))
				{
					this.SendPropertyChanging();
					this._FillFactor = value;
					this.SendPropertyChanged("FillFactor");
				}
			}
		}

		[Column(Name = "is_padded", Storage = "_IsPadded", DbType = "Bit")]
		public System.Nullable<bool> IsPadded
		{
			get
			{
				return this._IsPadded;
			}
			set
			{
				if ((this._IsPadded != value))
				{
					this.SendPropertyChanging();
					this._IsPadded = value;
					this.SendPropertyChanged("IsPadded");
				}
			}
		}

		[Column(Name = "is_disabled", Storage = "_IsDisabled", DbType = "Bit")]
		public System.Nullable<bool> IsDisabled
		{
			get
			{
				return this._IsDisabled;
			}
			set
			{
				if ((this._IsDisabled != value))
				{
					this.SendPropertyChanging();
					this._IsDisabled = value;
					this.SendPropertyChanged("IsDisabled");
				}
			}
		}

		[Column(Name = "is_hypothetical", Storage = "_IsHypothetical", DbType = "Bit")]
		public System.Nullable<bool> IsHypothetical
		{
			get
			{
				return this._IsHypothetical;
			}
			set
			{
				if ((this._IsHypothetical != value))
				{
					this.SendPropertyChanging();
					this._IsHypothetical = value;
					this.SendPropertyChanged("IsHypothetical");
				}
			}
		}

		[Column(Name = "allow_row_locks", Storage = "_AllowRowLocks", DbType = "Bit")]
		public System.Nullable<bool> AllowRowLocks
		{
			get
			{
				return this._AllowRowLocks;
			}
			set
			{
				if ((this._AllowRowLocks != value))
				{
					this.SendPropertyChanging();
					this._AllowRowLocks = value;
					this.SendPropertyChanged("AllowRowLocks");
				}
			}
		}

		[Column(Name = "allow_page_locks", Storage = "_AllowPageLocks", DbType = "Bit")]
		public System.Nullable<bool> AllowPageLocks
		{
			get
			{
				return this._AllowPageLocks;
			}
			set
			{
				if ((this._AllowPageLocks != value))
				{
					this.SendPropertyChanging();
					this._AllowPageLocks = value;
					this.SendPropertyChanged("AllowPageLocks");
				}
			}
		}

		/// <summary>
		/// The ObjectID and IndexID pair is matched against the same pair on SysIndexColumn rows;
		/// assigning a collection copies its items into the existing set through Assign, so the set
		/// instance and its attach and detach callbacks stay in place.
		/// </summary>
		[Association(Name = "SysIndex_SysIndexColumn", Storage = "_SysIndexColumns", ThisKey = "ObjectID,IndexID", OtherKey = "ObjectID,IndexID")]
		public EntitySet<SysIndexColumn> SysIndexColumns
		{
			get
			{
				return this._SysIndexColumns;
			}
			set
			{
				this._SysIndexColumns.Assign(value);
			}
		}

		/// <summary>
		/// Foreign key on ObjectID to the owning SysObject; this setter keeps the object's
		/// SysIndexes set and the local ObjectID in step with the reference.
		/// </summary>
		[Association(Name = "SysObject_SysIndex", Storage = "_SysObject", ThisKey = "ObjectID", OtherKey = "ObjectID", IsForeignKey = true)]
		public SysObject SysObject
		{
			get
			{
				return this._SysObject.Entity;
			}
			set
			{
				SysObject previousValue = this._SysObject.Entity;
				// The second test forces the first assignment through even when both sides are
				// null: on a fresh instance, setting SysObject to null still runs and sets
				// ObjectID to 0.
				if (((previousValue != value)
							|| (this._SysObject.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						// The reference is cleared before removing from the old set because that
						// removal calls the old object's detach callback, which sets this
						// SysObject to null again; with the field already null and marked
						// assigned, that nested call finds nothing to do.
						this._SysObject.Entity = null;
						previousValue.SysIndexes.Remove(this);
					}
					this._SysObject.Entity = value;
					if ((value != null))
					{
						value.SysIndexes.Add(this);
						// The key field is written directly, not through ObjectID, so only the
						// SysObject change is announced; assigning an object whose ObjectID is 42
						// leaves this ObjectID at 42, and clearing the reference sets it to 0.
						this._ObjectID = value.ObjectID;
					}
					else
					{
						this._ObjectID = default(int);
					}
					this.SendPropertyChanged("SysObject");
				}
			}
		}

		public event global::System.ComponentModel.PropertyChangingEventHandler PropertyChanging;

		public event global::System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Raising is a no-op when no handler is subscribed; the method is virtual so a subclass
		/// can replace how the event is raised.
		/// </summary>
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
		/// Runs when a column is added to SysIndexColumns; it announces the change on this index
		/// and then points the column back here, whose setter copies this index's ObjectID and
		/// IndexID into the column.
		/// </summary>
		private void attach_SysIndexColumns(SysIndexColumn entity)
		{
			this.SendPropertyChanging();
			entity.SysIndex = this;
		}

		/// <summary>
		/// Runs when a column leaves SysIndexColumns; clearing the column's SysIndex also resets
		/// its ObjectID and IndexID to 0.
		/// </summary>
		private void detach_SysIndexColumns(SysIndexColumn entity)
		{
			this.SendPropertyChanging();
			entity.SysIndex = null;
		}
	}
}
