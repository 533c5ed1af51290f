/*
 * Holds the settings for comparing a conceptual model against a storage model. There are four
 * flags named for kinds of items not in SSDL, and six lists of IgnoreItem entries naming entity
 * sets, entity types, members, associations, functions and function parameters to leave out.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace IxroTro
{
    public class CSDLCompareOptions
    {
        public bool EntitiesNotInSSDL { get; set; }
        public bool MembersNotInSSDL { get; set; }
        public bool AssociationsNotInSSDL { get; set; }
        public bool FunctionsNotInSSDL { get; set; }

        public List<IgnoreItem> IgnoreEntitySets { get; set; }
        public List<IgnoreItem> IgnoreEntityTypes { get; set; }
        public List<IgnoreItem> IgnoreMembers { get; set; }
        public List<IgnoreItem> IgnoreAssociations { get; set; }
        public List<IgnoreItem> IgnoreFunctions { get; set; }
        public List<IgnoreItem> IgnoreFunctionParams { get; set; }
    }
}
