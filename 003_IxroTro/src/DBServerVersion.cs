/*
 * Named database server editions, each with a fixed integer value; Unknown is zero.
 */
namespace IxroTro
{
    enum DBServerVersion
    {
        Unknown = 0,
        SQL2000 = 8,
        SQL2005 = 9,
        SQL2008 = 10,
        SQL2012 = 11,
        SQL2014 = 12,
        SQLAzure = 110,
        SQLCompact = 210
    }
}
