/*
 * Five independent flags choose which member properties are compared between the conceptual and
 * storage models; Any is true as soon as at least one of them is set.
 */
namespace IxroTro
{
    public class CSDLvsSSDLOptions
    {
        public bool MemberType { get; set; }
        public bool KeyMembership { get; set; }
        public bool StoreGeneratedPattern { get; set; }
        public bool DefaultValue { get; set; }
        public bool Collation { get; set; }

        public bool Any { get { return MemberType || KeyMembership || StoreGeneratedPattern || DefaultValue || Collation; } }
    }
}
