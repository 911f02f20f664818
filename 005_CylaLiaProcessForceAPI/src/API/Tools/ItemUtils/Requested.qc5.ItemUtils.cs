using CylaLia.ProcessForce.API.Documents.QualityControl;

namespace CylaLia.ProcessForce.API.Tools
{
    public static partial class ItemUtils
    {
        /// <summary>
        /// The code of the additional batch details record of the item's batch, as the quality
        /// control tools find it (null when the batch has none).
        /// </summary>
        public static string GetAdditionalBatchDetailsTableCode(string token, string itemCode, string batch)
        {
            return QualityControlTools.GetAdditionalBatchDetailsCode(token, itemCode, batch);
        }
    }
}
