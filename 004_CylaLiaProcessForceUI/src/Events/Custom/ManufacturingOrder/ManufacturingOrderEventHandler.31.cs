/*
 * Helpers for a manufacturing order form decide whether a routing operation takes its quantity
 * from the order header, and switch editing of one resource grid column. Both overloads return
 * false once the header's actual quantity is above zero. Otherwise they return true only if no row
 * for the operation is flagged for time calculation: the first checks the order object's filled
 * rows, the second scans the form's rows.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Tools.Converters;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using SAPbouiCOM;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrder
{
    [EnableEvent("DORBEFEN_ManufacOrd")]
    internal class ManufacturingOrderEventHandler : ApplicationItemEvent
    {
        public static bool OperationHasHeaderQuentity(Form frm,int RtgOpr, IManufacturingOrder mor)
        {
            DBDataSource dataSource;
            dataSource = frm.DataSources.DBDataSources.Item("@DORBEFEN_OMOR");
            if (DoubleConverter.Converter.Convert(dataSource.GetValue("U_ActualQty", 0).Trim()) > 0d)
            {
                return false;
            }

            // Filled rows only count, so for operation 10 a single filled row flagged Yes gives
            // false.
            return mor.RoutingOperationInputOutput.Count(p => (p as ManufacturingOrderRoutingOperationInputOutput).IsRowFilled() && p.U_RtgOprCode == RtgOpr && p.U_InTimeCalc == YesNoType.Yes) == 0;
        }

        public static bool OperationHasHeaderQuentity(Form frm, int RtgOpr)
        {
            DBDataSource dataSource, moo;
            dataSource = frm.DataSources.DBDataSources.Item("@DORBEFEN_OMOR");
            if (DoubleConverter.Converter.Convert(dataSource.GetValue("U_ActualQty", 0).Trim()) > 0)
            {
                return false;
            }
            moo = frm.DataSources.DBDataSources.Item("@DORBEFEN_MOR14");
            // An empty row source skips the loop and yields true.
            for (int n = 0; n < moo.Size; n++)
            {

                // The comparison is between trimmed strings, so operation 5 matches the text "5".
                if (moo.GetValue("U_RtgOprCode", n).Trim() == RtgOpr.ToString() &&
                    moo.GetValue("U_InTimeCalc", n).Trim() == "Y")
                {
                    return false;
                }
            }

            return true;
        }

        public static void EnableResourceIssueCell(Form frm, bool enable)
        {
            (frm.Items.Item("OprRscGrd").Specific as Grid).Columns.Item("U_IssueType").Editable = enable;
        }
    }
}
