/*
 * Builds XML-serializable snapshots of database schema objects (tables, columns, foreign keys,
 * procedures) and of store-model objects (entity sets, members, associations, functions), copying
 * each source into plain properties. Every class has a public parameterless constructor for the
 * XmlSerializer and an internal constructor that copies from the source object. Composite
 * snapshots are built by calling the copying constructors of the nested classes, so a table change
 * set or proc change set produces a whole subtree in one call. Enums and referenced entity types
 * are reduced to strings or names, so the written XML holds only text and numbers. Scalars become
 * XML attributes, while descriptions, collations and command text become child elements.
 */
using System.Collections.Generic;
using System.Linq;

namespace IxroTro
{
    using System;
    using System.Xml;
    using System.Xml.Serialization;
    using GarbelioEDMXTools;

    /// <summary>Contains the details of a table and its entity from the store, including the set of members that were changed.</summary>
    public class XmlDBTableChangeSet
    {
        public XmlDBTableChangeSet() { } // needed for xml serialization

        /// <summary>
        /// Copies one table, its matching store entity set and the list of column/member pairs that
        /// differ. The table is built without its columns, so its Columns list stays null.
        /// </summary>
        internal XmlDBTableChangeSet(Tuple<DBTable, StoreEntitySet, List<Tuple<DBColumn, StoreMemberProperty>>> ct)
        {
            this.Table = new XmlDBTable(ct.Item1);
            // An empty member list is passed, so the entity's Members element is empty; the
            // changed members below carry the member details instead.
            this.StoreEntity = new XmlStoreEntity(ct.Item2, new List<StoreMemberProperty>());
            // Each pair becomes one Member item, in the order of ct.Item3; an empty list gives an
            // empty ChangedMembers element.
            this.ChangedMembers = ct.Item3.Select(cm => new XmlDBToStoreChangedMember(cm.Item1, cm.Item2)).ToList();
        }

        [XmlElement("Table")] public XmlDBTable Table { get; set; }

        [XmlElement("StoreEntity")] public XmlStoreEntity StoreEntity { get; set; }

        /// <summary>
        /// Each item holds a database column next to the store member it was compared with.
        /// </summary>
        [XmlArray("ChangedMembers"), XmlArrayItem("Member")]
        public List<XmlDBToStoreChangedMember> ChangedMembers { get; set; }
    }

    /// <summary>
    /// Snapshot of a store entity set with its header data and an optional list of member snapshots
    /// chosen by the caller.
    /// </summary>
    public class XmlStoreEntity
    {
        public XmlStoreEntity() { } // needed for xml serialization

        /// <summary>
        /// Includes every member property of the entity set's entity type by passing them to the
        /// other constructor.
        /// </summary>
        internal XmlStoreEntity(StoreEntitySet storeEntitySet) : this(storeEntitySet, storeEntitySet.EntityType.MemberProperties) { }

        /// <summary>
        /// The members are passed in separately, so callers can supply all members, a subset, or an
        /// empty list when only the entity header is wanted.
        /// </summary>
        internal XmlStoreEntity(StoreEntitySet es, IEnumerable<StoreMemberProperty> members)
        {
            this.EntitySetName = es.Name;
            this.SchemaName = es.Schema;
            this.TableName = es.TableName;
            // Stores the runtime class name of the entity set object, not a name taken from the
            // model.
            this.Type = es.GetType().Name;
            // The store type is recorded only as the text of its ToString result.
            this.DBType = es.StoreType.ToString();
            this.ShortDescription = es.ShortDescription;
            this.LongDescription = es.LongDescription;
            // With no entity type, EntityTypeName stays null and the serializer writes no
            // attribute for it.
            if (es.EntityType != null) this.EntityTypeName = es.EntityType.Name;
            // Member order follows the order of the supplied sequence.
            this.Members = members.Select(mp => new XmlStoreEntityMember(mp)).ToList();
        }

        [XmlAttribute] public string EntitySetName { get; set; }

        [XmlAttribute] public string SchemaName { get; set; }

        [XmlAttribute] public string TableName { get; set; }

