/*
 * Builds a ResourceDataDto of costing figures for one resource on one routing operation of a BOM
 * revision, from the recordset that GetResourceDataHelper returns for the six key values. Only the
 * recordset's current row is read. The method does not move through rows, and the recordset is
 * disposed when the method returns. The fields fall into four time categories (queue, setup, run
 * and stock), each with rate, time, cost type, hour rate, fixed and variable overhead and total,
 * followed by cycle and resource-count values.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.WinForm;
using CylaLia.ProcessForce.UI.Events.Custom.CostedBillOfMaterials;
using CylaLia.ProcessForce.UI.Forms.Custom.CostedBillOfMaterials.ChartData;
using NLog;
using System.Windows.Forms;

namespace CylaLia.ProcessForce.UI.Forms.Custom.CostedBillOfMaterials
{
    public partial class CostedBillOfMaterialsDataManager
    {
        public static ResourceDataDto GetResourceData(string bomCode, string revisionCode, string routingCode, string operationCode, string resourceCode, string costCategory)
        {
            // The using block disposes the recordset even if reading a field throws, so this
            // method takes ownership of the recordset the helper returns.
            using (CTRecordset recordset = GetResourceDataHelper(bomCode, revisionCode, routingCode, operationCode, resourceCode, costCategory))

            {
                ResourceDataDto dataTransferObject = new ResourceDataDto();
                // Each queue property takes its value from a U_ column or a QT-prefixed column of
                // the same row.
                dataTransferObject.QueueRate = recordset.Fields.Item("U_QueueRate").Value;
                dataTransferObject.QueueTime = recordset.Fields.Item("U_QueueTime").Value;
                dataTransferObject.QueueCostRate = recordset.Fields.Item("QTCostType").Value;
                dataTransferObject.QueueHourRate = recordset.Fields.Item("QTHourRate").Value;
                dataTransferObject.QueueFixOH = recordset.Fields.Item("QTFixOH").Value;
                dataTransferObject.QueueVarOH = recordset.Fields.Item("QTVarOH").Value;
                dataTransferObject.QueueCostTotal = recordset.Fields.Item("QTTotal").Value;

                dataTransferObject.SetupRate = recordset.Fields.Item("U_SetupRate").Value;
                dataTransferObject.SetupTime = recordset.Fields.Item("U_SetupTime").Value;
                dataTransferObject.SetupCostRate = recordset.Fields.Item("STCostType").Value;
                dataTransferObject.SetupHourRate = recordset.Fields.Item("STHourRate").Value;
                dataTransferObject.SetupFixOH = recordset.Fields.Item("STFixOH").Value;
                dataTransferObject.SetupVarOH = recordset.Fields.Item("STVarOH").Value;
                dataTransferObject.SetupCostTotal = recordset.Fields.Item("STTotal").Value;

                dataTransferObject.RunRate = recordset.Fields.Item("U_RunRate").Value;
                dataTransferObject.RunTime = recordset.Fields.Item("U_RunTime").Value;
                dataTransferObject.RunCostRate = recordset.Fields.Item("RTCostType").Value;
                dataTransferObject.RunHourRate = recordset.Fields.Item("RTHourRate").Value;
                dataTransferObject.RunFixOH = recordset.Fields.Item("RTFixOH").Value;
                dataTransferObject.RunVarOH = recordset.Fields.Item("RTVarOH").Value;
                dataTransferObject.RunCostTotal = recordset.Fields.Item("RTTotal").Value;

                dataTransferObject.StockRate = recordset.Fields.Item("U_StockRate").Value;
                dataTransferObject.StockTime = recordset.Fields.Item("U_StockTime").Value;
                // Stock properties read the TT-prefixed columns, because the ST prefix is already
                // used by the setup group.
                dataTransferObject.StockCostRate = recordset.Fields.Item("TTCostType").Value;
                dataTransferObject.StockHourRate = recordset.Fields.Item("TTHourRate").Value;
                dataTransferObject.StockFixOH = recordset.Fields.Item("TTFixOH").Value;
                dataTransferObject.StockVarOH = recordset.Fields.Item("TTVarOH").Value;
                dataTransferObject.StockCostTotal = recordset.Fields.Item("TTTotal").Value;

                // These three values come once per resource and do not belong to any of the time
                // categories above.
                dataTransferObject.HasCycles = recordset.Fields.Item("U_HasCycles").Value;
                dataTransferObject.CycleCap = recordset.Fields.Item("U_CycleCap").Value;
                dataTransferObject.NrResources = recordset.Fields.Item("U_NrOfResources").Value;
                // Returning from inside the using block still disposes the recordset before the
                // caller receives the DTO.
                return dataTransferObject;
            }
        }
    }
}
