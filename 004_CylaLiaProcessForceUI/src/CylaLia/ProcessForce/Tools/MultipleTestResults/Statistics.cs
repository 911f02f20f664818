/*
 * Keeps total, passed and failed counts, each starting at zero.
 */
namespace CylaLia.ProcessForce.Tools.MultipleTestResults
{
    internal class Statistics
    {
        public int Total { get; set; }
        public int Passed { get; set; }
        public int Failed { get; set; }

        public Statistics()
        {
            Passed = 0;
            Failed = 0;
            Total = 0;
        }
    }
}