        [XmlAttribute] public string Type { get; set; }

        [XmlAttribute] public string DBType { get; set; }

        [XmlAttribute] public string EntityTypeName { get; set; }

        [XmlElement] public string ShortDescription { get; set; }

        [XmlElement] public string LongDescription { get; set; }

        [XmlArray("Members"), XmlArrayItem("Member")]
        public List<XmlStoreEntityMember> Members { get; set; }
    }

    /// <summary>
    /// Puts one database column beside its store member so both sides of a change can be read
    /// together in the XML.
    /// </summary>
    public class XmlDBToStoreChangedMember
    {
        public XmlDBToStoreChangedMember() { } // needed for xml serialization

        /// <summary>
        /// Both halves are built through their own copying constructors, so the column and member
        /// snapshots here match the ones written elsewhere.
        /// </summary>
        internal XmlDBToStoreChangedMember(DBColumn column, StoreMemberProperty member)
        {
            this.Column = new XmlTableColumn(column);
            this.Member = new XmlStoreEntityMember(member);
        }

        [XmlElement("Column")]
        public XmlTableColumn Column { get; set; }

        [XmlElement("Member")]
        public XmlStoreEntityMember Member { get; set; }
    }

    /// <summary>
    /// Snapshot of one store member property, shared by entity member lists, changed-member pairs
    /// and association key lists.
    /// </summary>
    public class XmlStoreEntityMember
    {
        public XmlStoreEntityMember() { } // needed for xml serialization

        internal XmlStoreEntityMember(StoreMemberProperty memberProperty)
        {
            // Only the entity type's name is kept; with no entity type the attribute is left out.
            if (memberProperty.EntityType != null) this.EntityType = memberProperty.EntityType.Name;
            this.Name = memberProperty.Name;
            // TypeName takes the source DataType and DBType takes DataTypeDescription, the same
            // mapping XmlStoreFunctionParameter uses.
            this.TypeName = memberProperty.DataType;
            this.DBType = memberProperty.DataTypeDescription;
            this.Collation = memberProperty.Collation;
            this.DefaultValue = memberProperty.DefaultValue;
            this.FixedLength = memberProperty.FixedLength;
            this.IsPrimaryKey = memberProperty.IsKey;
            this.LongDescription = memberProperty.LongDescription;
            this.ShortDescription = memberProperty.ShortDescription;
            // The generated-pattern value is written as its ToString text, so reading the XML back
            // yields a string, not the enum.
            this.StoreGeneratedPattern = memberProperty.StoreGeneratedPattern.ToString();
            this.Precision = memberProperty.Precision;
            this.Scale = memberProperty.Scale;
            this.PrecisionScaleApplies = memberProperty.PrecisionScaleApplies;
            this.MaxLength = memberProperty.MaxLength;
            this.MaxLengthApplies = memberProperty.MaxLengthApplies;
            this.Nullable = memberProperty.Nullable;
        }

        [XmlAttribute] public string EntityType { get; set; }
        [XmlAttribute] public string Name { get; set; }
        [XmlAttribute] public string DBType { get; set; }
        [XmlAttribute] public string TypeName { get; set; }
        [XmlAttribute] public bool MaxLengthApplies { get; set; }
        /// <summary>
        /// MaxLength is written even when MaxLengthApplies is false, so readers should check that
        /// flag first; Precision and Scale follow PrecisionScaleApplies the same way.
        /// </summary>
        [XmlAttribute] public int MaxLength { get; set; }
        [XmlAttribute] public bool FixedLength { get; set; }
        [XmlAttribute] public bool PrecisionScaleApplies { get; set; }
        [XmlAttribute] public int Precision { get; set; }
        [XmlAttribute] public int Scale { get; set; }
        [XmlAttribute] public bool Nullable { get; set; }
        [XmlAttribute] public bool IsPrimaryKey { get; set; }
        [XmlAttribute] public string DefaultValue { get; set; }
        [XmlAttribute] public string StoreGeneratedPattern { get; set; }
        [XmlElement] public string Collation { get; set; }
        [XmlElement] public string ShortDescription { get; set; }
        [XmlElement] public string LongDescription { get; set; }
    }


