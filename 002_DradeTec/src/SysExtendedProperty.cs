/*
 * Maps each row of the SQL Server catalog view sys.extended_properties onto one object for LINQ to
 * SQL reads, with one property per mapped column. It raises no change events, so each setter only
 * stores the new value when it differs from the old one, and nothing else observes the write.
 */
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Data;
using System.Linq.Expressions;

namespace DradeTec
{
	[Table(Name = "sys.extended_properties")]
	class SysExtendedProperty
	{
		private byte _Class;

		private string _ClassDesc;

		private int _MajorID;

		private int _MinorID;

		private string _Name;

		private object _Value;

		public SysExtendedProperty()
		{
		}

		[Column(Name = "class", Storage = "_Class", DbType = "TinyInt NOT NULL")]
		public byte Class
		{
			get
			{
				return this._Class;
			}
			set
			{
				if ((this._Class != value))
				{
					this._Class = value;
				}
			}
		}

		[Column(Name = "class_desc", Storage = "_ClassDesc", DbType = "NVarChar(60)")]
		public string ClassDesc
		{
			get
			{
				return this._ClassDesc;
			}
			set
			{
				if ((this._ClassDesc != value))
				{
					this._ClassDesc = value;
				}
			}
		}

		[Column(Name = "major_id", Storage = "_MajorID", DbType = "Int NOT NULL")]
		public int MajorID
		{
			get
			{
				return this._MajorID;
			}
			set
			{
				if ((this._MajorID != value))
				{
					this._MajorID = value;
				}
			}
		}

		[Column(Name = "minor_id", Storage = "_MinorID", DbType = "Int NOT NULL")]
		public int MinorID
		{
			get
			{
				return this._MinorID;
			}
			set
			{
				if ((this._MinorID != value))
				{
					this._MinorID = value;
				}
			}
		}

		/// <summary>
		/// CanBeNull = false tells LINQ to SQL this column holds no nulls, which the string type
		/// alone would allow.
		/// </summary>
		[Column(Name = "name", Storage = "_Name", DbType = "NVarChar(128) NOT NULL", CanBeNull = false)]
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

		/// <summary>
		/// Value is left out of update concurrency checks; its setter compares with object
		/// inequality, which is by reference, so assigning a newly boxed 5 over a stored boxed 5
		/// still replaces it.
		/// </summary>
		[Column(Name = "value", Storage = "_Value", DbType = "Variant", UpdateCheck = UpdateCheck.Never)]
		public object Value
		{
			get
			{
				return this._Value;
			}
			set
			{
				if ((this._Value != value))
				{
					this._Value = value;
				}
			}
		}
	}
}
