/*
 * Maps rows of sys.index_columns, one per column of an index, and ties each row to its SysIndex
 * and to one SysColumn for LINQ to SQL. Column setters skip equal values and raise
 * PropertyChanging before and PropertyChanged after the write. Of the two references only SysIndex
 * is a foreign key: setting it moves this row between the indexes' SysIndexColumns sets and copies
 * the index's key pair into ObjectID and IndexID, while setting SysColumns links the column back
 * but leaves the key fields alone.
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
	[Table(Name = "sys.index_columns")]
	internal class SysIndexColumn : INotifyPropertyChanging, INotifyPropertyChanged
	{
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);

		private int _ObjectID;

		private int _IndexID;

		private int _IndexColumnID;

		private int _ColumnID;

		private byte _KeyOrdinal;

		private byte _PartitionOrdinal;

		private System.Nullable<bool> _IsDescendingKey;

		private System.Nullable<bool> _IsIncludedColumn;

		private EntityRef<SysColumn> _SysColumns;

		private EntityRef<SysIndex> _SysIndex;

		/// <summary>
		/// Both references start empty, so SysColumns and SysIndex read null until loaded or
		/// assigned.
		/// </summary>
		public SysIndexColumn()
		{
			this._SysColumns = default(EntityRef<SysColumn>);
			this._SysIndex = default(EntityRef<SysIndex>);
		}

		/// <summary>
		/// The primary key spans ObjectID, IndexID and IndexColumnID; rows of the same index share
		/// the first two and differ in the third.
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

		[Column(Name = "index_column_id", Storage = "_IndexColumnID", DbType = "Int NOT NULL", IsPrimaryKey = true)]
		public int IndexColumnID
		{
			get
			{
				return this._IndexColumnID;
			}
			set
			{
				if ((this._IndexColumnID != value))
				{
					this.SendPropertyChanging();
					this._IndexColumnID = value;
					this.SendPropertyChanged("IndexColumnID");
				}
			}
		}

		[Column(Name = "column_id", Storage = "_ColumnID", DbType = "Int NOT NULL")]
		public int ColumnID
		{
			get
			{
				return this._ColumnID;
			}
			set
			{
				if ((this._ColumnID != value))
				{
					this.SendPropertyChanging();
					this._ColumnID = value;
					this.SendPropertyChanged("ColumnID");
				}
			}
		}

		[Column(Name = "key_ordinal", Storage = "_KeyOrdinal", DbType = "TinyInt NOT NULL")]
		public byte KeyOrdinal
		{
			get
			{
				return this._KeyOrdinal;
			}
			set
			{
				if ((this._KeyOrdinal != value))
				{
					this.SendPropertyChanging();
					this._KeyOrdinal = value;
					this.SendPropertyChanged("KeyOrdinal");
				}
			}
		}

		[Column(Name = "partition_ordinal", Storage = "_PartitionOrdinal", DbType = "TinyInt NOT NULL")]
		public byte PartitionOrdinal
		{
			get
			{
				return this._PartitionOrdinal;
			}
			set
			{
				if ((this._PartitionOrdinal != value))
				{
					this.SendPropertyChanging();
					this._PartitionOrdinal = value;
					this.SendPropertyChanged("PartitionOrdinal");
				}
			}
		}

		[Column(Name = "is_descending_key", Storage = "_IsDescendingKey", DbType = "Bit")]
		public System.Nullable<bool> IsDescendingKey
		{
			get
			{
				return this._IsDescendingKey;
			}
			set
			{
				if ((this._IsDescendingKey != value))
				{
					this.SendPropertyChanging();
					this._IsDescendingKey = value;
					this.SendPropertyChanged("IsDescendingKey");
				}
			}
		}

		[Column(Name = "is_included_column", Storage = "_IsIncludedColumn", DbType = "Bit")]
		public System.Nullable<bool> IsIncludedColumn
		{
			get
			{
				return this._IsIncludedColumn;
			}
			set
			{
				if ((this._IsIncludedColumn != value))
				{
					this.SendPropertyChanging();
					this._IsIncludedColumn = value;
					this.SendPropertyChanged("IsIncludedColumn");
				}
			}
		}

		/// <summary>
		/// Matched on ObjectID and ColumnID rather than on the index key, and marked unique and not
		/// a foreign key, so its setter updates the SysColumn's SysIndexColumn reference instead of
		/// a set and never writes ObjectID or ColumnID.
		/// </summary>
		[Association(Name = "SysIndexColumn_SysColumn", Storage = "_SysColumns", ThisKey = "ObjectID,ColumnID", OtherKey = "ObjectID,ColumnID", IsUnique = true, IsForeignKey = false)]
		public SysColumn SysColumns
		{
			get
			{
				return this._SysColumns.Entity;
			}
			set
			{
				SysColumn previousValue = this._SysColumns.Entity;
				if (((previousValue != value)
							|| (this._SysColumns.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						// This reference is emptied first, so when the old column's SysIndexColumn
						// is then cleared, this row already points nowhere.
						this._SysColumns.Entity = null;
						previousValue.SysIndexColumn = null;
					}
					this._SysColumns.Entity = value;
					if ((value != null))
					{
						value.SysIndexColumn = this;
					}
					this.SendPropertyChanged("SysColumns");
				}
			}
		}

		[Association(Name = "SysIndex_SysIndexColumn", Storage = "_SysIndex", ThisKey = "ObjectID,IndexID", OtherKey = "ObjectID,IndexID", IsForeignKey = true)]
		public SysIndex SysIndex
		{
			get
			{
				return this._SysIndex.Entity;
			}
			set
			{
				SysIndex previousValue = this._SysIndex.Entity;
				// The HasLoadedOrAssignedValue test makes the first assignment run even from null
				// to null, which sets ObjectID and IndexID to 0.
				if (((previousValue != value)
							|| (this._SysIndex.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						// Cleared before the removal because removing from the old index's set
						// runs its detach callback, which assigns null to this property again;
						// with the field already null and assigned, that nested call does nothing.
						this._SysIndex.Entity = null;
						previousValue.SysIndexColumns.Remove(this);
					}
					this._SysIndex.Entity = value;
					if ((value != null))
					{
						value.SysIndexColumns.Add(this);
						// Both key fields are copied straight from the index without their own
						// change events; an index with ObjectID 42 and IndexID 3 gives this row 42
						// and 3, and clearing the index gives 0 and 0.
						this._ObjectID = value.ObjectID;
						this._IndexID = value.IndexID;
					}
					else
					{
						this._ObjectID = default(int);
						this._IndexID = default(int);
					}
					this.SendPropertyChanged("SysIndex");
				}
			}
		}

		public event global::System.ComponentModel.PropertyChangingEventHandler PropertyChanging;

		public event global::System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Uses the shared empty-name arguments, so listeners are told a change is coming but not
		/// which property.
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
	}
}