    /// <summary>
    /// Snapshot of a database table or view, with its column list present only when the caller
    /// supplies columns.
    /// </summary>
    public class XmlDBTable
    {
        public XmlDBTable() { } // needed for xml serialization

        /// <summary>
        /// Passes null for the columns, so the table is written without a Columns element.
        /// </summary>
        internal XmlDBTable(DBTable table) : this(table, null) { }

        internal XmlDBTable(DBTable table, IEnumerable<DBColumn> columns)
        {
            this.SchemaName = table.SchemaName;
            this.TableName = table.TableName;
            this.DescriptionText = table.DescriptionText;
            this.IsView = table.IsView;
            // A non-null but empty sequence gives an empty list rather than null, which is written
            // as an empty Columns element.
            if (columns != null) this.Columns = columns.Select(c => new XmlTableColumn(c)).ToList();
        }

        [XmlAttribute] public string SchemaName { get; set; }

        [XmlAttribute] public string TableName { get; set; }

        [XmlAttribute] public bool IsView { get; set; }

        [XmlElement] public string DescriptionText { get; set; }

        [XmlArray("Columns"), XmlArrayItem("Column")]
        public List<XmlTableColumn> Columns { get; set; }
    }

    /// <summary>
    /// Snapshot of one database column, used in table column lists and in changed-member pairs.
    /// </summary>
    public class XmlTableColumn
    {
        public XmlTableColumn() { } // needed for xml serialization

        /// <summary>
        /// Name comes from ColName and Nullable from IsNullable; the other properties copy the
        /// source values of the same name.
        /// </summary>
        internal XmlTableColumn(DBColumn column)
        {
            this.Name = column.ColName;
            this.DBType = column.DBType;
            this.TypeName = column.TypeName;
            this.MaxLengthApplies = column.MaxLengthApplies;
            this.MaxLength = column.MaxLength;
            this.PrecisionScaleApplies = column.PrecisionScaleApplies;
            this.Precision = column.Precision;
            this.Scale = column.Scale;
            this.Nullable = column.IsNullable;
            this.IsPrimaryKey = column.IsPrimaryKey;
            this.IsIdentity = column.IsIdentity;
            this.IsComputed = column.IsComputed;
            this.DefaultConstraint = column.DefaultConstraint;
            this.Collation = column.Collation;
            this.DescriptionText = column.DescriptionText;
            this.IsTimestamp = column.IsTimestamp;
            this.IsUnicode = column.IsUnicode;
            this.Ordinal = column.Ordinal;
        }

        /// <summary>
        /// Ordinal keeps the column's position, since list order alone may not match it.
        /// </summary>
        [XmlAttribute] public int Ordinal { get; set; }
        [XmlAttribute] public string Name { get; set; }
        [XmlAttribute] public string DBType { get; set; }
        [XmlAttribute] public string TypeName { get; set; }
        [XmlAttribute] public bool MaxLengthApplies { get; set; }
        [XmlAttribute] public int MaxLength { get; set; }
        [XmlAttribute] public bool PrecisionScaleApplies { get; set; }
        [XmlAttribute] public int Precision { get; set; }
        [XmlAttribute] public int Scale { get; set; }
        [XmlAttribute] public bool Nullable { get; set; }
        [XmlAttribute] public bool IsPrimaryKey { get; set; }
        [XmlAttribute] public bool IsIdentity { get; set; }
        [XmlAttribute] public bool IsComputed { get; set; }
        [XmlAttribute] public bool IsTimestamp { get; set; }
        [XmlAttribute] public bool IsUnicode { get; set; }
        [XmlElement] public string DefaultConstraint { get; set; }
        [XmlElement] public string Collation { get; set; }
        [XmlElement] public string DescriptionText { get; set; }
    }

    /// <summary>
    /// Snapshot of a foreign key constraint naming the parent table, the referenced table and their
    /// column lists.
    /// </summary>
    public class XmlDBForeignKey
    {
        public XmlDBForeignKey() { } // needed for xml serialization

