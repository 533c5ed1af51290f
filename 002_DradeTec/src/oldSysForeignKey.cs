/*
 * Exposes rows of dbo.sysforeignkeys as plain LINQ to SQL objects with six required columns: three
 * Int and three SmallInt. After the empty constructor runs, LINQ to SQL copies column values into
 * the Storage fields. No column is a primary key, so the type serves queries only.
 */
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Linq.Expressions;

namespace DradeTec
{
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.sysforeignkeys")]
	internal class oldSysForeignKey
	{
		private int _constid;
		
		private int _fkeyid;
		
		private int _rkeyid;
		
		private short _fkey;
		
		private short _rkey;
		
		private short _keyno;
		
		public oldSysForeignKey()
		{
		}
		
		/// <summary>
		/// Each Storage value must name a private field exactly, because LINQ to SQL binds to it by
		/// reflection; a mismatch fails when the mapping is built.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_constid", DbType="Int NOT NULL")]
		public int constid
		{
			get
			{
				return this._constid;
			}
			// The setter assigns only when the value differs; it raises no change notification, so
			// skipping an equal value has no other effect.
			set
			{
				if ((this._constid != value))
				{	
					this._constid = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_fkeyid", DbType="Int NOT NULL")]
		public int fkeyid
		{
			get
			{
				return this._fkeyid;
			}
			set
			{
				if ((this._fkeyid != value))
				{	
					this._fkeyid = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_rkeyid", DbType="Int NOT NULL")]
		public int rkeyid
		{
			get
			{
				return this._rkeyid;
			}
			set
			{
				if ((this._rkeyid != value))
				{	
					this._rkeyid = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_fkey", DbType="SmallInt NOT NULL")]
		public short fkey
		{
			get
			{
				return this._fkey;
			}
			set
			{
				if ((this._fkey != value))
				{	
					this._fkey = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_rkey", DbType="SmallInt NOT NULL")]
		public short rkey
		{
			get
			{
				return this._rkey;
			}
			set
			{
				if ((this._rkey != value))
				{	
					this._rkey = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_keyno", DbType="SmallInt NOT NULL")]
		public short keyno
		{
			get
			{
				return this._keyno;
			}
			set
			{
				if ((this._keyno != value))
				{	
					this._keyno = value;
				}
			}
		}
	}
}
