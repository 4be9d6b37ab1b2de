/*
 * Holds one record of read counters, timings and statement details for a node as plain get/set
 * properties, with no validation or logic. Every value comes from callers, and until one is set,
 * numbers read 0, strings read null and IsCostly reads false.
 */
namespace StatisticsAggregator
{
    public class NodeInfo
    {
        /// <summary>
        /// Backs the Table property, so the public name differs from the field name.
        /// </summary>
        private string _TableName;
        /// <summary>
        /// FreqCount and NodeId are kept as strings rather than numbers, so any parsing or numeric
        /// comparison is left to callers.
        /// </summary>
        private string _FreqCount;
        private string _NodeId;
        /// <summary>
        /// Backs StatementText; the field spelling differs from the property name.
        /// </summary>
        private string _StatmentText;
        private int _ScanCount;
        private int _LogicalReads;
        private int _PhysicalReads;
        private int _ReadaheadReads;
        private int _lobLogicalReads;
        private int _lobPhysicalReads;
        private int _lobReadAheadReads;
        /// <summary>
        /// Stored exactly as given; nothing here derives it from the read counters, so it can
        /// disagree with them unless the caller keeps them in step.
        /// </summary>
        private double _PresentLogicalReadsofTotalReads;
        private int _StatementId;
        private int _cpuTime;
        private int _elapsedTime;
        /// <summary>
        /// Only callers set this flag; the class applies no cost rule of its own.
        /// </summary>
        private bool _IsCostly;
        public int StatementId
        {
            get { return _StatementId; }
            set { _StatementId = value; }
        }
        public int ScanCount
        {
            get { return _ScanCount; }
            set { _ScanCount = value; }
        }
        public int LogicalReads
        {
            get { return _LogicalReads; }
            set { _LogicalReads = value; }
        }
        public int PhysicalReads
        {
            get { return _PhysicalReads; }
            set { _PhysicalReads = value; }
        }
        public int ReadaheadReads
        {
            get { return _ReadaheadReads; }
            set { _ReadaheadReads = value; }
        }
        public int lobLogicalReads
        {
            get { return _lobLogicalReads; }
            set { _lobLogicalReads = value; }
        }
        public int lobPhysicalReads
        {
            get { return _lobPhysicalReads; }
            set { _lobPhysicalReads = value; }
        }
        public int lobReadAheadReads
        {
            get { return _lobReadAheadReads; }
            set { _lobReadAheadReads = value; }
        }
        public double PresentLogicalReadsofTotalReads
        {
            get { return _PresentLogicalReadsofTotalReads; }
            set { _PresentLogicalReadsofTotalReads = value; }
        }
        public string Table
        {
            get { return _TableName; }
            set { _TableName = value; }
        }
        public string FreqCount
        {
            get { return _FreqCount; }
            set { _FreqCount = value; }
        }
        public string NodeId
        {
            get { return _NodeId; }
            set { _NodeId = value; }
        }
        public string StatementText
        {
            get { return _StatmentText; }
            set { _StatmentText = value; }
        }
        public int CpuTime
        {
            get { return _cpuTime; }
            set { _cpuTime = value; }
        }
        public int ElapsedTime
        {
            get { return _elapsedTime; }
            set { _elapsedTime = value; }
        }
        public bool IsCostly
        {
            get { return _IsCostly; }
            set { _IsCostly = value; }
        }
    }
}
