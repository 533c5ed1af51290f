/*
 * Five settings: an inheritance strategy, a default schema name, a table-name option, and two
 * flags for splitting and lowercasing names.
 */
using System.Windows.Forms;
using GarbelioEDMXTools;

namespace IxroTro
{
    public class EFModelFirstOptions
    {
        public EDMXInheritanceStrategyEnum InheritanceStrategy { get; set; }
        public string DefaultSchemaName { get; set; }
        public TableNameOptionEnum TableName { get; set; }
        public bool SplitNames { get; set; }
        public bool LowercaseNames { get; set; }
    }
}
