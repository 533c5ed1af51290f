#pragma warning disable 1591

namespace DradeTec
{
	using System.Data.Linq;
	using System.Data.Linq.Mapping;
	using System.Data;
	using System.Reflection;
	using System.Linq.Expressions;

	[global::System.Data.Linq.Mapping.DatabaseAttribute(Name="sptest")]
	internal partial class DBSchemaDataContext : System.Data.Linq.DataContext
	{
		
		private static System.Data.Linq.Mapping.MappingSource mappingSource = new AttributeMappingSource();
		
    #region Extensibility Method Definitions
    partial void OnCreated();
    #endregion
		
    public DBSchemaDataContext() : 
    		base(@"Data Source=dbserver.example;Initial Catalog=sptest;Integrated Security=True", mappingSource)
    {
    	OnCreated();
    }
    
		public DBSchemaDataContext(string connection) : 
				base(connection, mappingSource)
		{
			OnCreated();
		}
		
		public DBSchemaDataContext(System.Data.IDbConnection connection) : 
				base(connection, mappingSource)
		{
			OnCreated();
		}
		
		public DBSchemaDataContext(string connection, System.Data.Linq.Mapping.MappingSource mappingSource) : 
				base(connection, mappingSource)
		{
			OnCreated();
		}
		
		public DBSchemaDataContext(System.Data.IDbConnection connection, System.Data.Linq.Mapping.MappingSource mappingSource) : 
				base(connection, mappingSource)
		{
			OnCreated();
		}
		
		public System.Data.Linq.Table<SysColumn> SysColumns
		{
			get
			{
				return this.GetTable<SysColumn>();
			}
		}
		
		public System.Data.Linq.Table<SysForeignKeyColumn> SysForeignKeyColumns
		{
			get
			{
				return this.GetTable<SysForeignKeyColumn>();
			}
		}
		
		public System.Data.Linq.Table<SysForeignKey> SysForeignKeys
		{
			get
			{
				return this.GetTable<SysForeignKey>();
			}
		}
		
		public System.Data.Linq.Table<SysExtendedProperty> SysExtendedProperties
		{
			get
			{
				return this.GetTable<SysExtendedProperty>();
			}
		}

		public System.Data.Linq.Table<SysIndexColumn> SysIndexColumns
		{
			get
			{
				return this.GetTable<SysIndexColumn>();
			}
		}
		
		public System.Data.Linq.Table<SysIndex> SysIndexes
		{
			get
			{
				return this.GetTable<SysIndex>();
			}
		}
		
		public System.Data.Linq.Table<SysObject> SysObjects
		{
			get
			{
				return this.GetTable<SysObject>();
			}
		}

		public System.Data.Linq.Table<SysType> SysTypes
		{
			get
			{
				return this.GetTable<SysType>();
			}
		}

    public System.Data.Linq.Table<SysSchema> SysSchemas
    {
      get
      {
        return this.GetTable<SysSchema>();
      }
    }

    public System.Data.Linq.Table<SysDefaultConstraint> SysDefaultConstraints
    {
      get
      {
        return this.GetTable<SysDefaultConstraint>();
      }
    }

    public System.Data.Linq.Table<oldSysColumn> oldSysColumns
    {
      get
      {
        return this.GetTable<oldSysColumn>();
      }
    }

    public System.Data.Linq.Table<oldSysComment> oldSysComments
    {
      get
      {
        return this.GetTable<oldSysComment>();
      }
    }

    
    public System.Data.Linq.Table<oldSysForeignKey> oldSysForeignKeys
    {
      get
      {
        return this.GetTable<oldSysForeignKey>();
      }
    }

    public System.Data.Linq.Table<oldSysIndex> oldSysIndexes
    {
      get
      {
        return this.GetTable<oldSysIndex>();
      }
    }

    public System.Data.Linq.Table<oldSysIndexKey> oldSysIndexKeys
    {
      get
      {
        return this.GetTable<oldSysIndexKey>();
      }
    }

    public System.Data.Linq.Table<oldSysObject> oldSysObjects
    {
      get
      {
        return this.GetTable<oldSysObject>();
      }
    }
    
    public System.Data.Linq.Table<oldSysProperty> oldSysProperties
    {
      get
      {
        return this.GetTable<oldSysProperty>();
      }
    }

