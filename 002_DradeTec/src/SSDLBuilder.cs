/*
 * Extends the storage model (SSDL) and the mappings inside an EDMX XmlDocument so that they follow
 * parts of the conceptual model (CSDL), and it edits the document in place. AddSets handles entity
 * sets. For each name it adds a storage EntitySet, a storage EntityType whose columns and
 * SQL-style types come from the CSDL properties, and an EntitySetMapping that pairs each property
 * with a column of the same name. RebuildAssociations then walks the CSDL association sets that
 * touch each named set. It adds storage associations, association sets, referential constraints,
 * foreign-key columns, junction tables for many-to-many links, and association set mappings. Most
 * pieces are created only when no element of that name is found, and each addition is reported as
 * a line in the returned text. The association step finds storage types through the entity set
 * mappings, so the sets at both ends of an association need to have gone through AddSets first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.Data.Linq.Mapping;

namespace DradeTec
{
	//ONLY SPECIFICALLY SUPPORTS THE BUILOUT OF A SSDL FROM A CSDL!
	class SSDLBuilder
	{
		/// <summary>
		/// The document that every method reads and changes in place. New elements are created
		/// through it before they are appended, so they belong to this document.
		/// </summary>
		private XmlDocument _edmxFile;
		/// <summary>
		/// Resolves the edmx, ssdl, edm and map prefixes used in every XPath query in this class.
		/// </summary>
		private XmlNamespaceManager _nsm;

		/// <summary>
		/// Namespace URIs looked up once from the prefixes. They are passed to CreateElement so
		/// that new elements land in the same namespaces that the XPath queries search.
		/// </summary>
		private string _ssdlNSURI;
		private string _storeNSURI;
		private string _mapNSURI;
		private string _edmNSURI;

		/// <summary>
		/// The manager must already map the prefixes "ssdl", "store", "map" and "edm", plus "edmx"
		/// for the queries. LookupNamespace returns null for an undeclared prefix, and the matching
		/// field would then be null.
		/// </summary>
		public SSDLBuilder(XmlDocument edmxFile, XmlNamespaceManager nsm)
		{

			_edmxFile = edmxFile;
			_nsm = nsm;

			_ssdlNSURI = _nsm.LookupNamespace("ssdl");
			_storeNSURI = _nsm.LookupNamespace("store");
			_mapNSURI = _nsm.LookupNamespace("map");
			_edmNSURI = _nsm.LookupNamespace("edm");
		}

		/// <summary>
		/// Runs AddSSDLEntitySet for each name in list order and concatenates the log text of each
		/// set. An empty list gives an empty string. A set whose three parts already exist
		/// contributes nothing.
		/// </summary>
		internal void AddSets(List<string> setNames, out string outputString)
		{
			StringBuilder allOutput = new StringBuilder();
			string thisSetOutput;
			foreach (string setName in setNames)
			{
				AddSSDLEntitySet(setName, out thisSetOutput);
				if (!string.IsNullOrEmpty(thisSetOutput))
					allOutput.Append(thisSetOutput);
			}
			outputString = allOutput.ToString();
		}

		/// <summary>
		/// Accumulates the log the same way as AddSets, one set at a time. The lookups inside
		/// assume that mappings and storage sets exist for the entity types at both ends of each
		/// association.
		/// </summary>
		internal void RebuildAssociations(List<string> setNames, out string outputString)
		{
			StringBuilder allOutput = new StringBuilder();
			string thisSetOutput;
			foreach (string setName in setNames)
			{
				RebuildSSDLAssociations(setName, out thisSetOutput);
				if (!string.IsNullOrEmpty(thisSetOutput))
					allOutput.Append(thisSetOutput);
			}
			outputString = allOutput.ToString();
		}

		/// <summary>
		/// For one CSDL entity set, makes sure the storage EntitySet, the storage EntityType and
		/// the EntitySetMapping exist. Each is looked up by name and created only if absent, so
		/// existing ones, including their columns, are left untouched.
		/// </summary>
		private void AddSSDLEntitySet(string setName, out string outputString)
		{

			//get needed sections
			XmlElement edmxRoot = _edmxFile.DocumentElement;
			// These paths fix the EDMX layout: Runtime holds StorageModels, ConceptualModels and
			// Mappings. If a section is missing, the cast yields null and the next call on it
			// throws a NullReferenceException.
			XmlElement ssdlSchema = (XmlElement)edmxRoot.SelectSingleNode("edmx:Runtime/edmx:StorageModels/ssdl:Schema", _nsm);
			XmlElement ssdlEntityContainer = (XmlElement)ssdlSchema.SelectSingleNode("ssdl:EntityContainer", _nsm);
			XmlElement csdlSchema = (XmlElement)edmxRoot.SelectSingleNode("edmx:Runtime/edmx:ConceptualModels/edm:Schema", _nsm);
			XmlElement csdlEntityContainer = (XmlElement)csdlSchema.SelectSingleNode("edm:EntityContainer", _nsm);
			XmlElement entityContainerMapping = (XmlElement)edmxRoot.SelectSingleNode("edmx:Runtime/edmx:Mappings/map:Mapping/map:EntityContainerMapping", _nsm);

			StringBuilder output = new StringBuilder();

			string ssdlNamespace = ssdlSchema.GetAttribute("Namespace");
			string csdlNamespace = csdlSchema.GetAttribute("Namespace");
			
			// The CSDL set must exist, otherwise csdlEntitySet is null and GetAttribute throws.
			XmlElement csdlEntitySet = (XmlElement)csdlEntityContainer.SelectSingleNode("edm:EntitySet[@Name='" + setName + "']", _nsm);
			string csdlEntityTypeName = csdlEntitySet.GetAttribute("EntityType");
			// Strips the namespace and its dot. For example, namespace "Model" with EntityType
			// "Model.Customer" gives "Customer". A type name written without the namespace is used
			// as it is.
			if (csdlEntityTypeName.StartsWith(csdlNamespace))
				csdlEntityTypeName = csdlEntityTypeName.Substring(csdlNamespace.Length + 1);
			// The storage type keeps the short conceptual name but is qualified with the SSDL
			// namespace. For example, SSDL namespace "Model.Store" gives "Model.Store.Customer".
			string qualifiedEntityTypeName = ssdlNamespace + "." + csdlEntityTypeName;
			XmlElement csdlEntityType = (XmlElement)csdlSchema.SelectSingleNode("edm:EntityType[@Name='" + csdlEntityTypeName + "']", _nsm);

			// The storage set has exactly the CSDL set's name; the entity set mapping later points
			// at it through StoreEntitySet.
			XmlElement ssdlEntitySet = (XmlElement)ssdlEntityContainer.SelectSingleNode("ssdl:EntitySet[@Name='" + setName + "']", _nsm);
			if (ssdlEntitySet == null)
				ssdlEntitySet = GetOrCreateSSDLEntitySet(setName, qualifiedEntityTypeName, ssdlEntityContainer, output);

			// The storage type is looked up by the short conceptual type name, so conceptual and
			// storage types share a name.
			XmlElement ssdlEntityType = (XmlElement)ssdlSchema.SelectSingleNode("ssdl:EntityType[@Name='" + csdlEntityTypeName + "']", _nsm);
			if (ssdlEntityType == null)
				ssdlEntityType = CreateSSDLStorageType(csdlEntityTypeName, csdlEntityType, ssdlSchema, output);

			// A new mapping covers every direct edm:Property child of the type, keys included.
			// NavigationProperty elements do not match that path, so they get no column.
			XmlElement mapEntitySet = (XmlElement)entityContainerMapping.SelectSingleNode("map:EntitySetMapping[@Name='" + setName + "']", _nsm);
			if (mapEntitySet == null)
			{
				string qualifiedTypeName = csdlNamespace + "." + csdlEntityTypeName;
				XmlNodeList coreCSDLScalars = csdlEntityType.SelectNodes("edm:Property", _nsm);
				mapEntitySet = CreateEntityCSDLToSSDLMapping(setName, qualifiedTypeName, coreCSDLScalars, entityContainerMapping, output);
			}

			outputString = output.ToString();
		}

		/// <summary>
		/// Builds EntitySetMapping &gt; EntityTypeMapping &gt; MappingFragment &gt; ScalarProperty
		/// under the container mapping. The "IsTypeOf(...)" TypeName is one of the two forms that
		/// GetSSDLTypeNameFromCSDLTypeName matches later. StoreEntitySet is the set name itself
		/// because the storage set was given the same name.
		/// </summary>
		private XmlElement CreateEntityCSDLToSSDLMapping(string setName, string qualifiedCSDLEntityTypeName, XmlNodeList memberProperties, XmlElement entityContainerMapping, StringBuilder output)
		{
			//csdl to ssdl mapping for each entity scalar member is static:
			XmlElement entitySetMapping = _edmxFile.CreateElement("EntitySetMapping", _mapNSURI);
			entitySetMapping.SetAttribute("Name", setName);
			entityContainerMapping.AppendChild(entitySetMapping);
			output.AppendLine("Added CSDL to SSDL mapping for " + setName + " (" + qualifiedCSDLEntityTypeName + ")");

			XmlElement entityTypeMapping = _edmxFile.CreateElement("EntityTypeMapping", _mapNSURI);
			entityTypeMapping.SetAttribute("TypeName", "IsTypeOf(" + qualifiedCSDLEntityTypeName + ")");
			entitySetMapping.AppendChild(entityTypeMapping);

			XmlElement mappingFragment = _edmxFile.CreateElement("MappingFragment", _mapNSURI);
			mappingFragment.SetAttribute("StoreEntitySet", setName);
			entityTypeMapping.AppendChild(mappingFragment);

			// Each property maps to a column of identical name, which matches the unprefixed
			// columns that CreateSSDLScalarMembers adds to the storage type.
			foreach (XmlElement memberScalar in memberProperties)
			{
				string thisScalarName = memberScalar.GetAttribute("Name");
				XmlElement sclarMap = _edmxFile.CreateElement("ScalarProperty", _mapNSURI);
				sclarMap.SetAttribute("Name", thisScalarName);
				sclarMap.SetAttribute("ColumnName", thisScalarName);
				mappingFragment.AppendChild(sclarMap);
			}
			return entitySetMapping;
		}

		/// <summary>
		/// Returns the storage set of that name, or creates one with the given qualified
		/// EntityType, a Type of "Tables" and Schema "dbo". The many-to-many code also uses it for
		/// junction tables, where both the set and the type take the association name.
		/// </summary>
		private XmlElement GetOrCreateSSDLEntitySet(string setName, string qualifiedEntityTypeName, XmlElement ssdlEntityContainer, StringBuilder output)
		{
			XmlElement ssdlEntitySet = (XmlElement)ssdlEntityContainer.SelectSingleNode("ssdl:EntitySet[@Name='" + setName + "']", _nsm);
			if (ssdlEntitySet == null)
			{
				ssdlEntitySet = _edmxFile.CreateElement("EntitySet", _ssdlNSURI);
				ssdlEntitySet.SetAttribute("Name", setName);
				ssdlEntitySet.SetAttribute("EntityType", qualifiedEntityTypeName);
				// This SetAttribute overload places Type in the store namespace, so it is written
				// with whatever prefix the document declares for that URI.
				ssdlEntitySet.SetAttribute("Type", _storeNSURI, "Tables");
				ssdlEntitySet.SetAttribute("Schema", "dbo");
				ssdlEntityContainer.AppendChild(ssdlEntitySet);
				output.AppendLine("Added SSDL entity set " + setName);
			}
			return ssdlEntitySet;
		}

		/// <summary>
		/// Creates the storage EntityType with a Key whose PropertyRefs copy the CSDL key names
		/// unchanged, then adds a column for every CSDL scalar property. It does not check for an
		/// existing type; its caller does that.
		/// </summary>
		private XmlElement CreateSSDLStorageType(string entityTypeName, XmlElement conceptualType, XmlElement ssdlSchema, StringBuilder output)
		{
			XmlElement ssdlEntityType = _edmxFile.CreateElement("EntityType", _ssdlNSURI);
			ssdlEntityType.SetAttribute("Name", entityTypeName);
			ssdlSchema.AppendChild(ssdlEntityType);
			output.AppendLine("Added SSDL entity type " + entityTypeName);

			XmlElement keyEl = _edmxFile.CreateElement("Key", _ssdlNSURI);
			ssdlEntityType.AppendChild(keyEl);
			foreach (XmlElement keyPropEl in conceptualType.SelectNodes("edm:Key/edm:PropertyRef", _nsm))
			{
				XmlElement propRefEl = _edmxFile.CreateElement("PropertyRef", _ssdlNSURI);
				propRefEl.SetAttribute("Name", keyPropEl.GetAttribute("Name"));
				keyEl.AppendChild(propRefEl);
			}

			this.CreateSSDLScalarMembers(conceptualType, ssdlEntityType, output);
			return ssdlEntityType;
		}

		/// <summary>
		/// Junction type for a many-to-many link. Its key is made of the keys of each end type,
		/// each prefixed with that type's Name; for example, Student (key Id) and Course (key Id)
		/// give StudentId and CourseId. keyNames returns one list per entry of conceptualTypes, in
		/// array order, and both branches fill it so callers can build constraints even when the
		/// type already exists.
		/// </summary>
		private XmlElement GetOrCreateSSDLJunctionTableStorageType(string entityTypeName, XmlElement[] conceptualTypes, XmlElement ssdlSchema, StringBuilder output, out List<List<string>> keyNames)
		{
			XmlElement ssdlEntityType = (XmlElement)ssdlSchema.SelectSingleNode("ssdl:EntityType[@Name='" + entityTypeName + "']", _nsm);
			if (ssdlEntityType == null)
			{
				ssdlEntityType = _edmxFile.CreateElement("EntityType", _ssdlNSURI);
				ssdlEntityType.SetAttribute("Name", entityTypeName);
				ssdlSchema.AppendChild(ssdlEntityType);

				XmlElement keyEl = _edmxFile.CreateElement("Key", _ssdlNSURI);
				ssdlEntityType.AppendChild(keyEl);
				output.AppendLine("Added SSDL entity type " + entityTypeName);
				keyNames = new List<List<string>>();

				foreach (XmlElement conceptualType in conceptualTypes)
				{
					string csdlTypeName = conceptualType.GetAttribute("Name");

					List<string> thisTypeKeyNames = new List<string>();
					foreach (XmlElement keyPropEl in conceptualType.SelectNodes("edm:Key/edm:PropertyRef", _nsm))
					{
						string keyMemberName = csdlTypeName + keyPropEl.GetAttribute("Name");
						thisTypeKeyNames.Add(keyMemberName);
						XmlElement propRefEl = _edmxFile.CreateElement("PropertyRef", _ssdlNSURI);
						propRefEl.SetAttribute("Name", keyMemberName);
						keyEl.AppendChild(propRefEl);
					}
					keyNames.Add(thisTypeKeyNames);
					// Only key members become columns, and they get the same type-name prefix so
					// they match the PropertyRefs just added.
					this.CreateSSDLScalarMembers(conceptualType, ssdlEntityType, true, output, csdlTypeName);
				}
			}
			else
			{
				// The type already exists, so nothing is added. The names are recomputed by the
				// same prefix rule, which yields the right columns as long as the existing type
				// was built by that rule.
				keyNames = new List<List<string>>();

				foreach (XmlElement conceptualType in conceptualTypes)
				{
					string csdlTypeName = conceptualType.GetAttribute("Name");

					List<string> thisTypeKeyNames = new List<string>();
					foreach (XmlElement keyPropEl in conceptualType.SelectNodes("edm:Key/edm:PropertyRef", _nsm))
					{
						string keyMemberName = csdlTypeName + keyPropEl.GetAttribute("Name");
						thisTypeKeyNames.Add(keyMemberName);
					}
					keyNames.Add(thisTypeKeyNames);
				}

			}

			return ssdlEntityType;
		}

		/// <summary>
		/// Adds every scalar property with its own name, with no prefix and no key-only filter.
		/// </summary>
		private void CreateSSDLScalarMembers(XmlElement conceptualType, XmlElement storageType, StringBuilder output)
		{
			this.CreateSSDLScalarMembers(conceptualType, storageType, false, output, string.Empty);
		}

		/// <summary>
		/// Adds one storage Property per selected CSDL property, named namePrefix plus the property
		/// name and carrying nullability, max length and store type derived from the CSDL facets.
		/// Any failure is rethrown wrapped, with the original kept as the inner exception.
		/// </summary>
		private void CreateSSDLScalarMembers(XmlElement conceptualType, XmlElement storageType, bool keyMembersOnly, StringBuilder output, string namePrefix)
		{
			try
			{
				string storageTypeName = storageType.GetAttribute("Name");
				XmlNodeList csdlScalarMembers = null;
				if (!keyMembersOnly)
					csdlScalarMembers = conceptualType.SelectNodes("edm:Property", _nsm);
				else
					csdlScalarMembers = conceptualType.SelectNodes("edm:Property[@Name=../edm:Key/edm:PropertyRef/@Name]", _nsm);

				foreach (XmlElement csdlMember in csdlScalarMembers)
				{
					string memberName = namePrefix + csdlMember.GetAttribute("Name");

					bool? isNullable = this.IsMemberNullable(csdlMember);

					int? colMaxLength = this.MemberMaxLength(csdlMember);
					string ssdlType = MemberSSDLType(csdlMember);

					this.AddSSDLTypeMember(storageType, memberName, isNullable, colMaxLength, ssdlType);

					output.AppendLine("Added scalar member " + memberName + " to " + storageTypeName);
				}
			}
			catch (Exception ex)
			{
				throw new Exception("Failed to create SSDL scalar member.", ex);
			}
		}

		/// <summary>
		/// A missing Unicode attribute counts as Unicode, because only "false" turns it off.
		/// FixedLength counts only when it reads "true". Both comparisons ignore case.
		/// </summary>
		private string MemberSSDLType(XmlElement csdlMember)
		{
			return SSDLDataTypeFromCSDLType(
				csdlMember.GetAttribute("Type"),
				!csdlMember.GetAttribute("Unicode").Equals("false", StringComparison.InvariantCultureIgnoreCase),
				csdlMember.GetAttribute("FixedLength").Equals("true", StringComparison.InvariantCultureIgnoreCase),
				this.MemberMaxLength(csdlMember));
		}

		/// <summary>
		/// Returns null when MaxLength is absent or not an integer. For example, "50" gives 50,
		/// while "Max" fails TryParse and gives null.
		/// </summary>
		private int? MemberMaxLength(XmlElement csdlMember)
		{
			int? colMaxLength = null;
			string maxLengthString = csdlMember.GetAttribute("MaxLength");
			if (!string.IsNullOrEmpty(maxLengthString))
			{
				int ml = 0;
				if (int.TryParse(maxLengthString, out ml))
				{
					colMaxLength = ml;
				}
			}
			return colMaxLength;
		}

		/// <summary>
		/// Returns null when Nullable is absent, so no Nullable attribute is written. bool.Parse
		/// accepts "true" or "false" in any case and throws FormatException for anything else.
		/// </summary>
		private bool? IsMemberNullable(XmlElement csdlMember)
		{
			bool? isNullable = null;
			string isNullableString = csdlMember.GetAttribute("Nullable");
			if (!string.IsNullOrEmpty(isNullableString))
			{
				isNullable = bool.Parse(isNullableString);
			}
			return isNullable;
		}

		/// <summary>
		/// Appends a storage Property with Name, then Nullable and MaxLength only when they have a
		/// value, then Type. bool.ToString gives "True"/"False", so the value is lowercased to the
		/// XML form.
		/// </summary>
		private void AddSSDLTypeMember(XmlElement storageType, string propertyName, bool? isNullable, int? colMaxLength, string ssdlType)
		{
			XmlElement ssdlProperty = _edmxFile.CreateElement("Property", _ssdlNSURI);
			storageType.AppendChild(ssdlProperty);

			ssdlProperty.SetAttribute("Name", propertyName);
			
			if (isNullable.HasValue)
				ssdlProperty.SetAttribute("Nullable", isNullable.Value.ToString().ToLower());

			if (colMaxLength.HasValue)
				ssdlProperty.SetAttribute("MaxLength", colMaxLength.Value.ToString());

			ssdlProperty.SetAttribute("Type", ssdlType);
			
		}

		/// <summary>
		/// Maps a CSDL primitive type name to a store type name, ignoring case. Only bare names
		/// match; a name such as "Edm.String" lowercases to "edm.string", matches no case, and
		/// falls to the default.
		/// </summary>
		private string SSDLDataTypeFromCSDLType(string csdlType, bool unicode, bool fixedLength, int? maxLength)
		{
			string ssdlType = null;

			string csdlTypeLower = csdlType.ToLower();
			switch (csdlTypeLower)
			{
				// No MaxLength or a MaxLength of 0 gives text, a positive fixed length gives char,
				// and anything else gives varchar; Unicode then adds "n". For example, MaxLength
				// 50 with FixedLength "true" and no Unicode attribute gives "nchar", and no
				// MaxLength gives "ntext".
				case "string":
					if (!maxLength.HasValue || maxLength == 0)
					{
						ssdlType = "text";
					}
					else if (maxLength > 0 && fixedLength)
					{
						ssdlType = "char";
					}
					else
					{
						ssdlType = "varchar";
					}
					if (unicode)
						ssdlType = "n" + ssdlType;
					break;
				case "int64":
					ssdlType = "bigint";
					break;
				case "int32":
					ssdlType = "int";
					break;
				case "int16":
					ssdlType = "smallint";
					break;
				case "binary":
					ssdlType = "image";
					break;
				case "boolean":
					ssdlType = "bit";
					break;
				case "datetime":
					ssdlType = "datetime";
					break;
				case "decimal":
					ssdlType = "decimal";
					break;
				case "double":
					ssdlType = "float";
					break;
				case "guid":
					ssdlType = "uniqueidentifier";
					break;
				case "single":
					ssdlType = "real";
					break;
				case "byte":
					ssdlType = "tinyint";
					break;
				case "datetimeoffset":
					ssdlType = "datetimeoffset";
					break;
				// The signed byte range −128..127 does not fit tinyint's 0..255, so the next wider
				// integer type is used.
				case "sbyte":
					ssdlType = "smallint";
					break;
				case "time":
					ssdlType = "time";
					break;
				// Any unlisted type name becomes "binary".
				default:
					ssdlType = "binary";
					break;
			}
			return ssdlType;
		}

		/// <summary>
		/// For each CSDL association set with an End on this set, resolves the association and
		/// orients it so the parent is the "1" end. It then finds both storage types through the
		/// mappings and builds either the many-to-many junction structure or a plain association
		/// set, mapping, association and constraint, creating each piece only when it is missing by
		/// name.
		/// </summary>
		private void RebuildSSDLAssociations(string setName, out string outputString)
		{
			//get needed sections
			XmlElement edmxRoot = _edmxFile.DocumentElement;
			XmlElement ssdlSchema = (XmlElement)edmxRoot.SelectSingleNode("edmx:Runtime/edmx:StorageModels/ssdl:Schema", _nsm);
			XmlElement ssdlEntityContainer = (XmlElement)ssdlSchema.SelectSingleNode("ssdl:EntityContainer", _nsm);
			XmlElement csdlSchema = (XmlElement)edmxRoot.SelectSingleNode("edmx:Runtime/edmx:ConceptualModels/edm:Schema", _nsm);
			XmlElement csdlEntityContainer = (XmlElement)csdlSchema.SelectSingleNode("edm:EntityContainer", _nsm);
			XmlElement entityContainerMapping = (XmlElement)edmxRoot.SelectSingleNode("edmx:Runtime/edmx:Mappings/map:Mapping/map:EntityContainerMapping", _nsm);

			StringBuilder output = new StringBuilder();

			string ssdlNamespace = ssdlSchema.GetAttribute("Namespace");
			string csdlNamespace = csdlSchema.GetAttribute("Namespace");

			XmlElement csdlEntitySet = (XmlElement)csdlEntityContainer.SelectSingleNode(
				"edm:EntitySet[@Name='" + setName + "']", _nsm);
			// Kept qualified here, unlike in AddSSDLEntitySet, because association End Type
			// attributes carry the namespace and are compared with it below.
			string csdlEntityTypeName = csdlEntitySet.GetAttribute("EntityType");

			// Selects association sets with any End whose EntitySet equals this set, so a
			// self-referencing set is matched once with both ends on it.
			foreach (XmlElement csdlAssociationSet in csdlEntityContainer.SelectNodes("edm:AssociationSet[edm:End/@EntitySet='" + setName + "']", _nsm))
			{
				string csdlAssociationSetName = csdlAssociationSet.GetAttribute("Name");

				string qualifiedAssociationName = csdlAssociationSet.GetAttribute("Association");
				string csdlAssociationName = qualifiedAssociationName;
				if (csdlAssociationName.StartsWith(csdlNamespace))
					csdlAssociationName = csdlAssociationName.Substring(csdlNamespace.Length + 1);
				XmlElement csdlAssociation = (XmlElement)csdlSchema.SelectSingleNode(
					"edm:Association[@Name='" + csdlAssociationName + "']", _nsm);

				// The End whose Type is this set's type is taken as parent for now; in a
				// self-association that is the first such End in document order. The referenced
				// End is the one whose Role differs.
				XmlElement csdlParentRoleEl = (XmlElement)csdlAssociation.SelectSingleNode("edm:End[@Type='" + csdlEntityTypeName + "']", _nsm);
				string csdlParentRole = csdlParentRoleEl.GetAttribute("Role");
				XmlElement csdlReferencedRoleEl = (XmlElement)csdlAssociation.SelectSingleNode("edm:End[not(@Role='" + csdlParentRole + "')]", _nsm);
				string csdlReferencedRole = csdlReferencedRoleEl.GetAttribute("Role");

				// The set ends are taken by position, first and second. Only the plain branch uses
				// them, to create the storage association set ends in that order, and the swap
				// below reverses it.
				XmlNodeList csdlAssocationSetEndPoints = csdlAssociationSet.SelectNodes("edm:End",_nsm);
				XmlElement csdlAssocationSetLeftEndPoint, csdlAssocationSetRightEndPoint;
				csdlAssocationSetLeftEndPoint = (XmlElement)csdlAssocationSetEndPoints[0];
				csdlAssocationSetRightEndPoint = (XmlElement)csdlAssocationSetEndPoints[1];

				string csdlParentMultiplicity = csdlParentRoleEl.GetAttribute("Multiplicity");
				string csdlReferencedMultiplicity = csdlReferencedRoleEl.GetAttribute("Multiplicity");
				bool followAssociationSetEnd = true;

				// When this set sits on the many end of a one-to-many link, or on the 0..1 end of a
				// 1:0..1 link, the roles, set ends and multiplicities are swapped together so that
				// "parent" is always the "1" end. For example, visiting Orders in Order * : 1
				// Customer makes Customer the parent and Order the referenced side.
				if (((csdlParentMultiplicity == "*") && ((csdlReferencedMultiplicity == "1") || (csdlReferencedMultiplicity == "0..1"))) || ((csdlParentMultiplicity == "0..1") && (csdlReferencedMultiplicity == "1")))
				{
					//Assigned 1:* as *:1, or 1:0..1 as 0..1:1, so flip assignments:
					Swap<XmlElement>(ref csdlParentRoleEl, ref csdlReferencedRoleEl);
					Swap<XmlElement>(ref csdlAssocationSetLeftEndPoint, ref csdlAssocationSetRightEndPoint);
					Swap<string>(ref csdlParentRole, ref csdlReferencedRole);
					Swap<string>(ref csdlParentMultiplicity, ref csdlReferencedMultiplicity);
					followAssociationSetEnd = true;
				}
				// After orientation, both 1:1 and 1:0..1 arrive here with the parent at "1", and
				// the referenced side is normalized to "0..1". For example, visiting Passport in
				// Person 1 : 0..1 Passport first gives "0..1" and "1", the swap makes Person the
				// parent, and this branch clears followAssociationSetEnd.
				if ((csdlParentMultiplicity == "1") && ((csdlReferencedMultiplicity == "1") || (csdlReferencedMultiplicity == "0..1")))
				{
					//really 1:0..1
					followAssociationSetEnd = false;
					csdlReferencedMultiplicity = "0..1";
				}
				else
				{
					followAssociationSetEnd = true;
				}

				// Unlike the entity-set lookup, this strips the namespace length without testing
				// the prefix, so End Type values must be qualified with the CSDL namespace.
				XmlElement csdlParentType = (XmlElement)csdlSchema.SelectSingleNode("edm:EntityType[@Name='" + csdlParentRoleEl.GetAttribute("Type").Substring(csdlNamespace.Length+1) + "']", _nsm);
				XmlElement csdlReferencedType = (XmlElement)csdlSchema.SelectSingleNode("edm:EntityType[@Name='" + csdlReferencedRoleEl.GetAttribute("Type").Substring(csdlNamespace.Length + 1) + "']", _nsm);

				// Storage types are reached through entity set mappings and storage sets, not by
				// name, so a type mapped to a differently named table is still found.
				XmlElement ssdlParentType = GetSSDLTypeFromCSDLType(csdlParentType, ssdlNamespace, csdlNamespace);
				XmlElement ssdlReferencedType = GetSSDLTypeFromCSDLType(csdlReferencedType, ssdlNamespace, csdlNamespace);

				string referencedQualifiedName = ssdlNamespace + "." + ssdlReferencedType.GetAttribute("Name");
				// The storage set whose EntityType is the referenced table becomes the
				// StoreEntitySet of the association set mapping. After the swap above this is the
				// many or 0..1 side, the table that holds the foreign key.
				string referencedSetName = ssdlEntityContainer.SelectSingleNode("ssdl:EntitySet[@EntityType='" + referencedQualifiedName + "']/@Name",_nsm).InnerText;

				//handle *:* case separately:
				if ((csdlParentMultiplicity == "*") && (csdlReferencedMultiplicity == "*"))
				{
					//must create 2 associations, 2 association sets, and 1 junction table
					AddSSDLManyToManyAssociation(
						csdlAssociationSet, csdlAssociation, ssdlSchema, ssdlEntityContainer, csdlParentRole, csdlReferencedRole,
						csdlParentMultiplicity, csdlReferencedMultiplicity,
						csdlParentType, csdlReferencedType, ssdlParentType, ssdlReferencedType, output, ssdlNamespace);
					// For many-to-many, the mapping is named after the association and stored on
					// the junction set, which has the same name. Both ends are prefixed with their
					// type names to match the junction's key columns.
					GetOrCreateAssocSetMapping(entityContainerMapping, csdlNamespace, csdlAssociationName, csdlParentType, csdlReferencedType, csdlParentRole, csdlReferencedRole, csdlAssociationName, output, true, true);
				}
				else
				{
					//create and association set if needed
					XmlElement ssdlAssociationSet = (XmlElement)ssdlEntityContainer.SelectSingleNode("ssdl:AssociationSet[@Name='" + csdlAssociationSetName + "']", _nsm);
					if (ssdlAssociationSet == null)
					{
						string ssdlAssocQualifiedName = ssdlNamespace + "." + csdlAssociationSetName;
						XmlElement[] endPoints = new XmlElement[2] { csdlAssocationSetLeftEndPoint, csdlAssocationSetRightEndPoint };
						ssdlAssociationSet = CreateSSDLAssociationSet(csdlAssociationSetName, ssdlAssocQualifiedName, ssdlEntityContainer, endPoints, output);
					}

					//set set mapping
					bool parentKeyColumnTaken = false;
					foreach (string parentKeyName in this.GetPKMembers(csdlParentType))
						if (ssdlReferencedType.SelectSingleNode("ssdl:Property[@Name='" + parentKeyName + "']", _nsm) != null)
							parentKeyColumnTaken = true;
					GetOrCreateAssocSetMapping(entityContainerMapping, csdlNamespace, csdlAssociationSetName, csdlParentType, csdlReferencedType, csdlParentRole, csdlReferencedRole, referencedSetName, output, followAssociationSetEnd && parentKeyColumnTaken, false);

					//create an association if needed
					XmlElement ssdlAssociation = (XmlElement)ssdlSchema.SelectSingleNode("ssdl:Association[@Name='" + csdlAssociationName + "']", _nsm);
					if (ssdlAssociation == null)
					{
						XmlElement[] endPoints = new XmlElement[2] { csdlParentRoleEl, csdlReferencedRoleEl };
						string[] multiplicity = new string[2] { csdlParentMultiplicity, csdlReferencedMultiplicity };
						ssdlAssociation = CreateSSDLAssociation(csdlAssociationName, ssdlSchema, endPoints, multiplicity, output);

						AddSSDLPlainConstraint(ssdlAssociation, csdlAssociation, csdlParentRole, csdlReferencedRole, 
							csdlParentMultiplicity, csdlReferencedMultiplicity, csdlParentType, csdlReferencedType,
							ssdlParentType, ssdlReferencedType, output);
					}
					
					// For one-to-one links, the storage constraint is copied back into the CSDL
					// association when the CSDL association has none.
					if (!followAssociationSetEnd)
					{
						CloneAssociationConstraint(csdlAssociation, ssdlAssociation, csdlParentRole, csdlReferencedRole);
					}
				}
			}

			outputString = output.ToString();
		}

		/// <summary>
		/// Adds a CSDL ReferentialConstraint with Principal and Dependent roles, only when the CSDL
		/// association has none. Its column names are copied verbatim from the storage constraint's
		/// PropertyRefs, so they name CSDL properties only where columns and properties share
		/// names.
		/// </summary>
		private void CloneAssociationConstraint(XmlElement csdlAssociation, XmlElement ssdlAssociation, string ssdlParentRoleName, string ssdlReferencedRoleName)
		{
			if (csdlAssociation.SelectSingleNode("edm:ReferentialConstraint", _nsm) == null)
			{
				XmlElement rcEl = _edmxFile.CreateElement("ReferentialConstraint", _edmNSURI);
				csdlAssociation.AppendChild(rcEl);

				// Collects the PropertyRefs under any Principal of the storage association's
				// constraints, in document order.
				XmlNodeList ssdlPrincipalCols = ssdlAssociation.SelectNodes(
					"ssdl:ReferentialConstraint/ssdl:Principal/ssdl:PropertyRef",
					_nsm);
				List<string> csdlPrincipalColNames =
					this.GetCSDLConstraintColumnListFromSSDL(ssdlPrincipalCols);

				XmlNodeList ssdlDependentCols = ssdlAssociation.SelectNodes(
					"ssdl:ReferentialConstraint/ssdl:Dependent/ssdl:PropertyRef",
					_nsm);
				List<string> csdlDependentColNames =
					this.GetCSDLConstraintColumnListFromSSDL(ssdlDependentCols);

				XmlElement principal = _edmxFile.CreateElement("Principal", _edmNSURI);
				principal.SetAttribute("Role", ssdlParentRoleName);
				rcEl.AppendChild(principal);

				EDMXUtils.AddConstraintColumns(_edmxFile, principal, csdlPrincipalColNames, _edmNSURI);

				XmlElement dependent = _edmxFile.CreateElement("Dependent", _edmNSURI);
				dependent.SetAttribute("Role", ssdlReferencedRoleName);
				rcEl.AppendChild(dependent);

				EDMXUtils.AddConstraintColumns(_edmxFile, dependent, csdlDependentColNames, _edmNSURI);
			}
		}

		/// <summary>
		/// Returns the Name attributes in node order; an empty node list yields an empty list.
		/// </summary>
		private List<string> GetCSDLConstraintColumnListFromSSDL(XmlNodeList ssdlConstraintColumns)
		{
			List<string> csdlConstraintColNames = new List<string>();
			foreach (XmlElement prop in ssdlConstraintColumns)
				csdlConstraintColNames.Add(prop.GetAttribute("Name"));
			return csdlConstraintColNames;
		}

		/// <summary>
		/// Used to exchange the parent and referenced values in one step so the roles, ends and
		/// multiplicities stay consistent with each other.
		/// </summary>
		private static void Swap<T>(ref T lhs, ref T rhs)
		{
			T temp = lhs;
			lhs = rhs;
			rhs = temp;
		}

		/// <summary>
		/// Finds the association set mapping by name, or creates it with two EndProperty children,
		/// parent first and then referenced. Each child maps every key member of its end type to a
		/// column, prefixed with that type's Name when the matching flag is set; for example,
		/// Customer with key Id gives CustomerId, or just Id without the flag.
		/// </summary>
		private XmlElement GetOrCreateAssocSetMapping(XmlElement entityContainerMapping,
			string csdlNamespace, string associationSetName,
			XmlElement parentCSDLType, XmlElement referencedCSDLType, string parentRole, string referencedRole, string referencedSetName,
			StringBuilder output,
			bool useParentPrefix, bool useRefPrefix)
		{
			XmlElement assocSetMapping = (XmlElement)entityContainerMapping.SelectSingleNode("map:AssociationSetMapping[@Name='" + associationSetName + "']", _nsm);
			if (assocSetMapping == null)
			{
				string qualifiedCSDLNAme = csdlNamespace + "." + associationSetName;
				assocSetMapping = this.CreateAssociationSetMapping(associationSetName, qualifiedCSDLNAme, referencedSetName, entityContainerMapping, output);

				//must set up member key members for both parent and referenced, using full column key lists in all cases
				string prefix = null;
				string csdlParentType = parentCSDLType.GetAttribute("Name");
				if (useParentPrefix)
					prefix = csdlParentType;
				else
					prefix = null;
				XmlNodeList keyPropertyRefs = parentCSDLType.SelectNodes("edm:Key/edm:PropertyRef", _nsm);
				this.CreateMapEndpoint(assocSetMapping, parentRole, keyPropertyRefs, prefix);

				string csdlReferencedType = referencedCSDLType.GetAttribute("Name");
				if (useRefPrefix)
					prefix = csdlReferencedType;
				else
					prefix = null;
				keyPropertyRefs = referencedCSDLType.SelectNodes("edm:Key/edm:PropertyRef", _nsm);
				this.CreateMapEndpoint(assocSetMapping, referencedRole, keyPropertyRefs, prefix);
			}
			return assocSetMapping;
		    }

		/// <summary>
		/// Adds a junction set and type named after the CSDL association, then two foreign-key
		/// associations and association sets named "FK_" + association + "_" + role. Each links one
		/// end type at "1" to the junction at "*". For example, association StudentCourse with
		/// roles Student and Course gives FK_StudentCourse_Student and FK_StudentCourse_Course.
		/// </summary>
		private void AddSSDLManyToManyAssociation(
			XmlElement csdlAssociationSet, XmlElement csdlAssociation, XmlElement ssdlSchema, XmlElement ssdlEntityContainer,
			string parentRole, string referencedRole, string parentMultiplicity, string referencedMultiplicity,
			XmlElement parentCSDLType, XmlElement referencedCSDLType, XmlElement parentSSDLType, XmlElement referencedSSDLType,
			StringBuilder output,
			string ssdlNamespace)
		{
			string csdlAssociationName = csdlAssociation.GetAttribute("Name");
			string ssdlAssocQualifiedName = ssdlNamespace + "." + csdlAssociationName;

			// The junction set's EntityType is the association name qualified with the SSDL
			// namespace, matching the junction type created next.
			this.GetOrCreateSSDLEntitySet(csdlAssociationName, ssdlAssocQualifiedName, ssdlEntityContainer, output);

			XmlElement[] endPointCSDLTypes = new XmlElement[2] { parentCSDLType, referencedCSDLType };
			List<List<string>> keyNames;
			// keyNames[0] holds the parent's prefixed key columns and keyNames[1] the referenced
			// side's, following the order of endPointCSDLTypes.
			this.GetOrCreateSSDLJunctionTableStorageType(csdlAssociationName, endPointCSDLTypes, ssdlSchema, output, out keyNames);

			XmlNodeList csdlAssocationSetEndPoints = csdlAssociationSet.SelectNodes("edm:End", _nsm);
			XmlNodeList csdlAssocationEndPoints = csdlAssociation.SelectNodes("edm:End", _nsm);

			//For parent side; create set, association and constraint
			//========================================================================================
			XmlElement oneSideEndpoint;
			string parentAssocSetName, parentAssocQualName;
			parentAssocSetName = "FK_" + csdlAssociationName + "_" + parentRole;
			parentAssocQualName = ssdlNamespace + "." + parentAssocSetName;
			XmlElement parentSsdlAssociationSet = (XmlElement)ssdlEntityContainer.SelectSingleNode("ssdl:AssociationSet[@Name='" + parentAssocSetName + "']", _nsm);
			if (parentSsdlAssociationSet == null)
			{
				// Created without ends; they are added explicitly just below.
				parentSsdlAssociationSet = CreateSSDLAssociationSet(parentAssocSetName, parentAssocQualName, ssdlEntityContainer, null, output);
				// Ends are taken by role: the parent role's End of the set and of the
				// association goes to the parent-side FK set, and the referenced role's End to
				// the referenced side.
				oneSideEndpoint = (XmlElement)csdlAssociationSet.SelectSingleNode("edm:End[@Role='" + parentRole + "']", _nsm);
				CreateSSDLAssocSetEndpoint(parentSsdlAssociationSet, oneSideEndpoint);
				// The junction end uses the association name both as its role and as its set.
				CreateSSDLAssocSetEndpoint(parentSsdlAssociationSet, csdlAssociationName, csdlAssociationName);
			}
			XmlElement parentSsdlAssociation = (XmlElement)ssdlSchema.SelectSingleNode("ssdl:Association[@Name='" + parentAssocSetName + "']", _nsm);
			if (parentSsdlAssociation == null)
			{
				parentSsdlAssociation = CreateSSDLAssociation(parentAssocSetName, ssdlSchema, null, null, output);
				oneSideEndpoint = (XmlElement)csdlAssociation.SelectSingleNode("edm:End[@Role='" + parentRole + "']", _nsm);
				// The real end type is resolved through the mappings and given "1". The junction
				// end's type is the SSDL-qualified association name, with "*".
				CreateSSDLAssociationEndpoint(parentSsdlAssociation, oneSideEndpoint, "1");
				CreateSSDLAssociationEndpoint(parentSsdlAssociation, csdlAssociationName, ssdlNamespace + "." + csdlAssociationName, "*");

				// The principal is the end type's unprefixed keys and the dependent is the
				// junction's prefixed columns. Both come from the same Key/PropertyRef order, so
				// the two lists stay aligned.
				AddSSDLReferentialConstraint(parentSsdlAssociation, oneSideEndpoint.GetAttribute("Role"), csdlAssociationName, this.GetPKMembers(parentCSDLType), keyNames[0]);
			}

            //For referenced side; create set, association and constraint
			//========================================================================================
			XmlElement manySideEndpoint;
			string referencedAssocSetName, referencedAssocQualName;
			referencedAssocSetName = "FK_" + csdlAssociationName + "_" + referencedRole;
			referencedAssocQualName = ssdlNamespace + "." + referencedAssocSetName;
			XmlElement referencedSsdlAssociationSet = (XmlElement)ssdlEntityContainer.SelectSingleNode("ssdl:AssociationSet[@Name='" + referencedAssocSetName + "']", _nsm);
			if (referencedSsdlAssociationSet == null)
			{
				referencedSsdlAssociationSet = CreateSSDLAssociationSet(referencedAssocSetName, referencedAssocQualName, ssdlEntityContainer, null, output);
				manySideEndpoint = (XmlElement)csdlAssociationSet.SelectSingleNode("edm:End[@Role='" + referencedRole + "']", _nsm);
				CreateSSDLAssocSetEndpoint(referencedSsdlAssociationSet, manySideEndpoint);
				CreateSSDLAssocSetEndpoint(referencedSsdlAssociationSet, csdlAssociationName, csdlAssociationName);
			}

			XmlElement referencedSsdlAssociation = (XmlElement)ssdlSchema.SelectSingleNode("ssdl:Association[@Name='" + referencedAssocSetName + "']", _nsm);
			if (referencedSsdlAssociation == null)
			{
				referencedSsdlAssociation = CreateSSDLAssociation(referencedAssocSetName, ssdlSchema, null, null, output);
				manySideEndpoint = (XmlElement)csdlAssociation.SelectSingleNode("edm:End[@Role='" + referencedRole + "']", _nsm);
				CreateSSDLAssociationEndpoint(referencedSsdlAssociation, manySideEndpoint, "1");
				CreateSSDLAssociationEndpoint(referencedSsdlAssociation, csdlAssociationName, ssdlNamespace + "." + csdlAssociationName, "*");

				// Same as the parent side, but using the referenced type's keys and keyNames[1].
				AddSSDLReferentialConstraint(referencedSsdlAssociation, manySideEndpoint.GetAttribute("Role"), csdlAssociationName, this.GetPKMembers(referencedCSDLType), keyNames[1]);
			}
		}

		/// <summary>
		/// Keeps the CSDL role and swaps the CSDL EntitySet for the storage set named by its
		/// mapping fragment.
		/// </summary>
		private XmlElement CreateSSDLAssocSetEndpoint(XmlElement ssdlAssociationSet, XmlElement csdlEndpoint)
		{
			string csdlRoleName = csdlEndpoint.GetAttribute("Role");
			string ssdlSetName = this.GetSSDLSetFromCSDLSet(csdlEndpoint.GetAttribute("EntitySet"));
			return CreateSSDLAssocSetEndpoint(ssdlAssociationSet, csdlRoleName, ssdlSetName);
		}

		private XmlElement CreateSSDLAssocSetEndpoint(XmlElement ssdlAssociationSet, string roleName, string setName)
		{
			XmlElement ssdlEndpoint = _edmxFile.CreateElement("End", _ssdlNSURI);
			ssdlEndpoint.SetAttribute("Role", roleName);
			ssdlEndpoint.SetAttribute("EntitySet", setName);
			ssdlAssociationSet.AppendChild(ssdlEndpoint);
			return ssdlEndpoint;
		}

		/// <summary>
		/// Chooses the columns for a plain constraint. An existing CSDL ReferentialConstraint
		/// supplies them per role. Otherwise a "1" or "0..1" end supplies its key members, and a
		/// "*" end gets new foreign-key columns copied from the other side's keys. For example,
		/// Customer (key Id) 1 : * Order gives parent [Id] and referenced [CustomerId] if Order
		/// already has Id, or [Id] if not.
		/// </summary>
		private void GetParentReferencedColumns(XmlElement csdlAssociation, string parentRole, string referencedRole, XmlElement parentCSDLType, XmlElement referencedCSDLType,
			XmlElement parentSSDLType, XmlElement referencedSSDLType, string parentMultiplicity, string referencedMultiplicity, 
			StringBuilder output, out List<string> parentColumns, out List<string> referencedColumns)
		{
			if (csdlAssociation.SelectSingleNode("edm:ReferentialConstraint", _nsm) != null)
			{
				parentColumns = this.GetConstraintMembers(csdlAssociation, parentRole);
				referencedColumns = this.GetConstraintMembers(csdlAssociation, referencedRole);
			}
			else if ((parentMultiplicity != "*") || (referencedMultiplicity != "*"))
			{
				if ((parentMultiplicity == "1") || (parentMultiplicity == "0..1"))
				{
					parentColumns = this.GetPKMembers(parentCSDLType);
				}
				else
				{
					// The first argument's keys are added as columns to the second argument's
					// storage type, so here the referenced keys go into the parent storage type.
					parentColumns = GetAndCreateFKMembers(referencedCSDLType, parentSSDLType, output);
				}
				if ((referencedMultiplicity == "1") || (referencedMultiplicity == "0..1"))
				{
					referencedColumns = this.GetPKMembers(referencedCSDLType);
				}
				else
				{
					referencedColumns = GetAndCreateFKMembers(parentCSDLType, referencedSSDLType, output);
				}
			}
			else//many to many
			{
				parentColumns = this.GetPKMembers(parentCSDLType);
				referencedColumns = this.GetPKMembers(referencedCSDLType);
			}
		}

		/// <summary>
		/// Resolves both column lists, which may add foreign-key columns to a storage type as a
		/// side effect, and then writes the constraint into the association.
		/// </summary>
		private XmlElement AddSSDLPlainConstraint(XmlElement ssdlAssociation, XmlElement csdlAssociation, string parentRole, string referencedRole,
			string parentMultiplicity, string referencedMultiplicity,
			XmlElement parentCSDLType, XmlElement referencedCSDLType, XmlElement parentSSDLType, XmlElement referencedSSDLType, StringBuilder output)
		{
			List<string> parentColumns = null;
			List<string> referencedColumns = null;
			GetParentReferencedColumns(csdlAssociation, parentRole, referencedRole, parentCSDLType, referencedCSDLType, parentSSDLType, referencedSSDLType,
				parentMultiplicity, referencedMultiplicity, output, out parentColumns, out referencedColumns);

			return AddSSDLReferentialConstraint(ssdlAssociation, parentRole, referencedRole, parentColumns, referencedColumns);
		}

		/// <summary>
		/// Writes ReferentialConstraint &gt; Principal (parent role) and Dependent (referenced
		/// role) under the storage association, handing each column list to
		/// EDMXUtils.AddConstraintColumns with the SSDL namespace. The lists pair up by position.
		/// </summary>
		private XmlElement AddSSDLReferentialConstraint(XmlElement ssdlAssociation, string parentRole, string referencedRole, List<string> parentColumns, List<string> referencedColumns)
		{
			XmlElement rc = _edmxFile.CreateElement("ReferentialConstraint", _ssdlNSURI);
			ssdlAssociation.AppendChild(rc);

			//Add end points, e.g. parent and referenced:
			XmlElement parent = _edmxFile.CreateElement("Principal", _ssdlNSURI);
			parent.SetAttribute("Role", parentRole);
			rc.AppendChild(parent);
			EDMXUtils.AddConstraintColumns(_edmxFile, parent, parentColumns, _ssdlNSURI);

			XmlElement referenced = _edmxFile.CreateElement("Dependent", _ssdlNSURI);
			referenced.SetAttribute("Role", referencedRole);
			rc.AppendChild(referenced);
			EDMXUtils.AddConstraintColumns(_edmxFile, referenced, referencedColumns, _ssdlNSURI);

			return rc;
		}

		/// <summary>
		/// Appends an Association and, when endPoints is given, one End per CSDL end using the
		/// multiplicity at the same index. With a null endPoints the caller adds the ends itself.
		/// </summary>
		private XmlElement CreateSSDLAssociation(string associationName, XmlElement ssdlSchema, XmlElement[] endPoints, string[] multiplicity, StringBuilder output)
		{
			XmlElement ssdlAssociation = _edmxFile.CreateElement("Association", _ssdlNSURI);
			ssdlAssociation.SetAttribute("Name", associationName);
			ssdlSchema.AppendChild(ssdlAssociation);
			output.AppendLine("Added SSDL association " + associationName);

			//Add end points, e.g. left and right:
			if (endPoints != null)
			{
				int index = 0;
				foreach (XmlElement endPoint in endPoints)
				{
					this.CreateSSDLAssociationEndpoint(ssdlAssociation, endPoint, multiplicity[index]);
					index++;
				}
			}

			return ssdlAssociation;
		}

		/// <summary>
		/// Keeps the CSDL role and resolves the End's CSDL type to the qualified storage EntityType
		/// through the mappings.
		/// </summary>
		private XmlElement CreateSSDLAssociationEndpoint(XmlElement ssdlAssociation, XmlElement csdlEndpoint, string multiplicity)
		{
			string csdlRoleName = csdlEndpoint.GetAttribute("Role");
			string ssdlTypeName = this.GetSSDLTypeNameFromCSDLTypeName(csdlEndpoint.GetAttribute("Type"));
			return this.CreateSSDLAssociationEndpoint(ssdlAssociation, csdlRoleName, ssdlTypeName, multiplicity);
		}

		/// <summary>
		/// Appends an End with the given role, type and multiplicity as they are.
		/// </summary>
		private XmlElement CreateSSDLAssociationEndpoint(XmlElement ssdlAssociation, string roleName, string typeName, string multiplicity)
		{
			XmlElement ssdlEndpoint = _edmxFile.CreateElement("End", _ssdlNSURI );
			ssdlEndpoint.SetAttribute("Role", roleName);
			ssdlEndpoint.SetAttribute("Type", typeName);

			ssdlEndpoint.SetAttribute("Multiplicity", multiplicity);
			
			ssdlAssociation.AppendChild(ssdlEndpoint);
			return ssdlEndpoint;
		}

		/// <summary>
		/// Adds an EndProperty named for the role, with one ScalarProperty per key member. The
		/// property keeps its name and the column gets the prefix in front; a null prefix is
		/// treated as empty.
		/// </summary>
		private void CreateMapEndpoint(XmlElement associationSetMapping, string roleName, XmlNodeList keyMembers, string prefix)
		{
			XmlElement refEndProperty = _edmxFile.CreateElement("EndProperty", _mapNSURI);
			refEndProperty.SetAttribute("Name", roleName);
			associationSetMapping.AppendChild(refEndProperty);

			foreach (XmlElement keyMember in keyMembers)
			{
				string keyMemberName = keyMember.GetAttribute("Name");
				XmlElement mapScalarProperty = _edmxFile.CreateElement("ScalarProperty", _mapNSURI);
				mapScalarProperty.SetAttribute("Name", keyMemberName);
				mapScalarProperty.SetAttribute("ColumnName", (prefix ?? "") + keyMemberName);
				refEndProperty.AppendChild(mapScalarProperty);
			}
		}

		/// <summary>
		/// Appends an AssociationSetMapping whose TypeName is the qualified CSDL name and whose
		/// StoreEntitySet is the table holding the link.
		/// </summary>
		private XmlElement CreateAssociationSetMapping(
			string associationSetName, string qualifiedCSDLAssociationSetName, string referencedSetName,
			XmlElement entityContainerMapping, StringBuilder output)
		{
			XmlElement mapAssocSetMap = _edmxFile.CreateElement("AssociationSetMapping", _mapNSURI);
			mapAssocSetMap.SetAttribute("Name", associationSetName);
			mapAssocSetMap.SetAttribute("TypeName", qualifiedCSDLAssociationSetName);
			mapAssocSetMap.SetAttribute("StoreEntitySet", referencedSetName);
			entityContainerMapping.AppendChild(mapAssocSetMap);
			output.AppendLine("Added CSDL to SSDL mapping for association set " + associationSetName);
			return mapAssocSetMap;
		}

		/// <summary>
		/// Appends an AssociationSet and, if endPoints is given, its ends in array order. The log
		/// uses Append so the role names share the line, for example "Added SSDL association set X
		/// A &lt;-&gt; B", and AppendLine ends it.
		/// </summary>
		private XmlElement CreateSSDLAssociationSet(string associationSetName, string qualifiedAssociationName, XmlElement ssdlEntityContainer, XmlElement[] endPoints, StringBuilder output)
		{
			XmlElement ssdlAssociationSet = _edmxFile.CreateElement("AssociationSet", _ssdlNSURI);
			ssdlAssociationSet.SetAttribute("Name", associationSetName);
			ssdlAssociationSet.SetAttribute("Association", qualifiedAssociationName);
			ssdlEntityContainer.AppendChild(ssdlAssociationSet);

			output.Append("Added SSDL association set " + associationSetName);
			
			//add role names of the end points to the output
			if (endPoints != null)
			{
				string seperator = " ";
				foreach (XmlElement endPoint in endPoints)
				{
					CreateSSDLAssocSetEndpoint(ssdlAssociationSet, endPoint);
					string roleName = endPoint.GetAttribute("Role");
					output.Append(seperator + roleName);
					seperator = " <-> ";
				}
			}

			output.AppendLine();
			return ssdlAssociationSet;
		}


		/// <summary>
		/// For each key member of the first type, adds a column to the second storage type and
		/// returns the names in key order. A taken name is prefixed with the first type's Name, and
		/// if that is also taken a counter starting at 1 is appended until the name is free; for
		/// example, Id becomes CustomerId and then CustomerId1. Facets are copied from the key's
		/// CSDL Property.
		/// </summary>
		private List<string> GetAndCreateFKMembers(XmlElement referencedCSDLType, XmlElement parentSSDLType, StringBuilder output)
		{
			List<string> columnNames = new List<string>();
			foreach (XmlElement referencedKeyMemberEl in referencedCSDLType.SelectNodes("edm:Key/edm:PropertyRef", _nsm))
			{
				string refKeyMemberName = referencedKeyMemberEl.GetAttribute("Name");
				XmlElement refKeyMemberProp = (XmlElement)referencedCSDLType.SelectSingleNode("edm:Property[@Name='" + refKeyMemberName + "']", _nsm);

				if (parentSSDLType.SelectSingleNode("ssdl:Property[@Name='" + refKeyMemberName + "']", _nsm) != null)
					refKeyMemberName = referencedCSDLType.GetAttribute("Name") + refKeyMemberName;

				int nameSuffix = 1;
				string tempMemberName = refKeyMemberName;
				while (parentSSDLType.SelectSingleNode("ssdl:Property[@Name='" + tempMemberName + "']", _nsm) != null)
				{
					tempMemberName = refKeyMemberName + nameSuffix.ToString();
					nameSuffix++;
				}
				if (tempMemberName != refKeyMemberName) {
					refKeyMemberName = tempMemberName;
				}

				columnNames.Add(refKeyMemberName);

				this.AddSSDLTypeMember(parentSSDLType, refKeyMemberName, this.IsMemberNullable(refKeyMemberProp), this.MemberMaxLength(refKeyMemberProp), this.MemberSSDLType(refKeyMemberProp));

				output.AppendLine("Added foreign key member " + refKeyMemberName + " to " + parentSSDLType.GetAttribute("Name"));
			}
			return columnNames;
		}

		/// <summary>
		/// Qualifies the CSDL type name, resolves the storage type through the mappings, strips the
		/// SSDL namespace, and returns the matching storage EntityType, or null if the schema has
		/// none.
		/// </summary>
		private XmlElement GetSSDLTypeFromCSDLType(XmlElement csdlType, string ssdlNamespace, string csdlNamespace)
		{
			string qualifiedSSDLTypeName = this.GetSSDLTypeNameFromCSDLTypeName(csdlNamespace + "." + csdlType.GetAttribute("Name"));
			if (qualifiedSSDLTypeName.StartsWith(ssdlNamespace))
				qualifiedSSDLTypeName = qualifiedSSDLTypeName.Substring(ssdlNamespace.Length + 1);
			return (XmlElement)_edmxFile.DocumentElement.SelectSingleNode("edmx:Runtime/edmx:StorageModels/ssdl:Schema/ssdl:EntityType[@Name='" + qualifiedSSDLTypeName + "']", _nsm);
		}

		/// <summary>
		/// Takes the first mapping fragment whose EntityTypeMapping TypeName is either
		/// "IsTypeOf(name)" or the bare name, reads its StoreEntitySet, and returns that storage
		/// set's qualified EntityType. A mapping must exist, since InnerText is read from the
		/// result directly.
		/// </summary>
		private string GetSSDLTypeNameFromCSDLTypeName(string csdlEntityTypeName)
		{
			string ssdlEntitySetName = _edmxFile.DocumentElement.SelectSingleNode("edmx:Runtime/edmx:Mappings/map:Mapping/map:EntityContainerMapping/map:EntitySetMapping/map:EntityTypeMapping[@TypeName='IsTypeOf(" + csdlEntityTypeName + ")' or @TypeName='" + csdlEntityTypeName + "']/map:MappingFragment/@StoreEntitySet", _nsm).InnerText;
			XmlElement ssdlEntitySetEl = (XmlElement)_edmxFile.DocumentElement.SelectSingleNode("edmx:Runtime/edmx:StorageModels/ssdl:Schema/ssdl:EntityContainer/ssdl:EntitySet[@Name='" + ssdlEntitySetName + "']", _nsm);
			return ssdlEntitySetEl.GetAttribute("EntityType");
		}

		/// <summary>
		/// Returns the StoreEntitySet of the mapping named after the CSDL set, which must exist.
		/// </summary>
		private string GetSSDLSetFromCSDLSet(string csdlEntitySetName)
		{
			return _edmxFile.DocumentElement.SelectSingleNode("edmx:Runtime/edmx:Mappings/map:Mapping/map:EntityContainerMapping/map:EntitySetMapping[@Name='" + csdlEntitySetName + "']/map:EntityTypeMapping/map:MappingFragment/@StoreEntitySet", _nsm).InnerText;
		}

		/// <summary>
		/// Returns the key member names in Key/PropertyRef order; a type with no Key gives an empty
		/// list.
		/// </summary>
		private List<string> GetPKMembers(XmlElement csdlEntityType)
		{
			List<string> memberNames = new List<string>();
			foreach (XmlElement keyMemberEl in csdlEntityType.SelectNodes("edm:Key/edm:PropertyRef", _nsm))
			{
				memberNames.Add(keyMemberEl.GetAttribute("Name"));
			}
			return memberNames;
		}

		/// <summary>
		/// edm:* matches Principal or Dependent, whichever carries the role, and the names are
		/// returned in document order.
		/// </summary>
		private List<string> GetConstraintMembers(XmlElement csdlAssociation, string roleName)
		{
			List<string> memberNames = new List<string>();
			foreach (XmlElement memberEl in csdlAssociation.SelectNodes("edm:ReferentialConstraint/edm:*[@Role='" + roleName + "']/edm:PropertyRef", _nsm))
			{
				memberNames.Add(memberEl.GetAttribute("Name"));
			}
			return memberNames;
		}
	}
}
