/*
 * Looks up display names for operation properties and resources, and finds row indexes in a
 * routing object's child collections. The three name lookups pass their code to
 * ItemUtils.Technology with an empty first argument. The two row lookups scan a collection by
 * moving its current line and comparing key fields. They return the index of the first row that
 * matches, or -1.
 */
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Documents.Routing;
using CylaLia.ProcessForce.API.Tools;

namespace CylaLia.ProcessForce.UI.Events.Helpers
{
    internal partial class RoutingHelper
    {
        public static string GetOperationPropertyName(string prpCode)
        {
            return ItemUtils.Technology.GetOperationPropertyName(string.Empty, prpCode);
        }

        public static string GetResourceName(string rscCode)
        {
            return ItemUtils.Technology.GetResourceName(string.Empty, rscCode);
        }

        public static string GetResourcePropertyName(string prpCode)
        {
            return ItemUtils.Technology.GetResourcePropertyName(string.Empty, prpCode);
        }

        public static int GetOperationPropertyRowNo(IRouting rtgUdo, string rtgCode, int rtgOprCode, string prpCode)
        {
            // Stays -1 when rtgUdo is null, when the collection is empty, or when no row matches
            // all three keys.
            int rowNo = -1;
            if (rtgUdo != null)
            {
                for (int i = 0; i < rtgUdo.OperationProperties.Count; i++)
                {
                    // Moving the cursor is a side effect: it stays on the matched row, or on the
                    // last row if nothing matched, so callers must reposition before reading
                    // current values.
                    rtgUdo.OperationProperties.SetCurrentLine(i);
                    if (rtgUdo.OperationProperties.U_RtgCode == rtgCode &&
                        rtgUdo.OperationProperties.U_RtgOprCode == rtgOprCode &&
                        rtgUdo.OperationProperties.U_PrpCode == prpCode)
                    {
                        // The first match wins and any later duplicate rows are ignored.
                        rowNo = i;
                        break;
                    }
                }
            }
            return rowNo;
        }

        public static int GetOperationResourceRowNo(IRouting rtgUdo, string rtgCode, int rtgOprCode, int rtgOprRscCode, string rscCode)
        {
            int rowNo = -1;
            if (rtgUdo != null)
            {
                for (int i = 0; i < rtgUdo.OperationResources.Count; i++)
                {
                    rtgUdo.OperationResources.SetCurrentLine(i);
                    // All four keys must match. For example, a row with the same operation and
                    // resource code but a different U_RtgOprRscCode is skipped.
                    if (rtgUdo.OperationResources.U_RtgCode == rtgCode &&
                        rtgUdo.OperationResources.U_RtgOprCode == rtgOprCode &&
                        rtgUdo.OperationResources.U_RtgOprRscCode == rtgOprRscCode &&
                        rtgUdo.OperationResources.U_RscCode == rscCode)
                    {
                        rowNo = i;
                        break;
                    }
                }
            }
            return rowNo;
        }
    }
}