    public System.Data.Linq.Table<oldSysType> oldSysTypes
    {
      get
      {
        return this.GetTable<oldSysType>();
      }
    }

    public System.Data.Linq.Table<oldSysUser> oldSysUsers
    {
      get
      {
        return this.GetTable<oldSysUser>();
      }
    }

    public System.Data.Linq.Table<SysParameter> SysParameters
		{
			get
			{
				return this.GetTable<SysParameter>();
			}
		}

		[global::System.Data.Linq.Mapping.FunctionAttribute(Name="sys.sp_addextendedproperty")]
    public int spAddExtendedProperty([global::System.Data.Linq.Mapping.ParameterAttribute(DbType="NVarChar(128)")] string name, [global::System.Data.Linq.Mapping.ParameterAttribute(DbType="Variant")] object value, [global::System.Data.Linq.Mapping.ParameterAttribute(DbType="VarChar(128)")] string level0type, [global::System.Data.Linq.Mapping.ParameterAttribute(DbType="NVarChar(128)")] string level0name, [global::System.Data.Linq.Mapping.ParameterAttribute(DbType="VarChar(128)")] string level1type, [global::System.Data.Linq.Mapping.ParameterAttribute(DbType="NVarChar(128)")] string level1name, [global::System.Data.Linq.Mapping.ParameterAttribute(DbType="VarChar(128)")] string level2type, [global::System.Data.Linq.Mapping.ParameterAttribute(DbType="NVarChar(128)")] string level2name)
		{
			IExecuteResult result = this.ExecuteMethodCall(this, ((MethodInfo)(MethodInfo.GetCurrentMethod())), name, value, level0type, level0name, level1type, level1name, level2type, level2name);
			return ((int)(result.ReturnValue));
		}

		[global::System.Data.Linq.Mapping.FunctionAttribute(Name="sys.sp_updateextendedproperty")]
    public int spUpdateExtendedProperty([global::System.Data.Linq.Mapping.ParameterAttribute(DbType="NVarChar(128)")] string name, [global::System.Data.Linq.Mapping.ParameterAttribute(DbType="Variant")] object value, [global::System.Data.Linq.Mapping.ParameterAttribute(DbType="VarChar(128)")] string level0type, [global::System.Data.Linq.Mapping.ParameterAttribute(DbType="NVarChar(128)")] string level0name, [global::System.Data.Linq.Mapping.ParameterAttribute(DbType="VarChar(128)")] string level1type, [global::System.Data.Linq.Mapping.ParameterAttribute(DbType="NVarChar(128)")] string level1name, [global::System.Data.Linq.Mapping.ParameterAttribute(DbType="VarChar(128)")] string level2type, [global::System.Data.Linq.Mapping.ParameterAttribute(DbType="NVarChar(128)")] string level2name)
		{
			IExecuteResult result = this.ExecuteMethodCall(this, ((MethodInfo)(MethodInfo.GetCurrentMethod())), name, value, level0type, level0name, level1type, level1name, level2type, level2name);
			return ((int)(result.ReturnValue));
		}

		[global::System.Data.Linq.Mapping.FunctionAttribute(Name="sys.sp_help")]
    public ISingleResult<spHelpResult> spHelp([global::System.Data.Linq.Mapping.ParameterAttribute(DbType="NVarChar(776)")] string objname)
		{
			IExecuteResult result = this.ExecuteMethodCall(this, ((MethodInfo)(MethodInfo.GetCurrentMethod())), objname);
			return ((ISingleResult<spHelpResult>)(result.ReturnValue));
		}

		[global::System.Data.Linq.Mapping.FunctionAttribute(Name="sys.sp_spaceused")]
    public ISingleResult<spSpaceUsedResult> spSpaceUsed([global::System.Data.Linq.Mapping.ParameterAttribute(DbType="NVarChar(776)")] string objname, [global::System.Data.Linq.Mapping.ParameterAttribute(DbType="VarChar(5)")] string updateusage)
		{
			IExecuteResult result = this.ExecuteMethodCall(this, ((MethodInfo)(MethodInfo.GetCurrentMethod())), objname, updateusage);
			return ((ISingleResult<spSpaceUsedResult>)(result.ReturnValue));
		}
	}
}
#pragma warning restore 1591
