/*
 * Server versions that choose which catalog tables index lookups query.
 */
namespace Garbelio.DBMLTools.Runtime
{
    enum DBServerVersion
    {
        /// <summary>
        /// Index lookups throw NotImplementedException for Unknown.
        /// </summary>
        Unknown = 0,
        SQL2000 = 8,
        SQL2005 = 9,
        SQL2008 = 10
    }
}
