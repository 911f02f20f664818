/*
 * Handles link-button presses in matrix cells of the sales order form before the default action
 * runs. For column "1" of matrix "38", it reads the row's item code and revision. It then looks up
 * a matching bill of materials and opens it, or shows a translated status-bar warning instead. For
 * column "morDcNCol", it reads a document number from the form's "asgMorDt" data table and opens
 * that document as a sales order. A static setter writes the class-wide
 * _GuardDeliveryAndReceiveDateTime flag.
 */
using System;
using SAPbouiCOM;
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.UI;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Licencing;

namespace CylaLia.ProcessForce.UI.Events.SAP.SalesOrder
{
    [EnableEvent("139")]
    internal partial class SalesOrderEventHandler : ApplicationItemEvent
    {
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form salesOrderForm;
            try
            {

                salesOrderForm = itemEvent.CurrentForm;

                // Links in column "1" are followed only when the same row has a non-empty
                // revision; both values are read from the pressed row number.
                if (itemEvent.ColUID == "1")
                {
                    var matrix = (salesOrderForm.Items.Item("38").Specific as Matrix);

                    var revision = (matrix.Columns.Item("U_Revision").Cells.Item(itemEvent.Row).Specific as EditText).Value;
                    if (!string.IsNullOrEmpty(revision))
                    {
                        var itemCode = (matrix.Columns.Item("1").Cells.Item(itemEvent.Row).Specific as EditText).Value;
                        var bomCode = string.Empty;
                        // The BOM lookup runs when the permission check returns anything other
                        // than MissingLicenseType.None; a None result leads to the licence warning
                        // instead.
                        if (PermissionsManager.IsCurrentlyLoggedUserUIAllowed("DORBEFEN_2") != MissingLicenseType.None)
                        {


                            if (IsItemBillOfMaterials(itemCode, revision, out bomCode))
                            {
                                // When a matching BOM exists, it is opened and
                                // SetBubbleEvent(false) keeps the standard link target from
                                // opening too.
                                FormOpener.OpenBillOfMaterials(itemCode, revision, false);
                                SetBubbleEvent(false);
                            }
                            else
                            {
                                ConnectionHolder.Application.StatusBar.SetText(
                                        Translation.GetTranslatedMessage("DORBEFEN_NoProcessForceBomForSuchItemAndRevision"),
                                        SAPbouiCOM.BoMessageTime.bmt_Short,
                                        SAPbouiCOM.BoStatusBarMessageType.smt_Warning);
                                // Passing true lets the standard link action go on after the
                                // warning is shown.
                                SetBubbleEvent(true);
                            }
                        }
                        else
                        {
                            ConnectionHolder.Application.StatusBar.SetText(
                                  Translation.GetTranslatedMessage("DORBEFEN_NoProperUserLicence"),
                                  SAPbouiCOM.BoMessageTime.bmt_Short,
                                  SAPbouiCOM.BoStatusBarMessageType.smt_Warning);
                            SetBubbleEvent(true);
                        }


                    }
                    else
                    {
                        ConnectionHolder.Application.StatusBar.SetText(
                                                    Translation.GetTranslatedMessage("DORBEFEN_PleaseFillRevision"),
                                                    SAPbouiCOM.BoMessageTime.bmt_Short,
                                                    SAPbouiCOM.BoStatusBarMessageType.smt_Warning);
                    }

                    // Releases the COM objects for the form and matrix once the row values have
                    // been read.
                    Memory.ReleaseComObject(salesOrderForm, matrix);
                }
                if ("morDcNCol" == itemEvent.ColUID)
                {
                    // This link column takes its target from the form's data table rather than
                    // from a matrix cell.
                    var morDataTable = salesOrderForm.DataSources.DataTables.Item("asgMorDt");

                    if (morDataTable != null)
                    {
                        var salesOrderDocNum = morDataTable.GetValue("morDcECol", itemEvent.Row).ToString();

                        FormOpener.OpenDocumentForm("DORBEFEN_6", salesOrderDocNum, ObjectTypes.SalesOrder);
                    }
                    // Bubbling is cancelled even when the data table is null, so the standard link
                    // action never runs for this column.
                    SetBubbleEvent(false);
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Static, so the value is shared by every instance of the handler.
        /// </summary>
        public static void SetGuardDeliveryAndReceiveDateTime(bool value)
        {
            _GuardDeliveryAndReceiveDateTime = value;
        }

    }
}
