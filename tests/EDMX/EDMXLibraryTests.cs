/*
 * Exercises EDMXFile and the storage and conceptual query objects that the model comparer calls,
 * over sample .edmx files deployed beside the test assembly. One test loads a clean V3 model and
 * expects every comparer query to report nothing, another loads a V2 model with known drift and
 * checks each difference reported, and a third repairs that drift by adding the missing
 * association, saves a temporary copy, reloads it and expects the difference gone. Each test
 * builds its own EDMXFile, so no state is shared, and only the save test writes, to a copy it
 * deletes afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GarbelioEDMXTools;
using Xunit;

namespace Tests.EDMX
{
    /// <summary>
    /// GarbelioEDMXTools through the calls the model comparer makes, over the sample files beside this one.
    /// </summary>
    public class EDMXLibraryTests
    {
        /// <summary>
        /// Resolves a sample under the EDMX folder of the test run's base directory, so the .edmx
        /// files must be copied to the build output.
        /// </summary>
        private static string Sample(string name)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "EDMX", name);
        }

        /// <summary>
        /// One empty array passed for every exclusion argument of the queries, so each query
        /// considers the whole model.
        /// </summary>
        private static readonly string[] None = new string[0];

        [Fact]
        public void LoadsModelWithInheritanceJunctionAndViewAndFindsNothingUnmapped()
        {
            EDMXFile edmx = new EDMXFile(Sample("School5.edmx"));

            Assert.Equal(EDMXVersionEnum.V3, edmx.EDMXVersion);
            Assert.Empty(edmx.ModelErrors);
            ModelEntityType student = edmx.ConceptualModel.EntityTypes.Single(t => t.Name == "Student");
            Assert.Equal("Person", student.BaseType.Name);
            // Assert.Same checks identity: the derived type reports the model's first entity set
            // object as its own.
            Assert.Same(edmx.ConceptualModel.EntitySets.First(), student.EntitySet);
            // Sequence equality is element by element, so the order of the member list is asserted
            // as well as its contents.
            Assert.Equal(new[] { "PersonId", "Name", "Grade" }, student.MemberProperties.Select(m => m.Name));
            StoreEntitySet view = edmx.StorageModel.EntitySets.Single(s => s.Name == "CourseCount");
            Assert.Equal(StoreTypeEnum.View, view.StoreType);
            Assert.Equal("dbo.CourseCount", view.Schema + "." + view.TableName);
            Assert.True(edmx.StorageModel.EntitySets.Single(s => s.Name == "StudentCourse").IsJunctionCandidate);

            // The comparer's queries: a mapped junction, its foreign keys and the table per type link are not differences.
            StorageModelQueries store = edmx.StorageModel.Queries;
            ConceptualModelQueries model = edmx.ConceptualModel.Queries;
            // With every filter empty, any unmapped set, column, foreign key or changed column in
            // the model would make one of these fail.
            Assert.Empty(store.GetUnmappedEntitySets(None));
            Assert.Empty(store.GetUnmappedScalarMembers(None, None, None));
            Assert.Empty(store.GetMissingAssociations(None, None));
            // Every boolean argument is true here, the widest form of the changed-member query.
            Assert.Empty(store.GetChangedScalarMembers(None, None, None, true, true, true, true, true));
            Assert.Empty(model.GetUnmappedEntitySets());
            Assert.Empty(model.GetUnmappedEntitySubTypes(None, None));
            Assert.Empty(model.GetUnmappedScalarMembers(None, None, None));
            Assert.Empty(model.GetMissingAssociations(None, None));
        }

        [Fact]
        public void FindsUnmappedColumnChangedMemberAndMissingAssociation()
        {
            EDMXFile edmx = new EDMXFile(Sample("Shop4.edmx"));

            Assert.Equal(EDMXVersionEnum.V2, edmx.EDMXVersion);
            // Single throws unless exactly one unmapped column exists, so an extra or missing
            // difference fails here.
            StoreMemberProperty notes = edmx.StorageModel.Queries.GetUnmappedScalarMembers(None, None, None).Single();
            Assert.Equal("Order.Notes", notes.EntityType.Name + "." + notes.Name);
            Assert.Equal("nvarchar", notes.DataType);
            Assert.Equal(-1, notes.MaxLength);

            Tuple<ModelMemberProperty, IEnumerable<StoreMemberProperty>> changed = edmx.ConceptualModel.Queries
                .GetChangedScalarMembers(None, None, None, true, false, false, false, false).Single();
            Assert.Equal("Name", changed.Item1.Name);
            Assert.Equal("nvarchar(100) NOT NULL", changed.Item2.Single().DataTypeDescription);
            // Naming the container-qualified set in the first filter removes the only change, so a
            // filtered set's members are skipped.
            Assert.Empty(edmx.ConceptualModel.Queries.GetChangedScalarMembers(new[] { "ShopEntities.Customers" }, None, None, true, false, false, false, false));

            Assert.Equal("FK_Order_Customer", edmx.StorageModel.Queries.GetMissingAssociations(None, None).Single().Name);
        }

        [Fact]
        public void AssociationAddedFromStoreForeignKeySurvivesSaveAndReload()
        {
            // A fresh temporary copy keeps the sample untouched and lets parallel runs avoid each
            // other's file.
            string file = Path.Combine(Path.GetTempPath(), "edmx-" + Guid.NewGuid().ToString("N") + ".edmx");
            File.Copy(Sample("Shop4.edmx"), file);
            try
            {
                // As the comparer's AddModelAssociation: ends and keys found through the mapping.
                EDMXFile edmx = new EDMXFile(file);
                StoreAssociationSet fk = edmx.StorageModel.Queries.GetMissingAssociations(None, None).Single();
                // The from-side mapping is the one whose member mappings include the foreign key's
                // first column, since the from set may have more than one mapping.
                EntitySetMapping fromMapping = fk.FromEntitySet.EntitySetMappings.Single(m => m.MemberMappings.Any(mm => mm.Item1 == fk.Keys.First().Item1));
                EntitySetMapping toMapping = fk.ToEntitySet.EntitySetMappings.Single();
                ModelEntityType fromType = fromMapping.EntityTypeFor(fk.FromEntitySet);
                ModelEntityType toType = toMapping.EntityTypeFor(fk.ToEntitySet);
                // Each store column pair becomes a pair of model properties, chosen as the first
                // property whose StoreMembers contain that column; First throws if none does.
                List<Tuple<ModelMemberProperty, ModelMemberProperty>> keys = fk.Keys.Select(k => new Tuple<ModelMemberProperty, ModelMemberProperty>(
                    fromType.MemberProperties.First(m => m.StoreMembers.Contains(k.Item1)),
                    toType.MemberProperties.First(m => m.StoreMembers.Contains(k.Item2)))).ToList();
                Assert.Equal(MultiplicityTypeEnum.MANY, fk.FromMultiplicity);
                edmx.ConceptualModel.AddAssociation(fk.Name, fromMapping.ModelEntitySet, toMapping.ModelEntitySet, fromType, toType,
                    fk.FromMultiplicity, fk.ToMultiplicity, "Customer", "Orders", keys);
                edmx.Save(file);

                // Reloading from disk makes the assertions test what Save wrote, not the in-memory
                // model.
                EDMXFile reloaded = new EDMXFile(file);
                ModelAssociationSet association = reloaded.ConceptualModel.AssociationSets.Single();
                Assert.Equal("Orders", association.FromEntitySet.Name);
                Assert.Equal(MultiplicityTypeEnum.One, association.ToMultiplicity);
                Assert.Equal("CustomerId=CustomerId", string.Join(",", association.Keys.Select(k => k.Item1.Name + "=" + k.Item2.Name)));
                // The "Customer" name passed to AddAssociation comes back as the navigation
                // property on Order.
                Assert.Equal("Customer", reloaded.ConceptualModel.EntityTypes.Single(t => t.Name == "Order").NavigationProperties.Single().Name);
                // Both sides must now agree: the store no longer reports the key missing and the
                // model reports no changed association.
                Assert.Empty(reloaded.StorageModel.Queries.GetMissingAssociations(None, None));
                Assert.Empty(reloaded.ConceptualModel.Queries.GetChangedAssociations(None, None));
            }
            finally
            {
                // Runs even when an assertion fails, so no temporary file is left behind.
                File.Delete(file);
            }
        }

        [Fact]
        public void RefusesEntityFrameworkV1File()
        {
            // The constructor itself throws for this sample, before any model is exposed.
            Assert.Throws<NotSupportedException>(() => new EDMXFile(Sample("Old35.edmx")));
        }
    }
}