        internal XmlDBForeignKey(DBForeignKey fk)
        {
            this.Name = fk.ConstraintName;
            this.ParentTableSchema = fk.ParentTableSchema;
            this.ParentTableName = fk.ParentTableName;
            this.ReferencedTableSchema = fk.ReferencedTableSchema;
            this.ReferencedTableName = fk.ReferencedTableName;
            // The column name lists are assigned as they come from the source rather than rebuilt,
            // and each name is written as a Column item.
            this.ParentColumns = fk.ParentColumns;
            this.ReferencedColumns = fk.ReferencedColumns;

            // The referential actions are taken from the description properties, so they are
            // written as text.
            this.UpdateReferentialAction = fk.UpdateReferentialActionDesc;
            this.DeleteReferentialAction = fk.DeleteReferentialActionDesc;
        }

        [XmlAttribute] public string Name { get; set; }
        [XmlAttribute] public string ParentTableSchema { get; set; }
        [XmlAttribute] public string ParentTableName { get; set; }
        [XmlAttribute] public string ReferencedTableSchema { get; set; }
        [XmlAttribute] public string ReferencedTableName { get; set; }
        [XmlAttribute] public string UpdateReferentialAction { get; set; }
        [XmlAttribute] public string DeleteReferentialAction { get; set; }
        [XmlArray("ParentColumns"), XmlArrayItem("Column")]
        public List<string> ParentColumns { get; set; }
        [XmlArray("ReferencedColumns"), XmlArrayItem("Column")]
        public List<string> ReferencedColumns { get; set; }

    }

    /// <summary>
    /// Snapshot of a database procedure or function, with only its real parameters.
    /// </summary>
    public class XmlDBProc
    {
        public XmlDBProc() { } // needed for xml serialization

        /// <summary>
        /// Copies the header fields one by one, then builds the parameter list from the procedure's
        /// parameters.
        /// </summary>
        internal XmlDBProc(DBProcedure proc)
        {
            this.SchemaName = proc.SchemaName;
            this.ProcedureName = proc.ProcedureName;
            this.QualifiedName = proc.QualifiedName;
            this.ReturnType = proc.ReturnType;
            this.IsComposable = proc.IsComposable;
            this.IsMSShipped = proc.IsMSShipped;
            this.ObjectID = proc.ObjectID;
            this.ObjectType = proc.ObjectType;

            // Return-value entries are filtered out; a procedure with a return value and two
            // parameters gives two Parameter items, in source order.
            this.Parameters = proc.Parameters.Where(p => !p.IsReturnValue).Select(p => new XmlDBProcParam(p)).ToList();
        }

        [XmlAttribute] public string SchemaName { get; set; }
        [XmlAttribute] public string ProcedureName { get; set; }
        [XmlAttribute] public string QualifiedName { get; set; }
        [XmlAttribute] public string ReturnType { get; set; }
        [XmlAttribute] public bool IsComposable { get; set; }
        [XmlAttribute] public bool IsMSShipped { get; set; }
        [XmlAttribute] public int ObjectID { get; set; }
        [XmlAttribute] public string ObjectType { get; set; }
        [XmlArray("Parameters"), XmlArrayItem("Parameter")]
        public List<XmlDBProcParam> Parameters { get; set; }
    }

    /// <summary>
    /// Snapshot of one procedure parameter as used in XmlDBProc.Parameters.
    /// </summary>
    public class XmlDBProcParam
    {
        public XmlDBProcParam() { } // needed for xml serialization

        internal XmlDBProcParam(DBProcedureParameter param)
        {
            // ID keeps the source ParameterID, which lets a parameter be identified apart from its
            // place in the list.
            this.ID = param.ParameterID;
            this.Name = param.ParamName;
            this.DBType = param.DBType;
            this.TypeName = param.TypeName;
            this.IsOutParameter = param.IsOutParameter;
            this.IsUnicode = param.IsUnicode;
            this.MaxLengthApplies = param.MaxLengthApplies;
            this.MaxLength = param.MaxLength;
            this.PrecisionScaleApplies = param.PrecisionScaleApplies;
            this.Precision = param.Precision;
            this.Scale = param.Scale;
        }

