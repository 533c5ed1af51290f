/*
 * Maps each row of dbo.syscomments onto an object that LINQ to SQL can fill from a query. LINQ to
 * SQL creates an instance with the empty constructor. It then writes each column straight into the
 * private field named by that column's Storage setting, so the property setters run only when
 * other code assigns values. No member is marked as a primary key, so LINQ to SQL can read these
 * rows but will refuse to insert, update or delete them.
 */
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System;
using System.Linq.Expressions;

namespace DradeTec
{
	/// <summary>
	/// No column gives a Name, so LINQ to SQL uses the property name as the column name; renaming a
	/// property here changes the column that queries select.
	/// </summary>
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.syscomments")]
	internal class oldSysComment
	{
		private int _id;
		
		private short _number;
		
		private short _colid;
		
		private short _status;
		
		private System.Data.Linq.Binary _ctext;
		
		private System.Nullable<short> _texttype;
		
		private System.Nullable<short> _language;
		
		private System.Nullable<bool> _encrypted;
		
		private System.Nullable<bool> _compressed;
		
		private string _text;
		
		/// <summary>
		/// LINQ to SQL needs this parameterless constructor to materialize rows; a fresh instance
		/// holds zeros and nulls until a row is read.
		/// </summary>
		public oldSysComment()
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
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_number", DbType="SmallInt NOT NULL")]
		public short number
		{
			get
			{
				return this._number;
			}
			set
			{
				if ((this._number != value))
				{	
					this._number = value;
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
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_status", DbType="SmallInt NOT NULL")]
		public short status
		{
			get
			{
				return this._status;
			}
			set
			{
				if ((this._status != value))
				{	
					this._status = value;
				}
			}
		}
		
		/// <summary>
		/// CanBeNull=false matches NOT NULL, yet ctext is a null reference on a fresh instance.
		/// UpdateCheck.Never keeps this large value out of any concurrency comparison.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ctext", DbType="VarBinary(8000) NOT NULL", CanBeNull=false, UpdateCheck=UpdateCheck.Never)]
		public System.Data.Linq.Binary ctext
		{
			get
			{
				return this._ctext;
			}
			set
			{
				// Binary compares by content here, so assigning a new Binary with the same bytes
				// keeps the existing reference.
				if ((this._ctext != value))
				{	
					this._ctext = value;
				}
			}
		}
		
		/// <summary>
		/// This column and the four after it are IsDbGenerated with AutoSync.Always. Their values
		/// come from the database and are never sent in an insert or update. Their DbType lacks NOT
		/// NULL, hence the nullable property types.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_texttype", AutoSync=AutoSync.Always, DbType="SmallInt", IsDbGenerated=true, UpdateCheck=UpdateCheck.Never)]
		public System.Nullable<short> texttype
		{
			get
			{
				return this._texttype;
			}
			set
			{
				if ((this._texttype != value))
				{	
					this._texttype = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_language", AutoSync=AutoSync.Always, DbType="SmallInt", IsDbGenerated=true, UpdateCheck=UpdateCheck.Never)]
		public System.Nullable<short> language
		{
			get
			{
				return this._language;
			}
			set
			{
				if ((this._language != value))
				{	
					this._language = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_encrypted", AutoSync=AutoSync.Always, DbType="Bit", IsDbGenerated=true, UpdateCheck=UpdateCheck.Never)]
		public System.Nullable<bool> encrypted
		{
			get
			{
				return this._encrypted;
			}
			set
			{
				if ((this._encrypted != value))
				{	
					this._encrypted = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_compressed", AutoSync=AutoSync.Always, DbType="Bit", IsDbGenerated=true, UpdateCheck=UpdateCheck.Never)]
		public System.Nullable<bool> compressed
		{
			get
			{
				return this._compressed;
			}
			set
			{
				if ((this._compressed != value))
				{	
					this._compressed = value;
				}
			}
		}
		
		/// <summary>
		/// NVarChar uses two bytes per character, so 4000 characters fill up to 8000 bytes, the
		/// same ceiling as ctext. A database null arrives as a null string, not an empty one.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_text", AutoSync=AutoSync.Always, DbType="NVarChar(4000)", IsDbGenerated=true, UpdateCheck=UpdateCheck.Never)]
		public string text
		{
			get
			{
				return this._text;
			}
			set
			{
				if ((this._text != value))
				{	
					this._text = value;
				}
			}
		}
	}
}
