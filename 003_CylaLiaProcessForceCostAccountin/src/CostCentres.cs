/*
 * Plain data holder for one cost centre entry: codes, accounts, a percent, a value and a total.
 */
namespace CylaLia.ProcessForce.CostAccounting
{
    class CostCentres
    {
        public string PrcCode { get; set; }
        public string AcctCode { get; set; }
        public string ContrAcct { get; set; }
        public double Percent { get; set; }
        public double PrcValue { get; set; }
        public double Total { get; set; }
    }
}