        [XmlAttribute] public int ID { get; set; }
        [XmlAttribute] public string Name { get; set; }
        [XmlAttribute] public string DBType { get; set; }
        [XmlAttribute] public string TypeName { get; set; }
        [XmlAttribute] public bool IsOutParameter { get; set; }
        [XmlAttribute] public bool IsUnicode { get; set; }
        [XmlAttribute] public bool MaxLengthApplies { get; set; }
        [XmlAttribute] public int MaxLength { get; set; }
        [XmlAttribute] public bool PrecisionScaleApplies { get; set; }
        [XmlAttribute] public int Precision { get; set; }
        [XmlAttribute] public int Scale { get; set; }
    }

    /// <summary>Contains the details of a procedure or function and its function from the store.</summary>
    public class XmlProcChangeSet
    {
        public XmlProcChangeSet() { } // needed for xml serialization

        /// <summary>
        /// Item1 is the database procedure and Item2 the store function, so each half comes from a
        /// different source.
        /// </summary>
        internal XmlProcChangeSet(Tuple<DBProcedure, StoreFunction> item)
        {
            this.Procedure = new XmlDBProc(item.Item1);
            this.StoreFunction = new XmlStoreFunction(item.Item2);
        }

        [XmlElement] public XmlDBProc Procedure { get; set; }

        [XmlElement] public XmlStoreFunction StoreFunction { get; set; }
    }


    /// <summary>
    /// Snapshot of a store association with both end entity sets, their roles and multiplicities,
    /// and its key pairs.
    /// </summary>
    public class XmlStoreAssociation
    {
        public XmlStoreAssociation() { } // needed for xml serialization

        /// <summary>
        /// The end entity sets are written header-only, so their member lists are empty and the key
        /// members appear only in FromKeys and ToKeys.
        /// </summary>
        internal XmlStoreAssociation(StoreAssociationSet ass)
        {
            this.Name = ass.Name;
            // A missing end is skipped, leaving the property null so no FromEntity or ToEntity
            // element is written.
            if (ass.FromEntitySet != null) this.FromEntitySet = new XmlStoreEntity(ass.FromEntitySet, new List<StoreMemberProperty>());
            if (ass.ToEntitySet != null) this.ToEntitySet = new XmlStoreEntity(ass.ToEntitySet, new List<StoreMemberProperty>());
            this.FromMultiplicity = ass.FromMultiplicity.ToString();
            this.ToMultiplicity = ass.ToMultiplicity.ToString();
            this.FromRole = ass.FromRoleName;
            this.ToRole = ass.ToRoleName;

            // Each key tuple is split across the two lists, so both have the same length and index
            // i pairs up: keys (A1,B1),(A2,B2) give FromKeys [A1,A2] and ToKeys [B1,B2].
            this.FromKeys = ass.Keys.Select(k => new XmlStoreEntityMember(k.Item1)).ToList();
            this.ToKeys = ass.Keys.Select(k => new XmlStoreEntityMember(k.Item2)).ToList();
        }

        [XmlAttribute] public string Name { get; set; }

        [XmlAttribute] public string FromMultiplicity { get; set; }

        [XmlAttribute] public string ToMultiplicity { get; set; }

        [XmlAttribute] public string FromRole { get; set; }

        [XmlAttribute] public string ToRole { get; set; }

        [XmlElement("FromEntity")] 
        public XmlStoreEntity FromEntitySet { get; set; }

        [XmlElement("ToEntity")] 
        public XmlStoreEntity ToEntitySet { get; set; }

        [XmlArray("FromKeys"), XmlArrayItem("Member")]
        public List<XmlStoreEntityMember> FromKeys { get; set; }

        [XmlArray("ToKeys"), XmlArrayItem("Member")]
        public List<XmlStoreEntityMember> ToKeys { get; set; }
    }

    /// <summary>
    /// Snapshot of a store function with its flags, command text and every parameter.
    /// </summary>
    public class XmlStoreFunction
    {
        public XmlStoreFunction() { } // needed for xml serialization

