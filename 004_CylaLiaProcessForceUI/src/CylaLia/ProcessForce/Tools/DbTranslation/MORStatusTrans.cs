/*
 * Maps a two-letter order status code to a display string by choosing a translation key for each
 * known code and looking it up through Translation.GetTranslatedMessage.
 */
using CylaLia.Core.Translations;

namespace CylaLia.ProcessForce.Tools.DbTranslation
{
    public class MORStatusTrans
    {
        public static string GetTranslatedStatus(string dbStatus)
        {
            switch (dbStatus)
            {
                case "NS":
                    return Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusNS");

                case "SC":
                    return Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusSC");

                case "RL":
                    return Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusRL");

                case "ST":
                    return Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusST");

                case "FI":
                    return Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusFI");

                case "CL":
                    return Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusCL");

                // Any other code, including null, a lowercase variant or a padded value, falls
                // through to here, because string switch matching is exact and case-sensitive, so
                // callers get an empty string rather than an exception.
                default:
                    return "";
            }
        }
    }
}
