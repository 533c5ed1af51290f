/*
 * Maps rows of the sys.foreign_key_columns catalog view to plain objects with six integer ids.
 * Unlike the other entities it implements no change-notification interface: each setter only skips
 * equal values and calls its partial Changing and Changed hooks around the store. No member is
 * marked IsPrimaryKey, and LINQ to SQL needs a primary key to track changes, so these objects
 * serve for reading rows.
 */
namespace DradeTec
{
	using System.Data.Linq;
	using System.Data.Linq.Mapping;
	using System.Data;
	using System.Linq.Expressions;

	[System.Data.Linq.Mapping.TableAttribute(Name="sys.foreign_key_columns")]
	internal partial class SysForeignKeyColumn
	{
		
		/// <summary>
		/// All six fields are ints mapped NOT NULL, so each starts at 0 until it is loaded or
		/// assigned.
		/// </summary>
		private int _ConstraintObjectID;
		
		private int _ConstraintColumnID;
		
		private int _ParentObjectID;
		
		private int _ParentColumnID;
		
		private int _ReferencedObjectID;
		
		private int _ReferencedColumnID;

		#region Extensibility Method Definitions
		/// <summary>
		/// These hooks are the only extension points, since the class raises no events of its own.
		/// </summary>
		partial void OnCreated();
		partial void OnConstraintObjectIDChanging(int value);
		partial void OnConstraintObjectIDChanged();
		partial void OnConstraintColumnIDChanging(int value);
		partial void OnConstraintColumnIDChanged();
		partial void OnParentObjectIDChanging(int value);
		partial void OnParentObjectIDChanged();
		partial void OnParentColumnIDChanging(int value);
		partial void OnParentColumnIDChanged();
		partial void OnReferencedObjectIDChanging(int value);
		partial void OnReferencedObjectIDChanged();
		partial void OnReferencedColumnIDChanging(int value);
		partial void OnReferencedColumnIDChanged();
		#endregion

        /// <summary>
        /// Only calls OnCreated.
        /// </summary>
        public SysForeignKeyColumn()
		{
			OnCreated();
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="constraint_object_id", Storage="_ConstraintObjectID", DbType="Int NOT NULL")]
		public int ConstraintObjectID
		{
			get
			{
				return this._ConstraintObjectID;
			}
			set
			{
				// An equal value returns early, so the hooks see only real changes; no event is
				// raised either way.
				if ((this._ConstraintObjectID != value))
				{
					this.OnConstraintObjectIDChanging(value);
					this._ConstraintObjectID = value;
					this.OnConstraintObjectIDChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="constraint_column_id", Storage="_ConstraintColumnID", DbType="Int NOT NULL")]
		public int ConstraintColumnID
		{
			get
			{
				return this._ConstraintColumnID;
			}
			set
			{
				if ((this._ConstraintColumnID != value))
				{
					this.OnConstraintColumnIDChanging(value);
					this._ConstraintColumnID = value;
					this.OnConstraintColumnIDChanged();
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
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="referenced_object_id", Storage="_ReferencedObjectID", DbType="Int NOT NULL")]
		public int ReferencedObjectID
		{
			get
			{
				return this._ReferencedObjectID;
			}
			set
			{
				if ((this._ReferencedObjectID != value))
				{
					// The Changing hook receives the new value while the old one is still stored,
					// matching the order used by every setter in this class.
					this.OnReferencedObjectIDChanging(value);
					this._ReferencedObjectID = value;
					this.OnReferencedObjectIDChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="referenced_column_id", Storage="_ReferencedColumnID", DbType="Int NOT NULL")]
		public int ReferencedColumnID
		{
			get
			{
				return this._ReferencedColumnID;
			}
			set
			{
				if ((this._ReferencedColumnID != value))
				{
					this.OnReferencedColumnIDChanging(value);
					this._ReferencedColumnID = value;
					this.OnReferencedColumnIDChanged();
				}
			}
		}
	}
}
