using SAPbobsCOM;

namespace CylaLia.ProcessForce.Tools.DataTransferers
{
    internal partial class OrderRecommendationDataTransferer
    {
        /// <summary>The company service the determined price look-up (.4) creates once and reuses (declared by the piece that is not built yet).</summary>
        private static CompanyService SapService;
    }
}
