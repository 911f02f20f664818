/*
 * Opens the record behind a link pressed in a grid of the "DORBEFEN_SubCpRpt" form, choosing the
 * target by column. Resource and operation codes open their master data forms, and DocNum opens
 * the document whose type and key come from the same row. Each handled case cancels the link's
 * default action, and links in other columns pass through untouched.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.Controls;
using CylaLia.Core.DataBinding;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Reports;
using CylaLia.ProcessForce.API.Core.Connection;
using CylaLia.ProcessForce.API.UI;
using static CylaLia.ProcessForce.API.Tools.ItemUtils;
using Inventory = CylaLia.ProcessForce.API.Tools.ItemUtils.Inventory;
using ObjectTypes = CylaLia.ProcessForce.API.Core.ObjectTypes;
using System;
using System.Data;
using SAPforms = CylaLia.ProcessForce.API.UI.Controls;
using CylaLia.ProcessForce.UI.Forms.Custom.SAPFormWrappers;
using CylaLia.ProcessForce.API.Database;
using System.Data.SqlClient;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API.Database.QueryTool;
using static CylaLia.Core.DI.FrameworkEnums;
using CylaLia.ProcessForce.UI.Events.Custom.RouteCardSchedulingFormClasses;
using CylaLia.Core.DataBinding.Generators;
using SAPbobsCOM;
using SAPbouiCOM;
using WinFormsControls = System.Windows.Forms;

namespace CylaLia.ProcessForce.UI.Events.Custom.SubcontractingProcurmentReport
{
    [EnableEvent("DORBEFEN_SubCpRpt")]
    class SubcontractingProcurmentReportEventHandler : ApplicationItemEvent
    {
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // The grid is taken from whichever item raised the event, so any grid on the form with
            // these column names is handled.
            Grid mtx = (Grid)itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific;
            // Converts the visible row to a data table index so every value read below comes from
            // the clicked row.
            int rowIndex = mtx.GetDataTableRowIndex(itemEvent.Row);
            SAPbouiCOM.DataTable dt = mtx.DataTable;

            switch (itemEvent.ColUID)
            {
                case "U_RscCode":
                {
                        // The raw cell value passes through Technology.GetResourceCode with an
                        // empty first argument before it is used as the form's key.
                        FormOpener.OpenMasterDataForm("DORBEFEN_12", Technology.GetResourceCode(string.Empty, dt.GetValue("U_RscCode", rowIndex)), ObjectTypes.rut_Resource);
                        SetBubbleEvent(false);
                        break;
            }
                case "U_OprCode":
                    {
                        FormOpener.OpenMasterDataForm("DORBEFEN_14", Technology.GetOperationCode(string.Empty, dt.GetValue("U_OprCode", rowIndex)), ObjectTypes.rut_Operation);
                        SetBubbleEvent(false);
                        break;
                    }
                case "DocNum":
                {
                    // ObjType must hold a number, since Convert.ToInt32 throws on non-numeric
                    // text. It is cast straight to BoFormObjectEnum, so the row's object type
                    // decides which document form opens, with DocEntry as its key.
                    int type = Convert.ToInt32(dt.GetValue("ObjType", rowIndex));
                    ConnectionHolder.Application.OpenForm((BoFormObjectEnum)type, "", dt.GetValue("DocEntry", rowIndex).ToString());

                        SetBubbleEvent(false);
                    break;
                }
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_SubCpRpt";
        }

    }
}
