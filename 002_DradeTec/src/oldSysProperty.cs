/*
 * Reads rows of dbo.sysproperties into LINQ to SQL objects with five columns; the last, a Variant
 * column, is surfaced as object. Fields are filled through Storage after the empty constructor
 * runs, and no primary key is declared, so LINQ to SQL allows reads only.
 */
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Linq.Expressions;

namespace DradeTec
{
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.sysproperties")]
	internal class oldSysProperty
	{
		private int _id;
		
		private short _smallid;
		
		private byte _type;
		
		private string _name;
		
		private object _value;
		
		public oldSysProperty()
		{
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
					this._id = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_smallid", DbType="SmallInt NOT NULL")]
		public short smallid
		{
			get
			{
				return this._smallid;
			}
			set
			{
				if ((this._smallid != value))
				{	
					this._smallid = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_type", DbType="TinyInt NOT NULL")]
		public byte type
		{
			get
			{
				return this._type;
			}
			set
			{
				if ((this._type != value))
				{	
					this._type = value;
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
		
		/// <summary>
		/// Variant maps to object, so the runtime type of value depends on what the row stored;
		/// callers must test it before casting.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_value", DbType="Variant", UpdateCheck=UpdateCheck.Never)]
		public object value
		{
			get
			{
				return this._value;
			}
			set
			{
				// object != compares references, so assigning a boxed value equal to the stored
				// one still replaces the stored reference.
				if ((this._value != value))
				{	
					this._value = value;
				}
			}
		}
	}
}
