/*
 * Runs before-validation and matrix-load checks for the manufacturing order form, blocking the SAP
 * UI event through SetBubbleEvent(false) when a rule fails. Validation reacts to three cells: the
 * yield field, the first column of the Items matrix on rows marked as sub-items, and the overlay
 * value in the Operation matrix. ValidateBomRecursive walks bill-of-material children depth-first
 * to detect the header item reappearing among its own components. Matrix loading is gated by the
 * numeric "Load" user data source, which acts as a countdown of loads to cancel.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Documents.BillOfMaterials;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using SAPbouiCOM;
using System;
using System.Linq;
using System.Text;
using SAPbobsCOM = SAPbobsCOM;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.UI.Events.EventHandler;
using CylaLia.Core.UI.Tools.Converters;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Tools;
namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrder
{
    [EnableEvent("DORBEFEN_ManufacOrd")]
    partial class ManufacturingOrderEventHandler : ApplicationItemEvent
    {


        public override void OnValidateBefore(string FormUID, ref PItemEvent itemEvent)
        {

            try
            {
                if (itemEvent.ItemUID == "Y_P_E")
                {
                    EditText editText = itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific as EditText;

                    double yieldValue = DoubleConverter.Converter.ConvertFromUI(editText.Value);

                    // Only exactly zero is rejected; negative yields pass this check.
                    if (yieldValue == 0)
                    {
                        ConnectionHolder.Application.StatusBar.SetText(CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_YieldCannotBeZero"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                        this.SetBubbleEvent(false);
                    }
                }

                if ((itemEvent.ItemUID.Equals("Items")) && (itemEvent.ColUID.Equals("col_1")) && (itemEvent.ItemChanged))
                {
                    SAPbouiCOM.Form form = itemEvent.CurrentForm;
                    SAPbouiCOM.Matrix matrix = form.Items.Item(itemEvent.ItemUID).Specific;
                    // Read after the change was made, so this is the cell's current text.
                    string oldProject = ((EditText)matrix.GetCellSpecific(itemEvent.ColUID, itemEvent.Row)).Value.Trim();
                    // Only sub-item rows whose first-column cell is now empty go on to the
                    // document-level check.
                    if (((CheckBox)matrix.GetCellSpecific("SubItm", itemEvent.Row)).Checked && string.IsNullOrEmpty(oldProject))
                    {
                        try
                        {
                            var controller = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ManufacturingOrder) as IManufacturingOrder;
                            ((UIUDOBean)controller).LoadFromForm(form, new string[] { "header", "Items" });
                            controller.Items.SetCurrentLine(itemEvent.Row-1);
                            // Clearing the item code on that line is what can raise
                            // PurchaseOrderRelatedItemException, which blocks the event.
                            controller.Items.U_ItemCode = null;
                        }
                        catch (PurchaseOrderRelatedItemException ex)
                        {
                            SetBubbleEvent(false);
                            ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                        }

                    }
                }
                if ((itemEvent.ItemUID == "Operation") && (itemEvent.ColUID == "OvlValue"))
                {
                    SAPbouiCOM.Form form = itemEvent.CurrentForm;
                    SAPbouiCOM.Matrix matrix = form.Items.Item(itemEvent.ItemUID).Specific;
                    var value = ((EditText)matrix.GetCellSpecific(itemEvent.ColUID, itemEvent.Row)).Value.Trim();
                    // Zero is allowed; only values below zero block the event.
                    if (DoubleConverter.Converter.Convert(value) < 0)
                    {
                        SetBubbleEvent(false);
                        ConnectionHolder.Application.StatusBar.SetText(CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_BOM_OperationOverlayValueValidation"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    }
                }
            }
            catch (Exception exc)
            {
                // A bare throw rethrows the exception with its original stack trace.
                throw;
            }
        }

        private void ValidateBomRecursive(string token, string currentItemCode, string morHeaderItemCode)
        {
            // Finds the DocEntry of the bill of materials whose U_ItemCode is the current item;
            // when none is found the document is not loaded.
            string bomEntry = QueryManager.ExecuteSimpleQuery<string>(token, "@DORBEFEN_OBOM", "DocEntry", "U_ItemCode", currentItemCode);
            BillOfMaterial bom = UdoFactoryClass.CreateDocument(token, ObjectTypes.BillOfMaterial);
            if (!String.IsNullOrEmpty(bomEntry))
            {
                bom.GetByKey(bomEntry);
            }
            for (int bomChildIndex = 0; bomChildIndex < bom.Items.Count; bomChildIndex++)
            {
                string childItemCode = bom.Items.ElementAt(bomChildIndex).U_ItemCode;
                // Example: header item A, A's bill lists B, and B's bill lists A, so the second
                // level finds A and throws. Only the header item is compared, not other repeated
                // items.
                if (morHeaderItemCode == childItemCode)
                    throw new UDOException(CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ManufacturingOrder_LoopError"), morHeaderItemCode);
                ValidateBomRecursive(token, childItemCode, morHeaderItemCode);
            }
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var formObj = itemEvent.CurrentForm;
                try
                {
                    int maxLoad = 0;
                    // A missing or non-numeric value leaves maxLoad at 0, so the load goes ahead.
                    int.TryParse(formObj.DataSources.UserDataSources.Item("Load").Value, out maxLoad);
                    if (maxLoad > 0)
                    {
                        // Each positive count cancels one load and lowers the count, so "2"
                        // suppresses two loads and lets the third through.
                        SetBubbleEvent(false);
                        formObj.DataSources.UserDataSources.Item("Load").Value = (maxLoad - 1).ToString();
                    }
                }
                catch { }
            }
            catch (Exception exc)
            {
                throw;
            }
        }
    }
}
