/*
 * Customises one SAP Business One form whose type is "228". Before the form loads, it applies an
 * XML layout, places added items relative to existing ones, and sets which items are shown from
 * the value of combo box "6". After any combo selection, it reapplies that visibility while the
 * form is frozen. Before validation, it checks the internal and receive lead-time edits, and
 * cancels validation of an invalid entry.
 */
using CylaLia.Core.UI.Events;
using System;
using CylaLia.ProcessForce.Tools.FormUpdater.Engine;
using SAPbouiCOM;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Connection;

namespace CylaLia.ProcessForce.UI.Events.SAP.DocumentSettings
{
    [CylaLia.Core.UI.Attributes.EnableEvent("228")]
    class DocumentSettingsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// The positioning calls form chains: each item is placed relative to one placed just
        /// before it. Reordering them would position items against anchors that have not been moved
        /// yet.
        /// </summary>
        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Runs before any item lookup, because every later step fetches items by ID from
                // the updated form.
                FormUpdater.UpdateFormEx(itemEvent.CurrentForm, itemEvent.FormTypeEx, "UI\\Forms\\SAP\\DocumentSettings\\DORBEFEN_DocumentSettingsForm.xml", "Document Settings");

                SAPbouiCOM.Form form = itemEvent.CurrentForm;

                // Stacks three items in a column under item "254001654", each under the previous
                // one.
                ItemPositioning.PositionFirstItemUnderTheSecond(form, "ValRevRDR", "254001654", true, true);
                ItemPositioning.PositionFirstItemUnderTheSecond(form, "AprRDRMO", "ValRevRDR", true, true);
                ItemPositioning.PositionFirstItemUnderTheSecond(form, "MatPhMO", "AprRDRMO", true, true);

                // Unlike the other positioning calls, this one passes false as its first flag.
                ItemPositioning.PositionFirstItemUnderTheSecond(form, "iLeadTimL", "30", false, true);
                ItemPositioning.PositionFirstItemOnRightOfTheSecond(form, "iLeadTimE", "iLeadTimL", true, true);

                // Puts the receive row under the internal row, so the labels and edits form a
                // two-by-two grid.
                ItemPositioning.PositionFirstItemUnderTheSecond(form, "rLeadTimL", "iLeadTimL", true, true);
                ItemPositioning.PositionFirstItemUnderTheSecond(form, "rLeadTimE", "iLeadTimE", true, true);

