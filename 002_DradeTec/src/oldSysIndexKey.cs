/*
 * Maps dbo.sysindexkeys rows to objects with four required columns, one Int and three SmallInt.
 * LINQ to SQL fills them through the Storage fields after the empty constructor runs. Nothing is
 * marked as a key, so LINQ to SQL treats the type as read-only.
 */
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Linq.Expressions;

namespace DradeTec
{
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.sysindexkeys")]
	internal class oldSysIndexKey
	{
		/// <summary>
		/// This field is 0 until a row is materialized, since the constructor sets nothing; the
		/// three short fields behave the same.
		/// </summary>
		private int _id;
		
		private short _indid;
		
		private short _colid;
		
		private short _keyno;
		
		public oldSysIndexKey()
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
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_indid", DbType="SmallInt NOT NULL")]
		public short indid
		{
			get
			{
				return this._indid;
			}
			set
			{
				if ((this._indid != value))
				{	
					this._indid = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_colid", DbType="SmallInt NOT NULL")]
		public short colid
		{
			get
			{
				return this._colid;
			}
			set
			{
				if ((this._colid != value))
				{	
					this._colid = value;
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
