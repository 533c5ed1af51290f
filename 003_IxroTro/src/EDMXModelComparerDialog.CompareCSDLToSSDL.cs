/*
 * Compares the conceptual (CSDL) and storage (SSDL) models of the loaded EDMX file in both
 * directions, each check switched on or off by _compareOptions. The CSDL pass looks for unmapped
 * entity sets and subtypes, unmapped scalar members, changed members, and missing or changed
 * associations. The SSDL pass does the same from the storage side, without subtypes. Each pass
 * builds one text report for WriteLog, records its findings in _modelDiffReport and hands its
 * result lists to a tree builder, where a null list means the check was disabled. Any exception is
 * posted through _uiContext, which marks both tree roots as failed.
 */
#region usings

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using GarbelioEDMXTools;

#endregion

namespace IxroTro
{
	internal partial class EDMXModelComparerDialog : Form
	{
		private void CompareCSDLToSSDL(object state)
		{
			// A call that arrives while the flag is set returns at once and leaves the flag alone,
			// so only the running call clears it.
			if (_comparingSchemaToSchema) return;
			try
			{
				// The flag is set inside the try so that the finally clears it even if the report
				// setup throws.
				_comparingSchemaToSchema = true;
				var report = new StringBuilder();
				report.AppendLine("CSDL => SSDL differences:\r\n");

				// These are configured names, matched below against each set's FullName with a
				// case-insensitive comparison.
				var ignoreEntitySets = _compareOptions.CSDL.IgnoreEntitySets.Select(n => n.Name).ToList();
				var ignoreEntityTypes = _compareOptions.CSDL.IgnoreEntityTypes.Select(n => n.Name).ToList();

				List<ModelEntitySet> unmappedEntitySets = null;
				unmappedEntitySets = (from es in EDMXFile.ConceptualModel.Queries.GetUnmappedEntitySets()
															where !ignoreEntitySets.Any(ign => ign.Equals(es.FullName, StringComparison.InvariantCultureIgnoreCase))
															select es).ToList();
				// Subtypes are queried even when the entity check is off; the result is then
				// dropped in the else branch.
				var unmappedEntityTypes = EDMXFile.ConceptualModel.Queries.GetUnmappedEntitySubTypes(ignoreEntitySets, ignoreEntityTypes).ToList();

				if (_compareOptions.CSDL.EntitiesNotInSSDL)
				{
					if (unmappedEntitySets.Any())
					{
						report.AppendLine(String.Join("\r\n",
							(from set in unmappedEntitySets
							 select "Unmapped CSDL entity set: " + set.Name).ToArray()));
						_modelDiffReport.AddUnmappedCSDLEntitySets(unmappedEntitySets);
					}
					if (unmappedEntityTypes.Any())
					{
						// Each line lists the type and then each base type name, separated by " :
						// ". A type Dog with base types Animal and Pet gives "Unmapped CSDL entity
						// type: Dog : Animal : Pet".
						report.AppendLine(String.Join("\r\n",
							(from type in unmappedEntityTypes
							 select "Unmapped CSDL entity type: " + type.Name + " : " + String.Join(" : ", (from t in type.BaseTypes
																																							select t.Name).ToArray())).
								ToArray()));
						_modelDiffReport.AddUnmappedCSDLEntitySubTypes(unmappedEntityTypes);
					}
				}
				else
				{
					// Nulling both lists tells BuildUnmappedCSDLTree that this check was disabled.
					// It also keeps these sets out of the ignore list built next.
					unmappedEntitySets = null;
					unmappedEntityTypes = null;
				}
				// The member checks skip sets that were already reported as wholly unmapped. With
				// configured {"A"} and one unmapped set whose FullName is "NS.B", the list becomes
				// {"A", "NS.B"}. Union also drops duplicates.
				ignoreEntitySets = _compareOptions.CSDL.IgnoreEntitySets.Select(v => v.Name)
					.Union((unmappedEntitySets ?? new List<ModelEntitySet>()).Select(n => n.FullName)).ToList();

				List<ModelMemberProperty> unmappedMembers = null;
				if (_compareOptions.CSDL.MembersNotInSSDL)
				{
					unmappedMembers = EDMXFile.ConceptualModel.Queries.GetUnmappedScalarMembers(
						ignoreEntitySets,
						_compareOptions.CSDL.IgnoreEntityTypes.Select(v => v.Name),
						_compareOptions.CSDL.IgnoreMembers.Select(v => v.Name)).ToList();
					if (unmappedMembers.Any())
					{
						// Missing entity types, names or type descriptions are written as
						// "[unknown]", so one incomplete member does not stop the whole report.
						report.AppendLine(String.Join("\r\n",
							(from mem in unmappedMembers
							 select "Unmapped CSDL scalar member: " + (mem.EntityType != null ? mem.EntityType.Name : "[unknown]") + "." +
											(mem.Name ?? "[unknown]") + " " + (mem.TypeDescription ?? "[unknown]")).ToArray()));
						_modelDiffReport.AddUnmappedCSDLMembers(unmappedMembers);
					}
				}

				List<Tuple<ModelMemberProperty, IEnumerable<StoreMemberProperty>>> unmappedChangedMembers = null;
				// One switch enables this check. The five flags passed below pick which aspects of
				// a member (type, key membership, store-generated pattern, default, collation)
				// count as a difference.
				if (_compareOptions.CSDLvsSSDL.Any)
				{
					unmappedChangedMembers = EDMXFile.ConceptualModel.Queries.GetChangedScalarMembers(
																	 ignoreEntitySets,
																	 _compareOptions.CSDL.IgnoreEntityTypes.Select(v => v.Name),
																	 _compareOptions.CSDL.IgnoreMembers.Select(v => v.Name),
																	 _compareOptions.CSDLvsSSDL.MemberType,
																	 _compareOptions.CSDLvsSSDL.KeyMembership,
																	 _compareOptions.CSDLvsSSDL.StoreGeneratedPattern,
																	 _compareOptions.CSDLvsSSDL.DefaultValue,
																	 _compareOptions.CSDLvsSSDL.Collation)
																 .ToList();
					if (unmappedChangedMembers.Any())
					{
						// Each CSDL member is paired with all its matching SSDL members, comma
						// separated, as in "CSDL member: E.P <type> differs from SSDL member (T.C
						// <type>, T.D <type>)".
						report.AppendLine(String.Join("\r\n",
							(from mem in unmappedChangedMembers
							 select "CSDL member: " + (mem.Item1 != null && mem.Item1.EntityType != null
								? mem.Item1.EntityType.Name + "." + mem.Item1.Name + " " + mem.Item1.TypeDescription : "[unknown]") + " differs from SSDL member (" +
								 (mem.Item2 != null
										? String.Join(", ", mem.Item2.Select(
											sm => (sm.EntityType != null ? sm.EntityType.Name : "[unknown]") + "." + sm.Name + " " + sm.DataTypeDescription)) : "[unknown]") + ")").ToArray()));
						_modelDiffReport.AddChangedCSDLMembers(unmappedChangedMembers);
					}
				}

				List<ModelAssociationSet> missingAssociations = null;
				List<ModelAssociationSet> changedAssociations = null;
				if (_compareOptions.CSDL.AssociationsNotInSSDL)
				{
					// The list is reset to only the configured names, so the association checks do
					// not filter out the unmapped sets added above.
					ignoreEntitySets = _compareOptions.CSDL.IgnoreEntitySets.Select(v => v.Name).ToList();
					var ignoreAssociations = _compareOptions.CSDL.IgnoreAssociations.Select(v => v.Name).ToList();
					missingAssociations = EDMXFile.ConceptualModel.Queries.GetMissingAssociations(ignoreEntitySets,
																	 ignoreAssociations).ToList();
					if (missingAssociations.Any())
					{
						report.AppendLine(String.Join("\r\n",
							(from assoc in missingAssociations
							 select "Conceptual model association " + assoc.Name + "(" +
											(assoc.FromEntitySet != null ? assoc.FromEntitySet.Name : "[unknown]") + " <-> " +
											(assoc.ToEntitySet != null ? assoc.ToEntitySet.Name : "[unknown]") +
											") does not have a corresponding storage model member.").ToArray()));
						_modelDiffReport.AddMissingCSDLAssociations(missingAssociations);
					}
					changedAssociations = EDMXFile.ConceptualModel.Queries.GetChangedAssociations(ignoreEntitySets,
																	 ignoreAssociations).ToList();
					if (changedAssociations.Any())
					{
						// Each key tuple contributes its Item1 name to the left list and its Item2
						// name to the right. Keys (A,X) and (B,Y) print as "(A, B <-> X, Y)".
						report.AppendLine(String.Join("\r\n",
							(from assoc in changedAssociations
							 select "Conceptual model association " + assoc.Name + "(" +
											(assoc.FromEntitySet != null ? assoc.FromEntitySet.Name : "[unknown]") + " <-> " +
											(assoc.ToEntitySet != null ? assoc.ToEntitySet.Name : "[unknown]") +
											") has different key members (" +
											String.Join(", ", (from k in assoc.Keys
																				 select (k.Item1 != null ? k.Item1.Name : "[unknown]"))) + " <-> " +
											String.Join(", ", (from k in assoc.Keys
																				 select (k.Item2 != null ? k.Item2.Name : "[unknown]"))) +
												") than the corresponding storage model association " + (assoc.StoreAssociationSet != null ? assoc.StoreAssociationSet.Name : "[unknown]") + ".").ToArray()));
						_modelDiffReport.AddChangedCSDLAssociations(changedAssociations);
					}
				}
				// The CSDL report is logged before the tree is built and before the SSDL pass
				// starts, so it stays logged even if a later step throws.
				WriteLog(report.ToString());

				report = new StringBuilder();
				report.AppendLine("SSDL => CSDL differences:\r\n");

				// Disabled checks arrive here as null lists.
				BuildUnmappedCSDLTree(unmappedEntitySets, unmappedEntityTypes, unmappedMembers,
															unmappedChangedMembers, missingAssociations, changedAssociations);

				// Unlike the CSDL pass, unmapped store sets are always queried. They are also
				// added to the ignore list whether or not EntitiesNotInCSDL is on, so the member
				// checks below skip them in both cases.
				ignoreEntitySets = _compareOptions.SSDL.IgnoreEntitySets.Select(v => v.Name).ToList();
				var unmappedStoreEntitySets = EDMXFile.StorageModel.Queries.GetUnmappedEntitySets(ignoreEntitySets).ToList();
				ignoreEntitySets = ignoreEntitySets.Union(unmappedStoreEntitySets.Select(n => n.FullName)).ToList();

				// When this check is off, the list is nulled after it has already fed the ignore
				// list.
				if (_compareOptions.SSDL.EntitiesNotInCSDL)
				{
					if (unmappedStoreEntitySets.Any())
					{
						report.AppendLine(String.Join("\r\n",
							(from set in unmappedStoreEntitySets
							 select "Unmapped SSDL entity set: " + set.Name).ToArray()));
						_modelDiffReport.AddUnmappedSSDLEntitySets(unmappedStoreEntitySets);
					}
				}
				else
					unmappedStoreEntitySets = null;

				List<StoreMemberProperty> unmappedStoreMembers = null;
				if (_compareOptions.SSDL.MembersNotInCSDL)
				{
					unmappedStoreMembers = EDMXFile.StorageModel.Queries.GetUnmappedScalarMembers(ignoreEntitySets,
						_compareOptions.SSDL.IgnoreEntityTypes.Select(v => v.Name),
						_compareOptions.SSDL.IgnoreMembers.Select(v => v.Name)).ToList();
					if (unmappedStoreMembers.Any())
					{
						report.AppendLine(String.Join("\r\n",
							(from mem in unmappedStoreMembers
							 select "Unmapped SSDL scalar member: " + (mem.EntityType != null ? mem.EntityType.Name : "[Unknown]") + "." +
										 mem.Name).ToArray()));
						_modelDiffReport.AddUnmappedSSDLMembers(unmappedStoreMembers);
					}
				}

				List<Tuple<StoreMemberProperty, IEnumerable<ModelMemberProperty>>> changedStoreMembers = null;
				if (_compareOptions.CSDLvsSSDL.Any)
				{
					changedStoreMembers = EDMXFile.StorageModel.Queries.GetChangedScalarMembers(ignoreEntitySets,
						_compareOptions.SSDL.IgnoreEntityTypes.Select(v => v.Name),
						_compareOptions.SSDL.IgnoreMembers.Select(v => v.Name),
						_compareOptions.CSDLvsSSDL.MemberType,
						_compareOptions.CSDLvsSSDL.KeyMembership,
						_compareOptions.CSDLvsSSDL.StoreGeneratedPattern,
						_compareOptions.CSDLvsSSDL.DefaultValue,
						_compareOptions.CSDLvsSSDL.Collation).ToList();
					if (changedStoreMembers.Any())
					{
						// This mirrors the CSDL change report with the roles swapped: one SSDL
						// member, then each matching CSDL member with its TypeDescription.
						report.AppendLine(String.Join("\r\n",
							(from mem in changedStoreMembers
							 select "SSDL member: " + (mem.Item1 != null && mem.Item1.EntityType != null
								? mem.Item1.EntityType.Name + "." + mem.Item1.Name + " " + mem.Item1.DataTypeDescription : "[unknown]") + " differs from CSDL member (" +
								 (mem.Item2 != null
										? String.Join(", ", mem.Item2.Select(
											mm => (mm.EntityType != null ? mm.EntityType.Name : "[unknown]") + "." + mm.Name + " " + mm.TypeDescription)) : "[unknown]") + ")").ToArray()));
						_modelDiffReport.AddChangedSSDLMembers(changedStoreMembers);
					}
				}
				List<StoreAssociationSet> missingStoreAssociations = null;
				List<StoreAssociationSet> changedStoreAssociations = null;
				if (_compareOptions.SSDL.AssociationsNotInCSDL)
				{
					// As on the CSDL side, the association checks use only the configured SSDL
					// ignore names.
					ignoreEntitySets = _compareOptions.SSDL.IgnoreEntitySets.Select(v => v.Name).ToList();
					var ignoreAssociations = _compareOptions.SSDL.IgnoreAssociations.Select(v => v.Name).ToList();
					// The association ignore names are passed as a new Select over the same
					// options, which gives the same names as ignoreAssociations.
					missingStoreAssociations = EDMXFile.StorageModel.Queries.GetMissingAssociations(ignoreEntitySets, _compareOptions.SSDL.IgnoreAssociations.Select(v => v.Name)).ToList();
					if (missingStoreAssociations.Any())
					{
						report.AppendLine(String.Join("\r\n",
							(from assoc in missingStoreAssociations
							 select "Storage model association " + assoc.Name + "(" +
											(assoc.FromEntitySet != null ? assoc.FromEntitySet.Name : "[unknown]") + " <-> " +
											(assoc.ToEntitySet != null ? assoc.ToEntitySet.Name : "[unknown]") +
											") does not have a corresponding conceptual model member.").ToArray()));
						_modelDiffReport.AddMissingSSDLAssociations(missingStoreAssociations);
					}
					changedStoreAssociations = EDMXFile.StorageModel.Queries.GetChangedAssociations(ignoreEntitySets, ignoreAssociations).ToList();
					if (changedStoreAssociations.Any())
					{
						report.AppendLine(String.Join("\r\n",
							(from assoc in changedStoreAssociations
							 select "Storage model association " + assoc.Name + "(" +
											(assoc.FromEntitySet != null ? assoc.FromEntitySet.Name : "[unknown]") + " <-> " +
											(assoc.ToEntitySet != null ? assoc.ToEntitySet.Name : "[unknown]") +
											") has different key members (" +
											String.Join(", ", (from k in assoc.Keys
																				 select (k.Item1 != null ? k.Item1.Name : "[unknown]"))) + " <-> " +
											String.Join(", ", (from k in assoc.Keys
																				 select (k.Item2 != null ? k.Item2.Name : "[unknown]"))) +
												") than the corresponding conceptual model association " + (assoc.ModelAssociationSet != null ? assoc.ModelAssociationSet.Name : "[unknown]") + ".").ToArray()));
						_modelDiffReport.AddChangedSSDLAssociations(changedStoreAssociations);
					}
				}
				// The SSDL tree is built before its report is logged, so a failure here leaves
				// only the CSDL report in the log.
				BuildUnmappedSSDLTree(unmappedStoreEntitySets, unmappedStoreMembers,
															changedStoreMembers, missingStoreAssociations, changedStoreAssociations);


				WriteLog(report.ToString());
			}
			catch (Exception ex)
			{
				// The handler is posted to the captured UI context, so the tree nodes are changed
				// on that context and not on the calling thread.
				_uiContext.Post(new SendOrPostCallback((object a) =>
				{
					try
					{
						// Both roots are found by the "{root}" key. If either lookup or text
						// change throws, the inner catch still reports the original exception.
						_ssdlNodes["{root}"].Text = "Failed...";
						_csdlNodes["{root}"].Text = "Failed...";
						ReportError(ex);
					}
					catch { ReportError(ex); }
				}), null);
			}
			finally
			{
				// The guard flag is cleared on every exit of the run that set it, including after
				// an exception.
				_comparingSchemaToSchema = false;
			}
		}
	}
}