        /// <summary>
        /// Unlike XmlDBProc, no parameters are filtered here; all of fn.Parameters are copied in
        /// order.
        /// </summary>
        internal XmlStoreFunction(StoreFunction fn)
        {
            this.Name = fn.Name;
            this.Schema = fn.Schema;
            this.FunctionName = fn.FunctionName;
            this.Aggregate = fn.Aggregate;
            this.BuiltIn = fn.BuiltIn;
            this.CommandText = fn.CommandText;
            this.IsComposable = fn.IsComposable;
            this.ShortDescription = fn.ShortDescription;
            this.LongDescription = fn.LongDescription;
            this.NiladicFunction = fn.NiladicFunction;
            // The parameter type semantics are written as their ToString text.
            this.ParameterTypeSemantics = fn.ParameterTypeSemantics.ToString();
            this.ReturnType = fn.ReturnType;

            this.Parameters = fn.Parameters.Select(p => new XmlStoreFunctionParameter(p)).ToList();
        }

        [XmlAttribute]
        public string Name { get; set; }

        [XmlAttribute]
        public string Schema { get; set; }

        [XmlAttribute]
        public string FunctionName { get; set; }

        [XmlAttribute]
        public bool Aggregate { get; set; }

        [XmlAttribute]
        public bool BuiltIn { get; set; }

        [XmlAttribute]
        public bool IsComposable { get; set; }

        [XmlAttribute]
        public bool NiladicFunction { get; set; }

        [XmlAttribute]
        public string ParameterTypeSemantics { get; set; }

        [XmlAttribute]
        public string ReturnType { get; set; }

        [XmlElement]
        public string CommandText { get; set; }

        [XmlElement]
        public string ShortDescription { get; set; }

        [XmlElement]
        public string LongDescription { get; set; }

        [XmlArray("Parameters"), XmlArrayItem("Parameter")]
        public List<XmlStoreFunctionParameter> Parameters { get; set; }
    }

    /// <summary>
    /// Snapshot of one store function parameter, mapping DataType to TypeName and
    /// DataTypeDescription to DBType.
    /// </summary>
    public class XmlStoreFunctionParameter
    {
        public XmlStoreFunctionParameter() { } // needed for xml serialization

        internal XmlStoreFunctionParameter(StoreFunctionParameter param)
        {
            this.Name = param.Name;
            this.TypeName = param.DataType;
            this.DBType = param.DataTypeDescription;
            this.FixedLength = param.FixedLength;
            this.MaxLengthApplies = param.MaxLengthApplies;
            this.MaxLength = param.MaxLength;
            this.MaxLengthSpecified = param.MaxLengthSpecified;
            // The parameter mode is written as its ToString text.
            this.Mode = param.Mode.ToString();
            this.PrecisionScaleSpecified = param.PrecisionScaleSpecified;
            this.Precision = param.Precision;
            this.Scale = param.Scale;
            this.ShortDescription = param.ShortDescription;
            this.LongDescription = param.LongDescription;
        }

        [XmlAttribute] public string Name { get; set; }
        [XmlAttribute] public string TypeName { get; set; }
        [XmlAttribute] public string DBType { get; set; }
        [XmlAttribute] public bool FixedLength { get; set; }
        [XmlAttribute] public bool MaxLengthApplies { get; set; }
        /// <summary>
        /// The XmlSerializer treats a public bool named MaxLengthSpecified as the switch for
        /// MaxLength, so the MaxLength attribute is written only when this is true; renaming either
        /// property changes that.
        /// </summary>
        [XmlAttribute] public bool MaxLengthSpecified { get; set; }
        [XmlAttribute] public int MaxLength { get; set; }
        [XmlAttribute] public bool PrecisionScaleSpecified { get; set; }
        [XmlAttribute] public int Precision { get; set; }
        [XmlAttribute] public int Scale { get; set; }
        [XmlAttribute] public string Mode { get; set; }
        [XmlElement] public string ShortDescription { get; set; }
        [XmlElement] public string LongDescription { get; set; }
    }


}
