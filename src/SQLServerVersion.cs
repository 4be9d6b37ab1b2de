/*
 * Names four SQL Server releases; declaration order gives them values 0 through 3.
 */
namespace StatisticsAggregator
{
    public enum SQLServerVersion
    {
        SQL2008,
        SQL2008R2,
        SQL2012,
        SQL2014
    }
}