                // Sets visibility at load time, so the form opens matching the combo's current
                // value rather than waiting for a selection.
                SetVisibilityOfLeadTimeItems(form.Items);
            }
            catch (Exception)
            {
                // The bare throw rethrows the original exception with its stack trace intact.
                throw;
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "228";
        }

        /// <summary>
        /// Fires for any combo selection on the form without checking ItemUID, so every combo
        /// change re-evaluates visibility.
        /// </summary>
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                SAPbouiCOM.Form form = itemEvent.CurrentForm;
                SAPbouiCOM.Items items = form.Items;

                try
                {
                    // Freezing batches the redraw of the fourteen property changes. The inner
                    // catch discards errors so they do not reach the caller, and the finally block
                    // unfreezes the form on every path.
                    form.Freeze(true);
                    SetVisibilityOfLeadTimeItems(items);
                }
                catch (Exception)
                {
                }
                finally 
                {
                    form.Freeze(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Reads combo "6" and switches two groups together: four lead-time items and three further
        /// items.
        /// </summary>
        private static void SetVisibilityOfLeadTimeItems(Items items)
        {  
            //ComboBox
            SAPbouiCOM.ComboBox comboBoxDocument = items.Item("6").Specific as SAPbouiCOM.ComboBox;

            SAPbouiCOM.Item itemInternalLeadTimeLabel = items.Item("iLeadTimL");
            SAPbouiCOM.Item itemReceiveLeadTimeLabel = items.Item("rLeadTimL");
            SAPbouiCOM.Item itemInternalLeadTimeEdit = items.Item("iLeadTimE");
            SAPbouiCOM.Item itemReceiveLeadTimeEdit = items.Item("rLeadTimE");

            SAPbouiCOM.Item itemReadValueRoutingDiscountRate = items.Item("ValRevRDR");
            SAPbouiCOM.Item itemAprRDRMO = items.Item("AprRDRMO");
            SAPbouiCOM.Item itemMatPhMO = items.Item("MatPhMO");

            // The value is trimmed before each comparison. For example, " 22 " becomes "22" and
            // matches, so the lead-time items are shown, but the three further items stay hidden
            // because the value is not "17". Only "17" shows all seven items, and any value
            // outside the list hides all seven.
            if (comboBoxDocument.Value.Trim() == "17" ||
                comboBoxDocument.Value.Trim() == "22" ||
                comboBoxDocument.Value.Trim() == "540000006" ||
                comboBoxDocument.Value.Trim() == "1250000001" ||
                comboBoxDocument.Value.Trim() == "1470000113")
            {
                itemInternalLeadTimeLabel.Visible = true;
                itemReceiveLeadTimeLabel.Visible = true;
                itemInternalLeadTimeEdit.Visible = true;
                itemReceiveLeadTimeEdit.Visible = true;

                itemInternalLeadTimeLabel.Enabled = true;
                itemReceiveLeadTimeLabel.Enabled = true;
                itemInternalLeadTimeEdit.Enabled = true;
                itemReceiveLeadTimeEdit.Enabled = true;

                // True only for "17". This flag alone drives both Enabled and Visible on the three
                // items below.
                bool idDocumentSalesOrder = comboBoxDocument.Value.Trim() == "17" ? true : false;


                itemReadValueRoutingDiscountRate.Enabled = idDocumentSalesOrder;
                itemReadValueRoutingDiscountRate.Visible = idDocumentSalesOrder;

                itemAprRDRMO.Enabled = idDocumentSalesOrder;
                itemAprRDRMO.Visible = idDocumentSalesOrder;

                itemMatPhMO.Enabled = idDocumentSalesOrder;
                itemMatPhMO.Visible = idDocumentSalesOrder;

                // The early return skips the hide block below.
                return;
            }

            itemInternalLeadTimeLabel.Visible = false;
            itemReceiveLeadTimeLabel.Visible = false;
            itemInternalLeadTimeEdit.Visible = false;
            itemReceiveLeadTimeEdit.Visible = false;

            itemInternalLeadTimeLabel.Enabled = false;
            itemReceiveLeadTimeLabel.Enabled = false;
            itemInternalLeadTimeEdit.Enabled = false;
            itemReceiveLeadTimeEdit.Enabled = false;

            itemReadValueRoutingDiscountRate.Enabled = false;
            itemReadValueRoutingDiscountRate.Visible = false;

            itemAprRDRMO.Enabled = false;
            itemAprRDRMO.Visible = false;

            itemMatPhMO.Enabled = false;
            itemMatPhMO.Visible = false;
        }

        /// <summary>
        /// The two ItemUID checks are independent, but one event can match at most one of them.
        /// </summary>
        public override void OnValidateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                SAPbouiCOM.Form form = itemEvent.CurrentForm;
                if (itemEvent.ItemUID == "iLeadTimE")
                {
                    SAPbouiCOM.Item itemInternalLeadTimeEdit = form.Items.Item("iLeadTimE");
                    SAPbouiCOM.EditText editInternalLeadTimeEdit = itemInternalLeadTimeEdit.Specific as SAPbouiCOM.EditText;

                    try
                    {
                        // When validation fails, the code shows a translated error on the status
                        // bar and calls SetBubbleEvent(false), so the validation does not go
                        // through. If the validator throws, the error is registered and displayed
                        // instead, and the bubble state is left unchanged.
                        if(!DateAndTimeConversionsToolClass.ValidateInternalLeadTime(editInternalLeadTimeEdit.String))
                        {
                            ConnectionHolder.Application.StatusBar.SetText(CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_InternalLeadTimeNotValid"), SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                            base.SetBubbleEvent(false);
                        }
                    }
                    catch (Exception ex)
                    {
                        CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                    }
                    finally
                    {
                        // Releases both COM wrappers in the finally block, on both the valid path
                        // and the failing path.
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(itemInternalLeadTimeEdit, editInternalLeadTimeEdit);
                    }
                }

                if (itemEvent.ItemUID == "rLeadTimE")
                {
                    SAPbouiCOM.Item itemReceiveLeadTimeEdit = form.Items.Item("rLeadTimE");
                    SAPbouiCOM.EditText editReceiveLeadTimeEdit = itemReceiveLeadTimeEdit.Specific as SAPbouiCOM.EditText;

                    try
                    {
                        // Follows the same flow as the internal lead time, using the
                        // receive-lead-time validator and message key.
                        if (!DateAndTimeConversionsToolClass.ValidateReceiveLeadTime(editReceiveLeadTimeEdit.String))
                        {
                            ConnectionHolder.Application.StatusBar.SetText(CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ReceiveLeadTimeNotValid"), SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                            base.SetBubbleEvent(false);
                        }
                    }
                    catch (Exception ex)
                    {
                        CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                    }
                    finally
                    {
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(itemReceiveLeadTimeEdit, editReceiveLeadTimeEdit);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
