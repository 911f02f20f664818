using SAPbouiCOM;

namespace CylaLia.ProcessForce.Tools.DataTransferers
{
    internal partial class OrderRecommendationDataTransferer
    {
        /// <summary>The client's order recommendation matrix the rows are read from (set by the constructor of the piece that is not built yet).</summary>
        private Matrix source;
    }
}
