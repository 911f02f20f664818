/*
 * Extends the SAP Business One form of type 228 with two lead time label and edit pairs and three
 * further items (ValRevRDR, AprRDRMO, MatPhMO). On load it merges an XML form definition, places
 * the added items relative to existing ones, and sizes and aligns them. It then shows or hides
 * them according to the value of combo item 6. A resize re-aligns the left edges, and a combo
 * selection re-runs the visibility rule with the form frozen. Validation of either lead time edit
 * cancels the event with a translated status bar error when the text fails its check.
 */
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.SAP.DocumentSettings
{
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Tools;
    using CylaLia.ProcessForce.Tools.FormUpdater.Engine;

    [EnableEvent("228")]
    internal class DocumentSettingsEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        public DocumentSettingsEventHandler()
        {
        }

        /// <summary>
        /// The XML merge must run first, because every positioning and sizing call below looks up
        /// items by ID and needs the added items to exist on the form.
        /// </summary>
        public override void OnFormLoadBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            FormUpdater.UpdateFormEx(itemEvent.CurrentForm, itemEvent.FormTypeEx,
                "UI\\Forms\\SAP\\DocumentSettings\\DORBEFEN_DocumentSettingsForm.xml", "Document Settings");

            SAPbouiCOM.Form form = itemEvent.CurrentForm;

            // Each call places an item relative to one that is already placed, so the order
            // matters. The internal lead time label goes under item 30, its edit to the right of
            // that label, and the receive pair under the internal pair. ValRevRDR goes under item
            // 234000059, and the other two stack under it in turn.
            ItemPositioning.PositionFirstItemUnderTheSecond(form, "iLeadTimL", "30", true, true);
            ItemPositioning.PositionFirstItemOnRightOfTheSecond(form, "iLeadTimE", "iLeadTimL", true, true);
            ItemPositioning.PositionFirstItemUnderTheSecond(form, "rLeadTimL", "iLeadTimL", true, true);
            ItemPositioning.PositionFirstItemUnderTheSecond(form, "rLeadTimE", "iLeadTimE", true, true);
            ItemPositioning.PositionFirstItemUnderTheSecond(form, "ValRevRDR", "234000059", true, true);
            ItemPositioning.PositionFirstItemUnderTheSecond(form, "AprRDRMO", "ValRevRDR", true, true);
            ItemPositioning.PositionFirstItemUnderTheSecond(form, "MatPhMO", "AprRDRMO", true, true);

            // Vertical placement happens first; widths and left edges are then set from items 111
            // and 40.
            SetLeadTimeEditextboxWidth(form);
            SetLeftPositions(form);
            // Applying the visibility rule at load makes the form match the combo's initial value
            // before any selection is made.
            SetVisibilityOfLeadTimeItems(form.Items);
        }

        /// <summary>
        /// Copies the width of item 111 onto both lead time edit boxes so they line up with that
        /// existing field.
        /// </summary>
        private void SetLeadTimeEditextboxWidth(SAPbouiCOM.Form form)
        {
            SAPbouiCOM.Items items = form.Items;
            SAPbouiCOM.Item referenceItem = items.Item("111");
            SAPbouiCOM.Item internalLeadTimeItem = items.Item("iLeadTimE");
            SAPbouiCOM.Item receiveLeadTimeItem = items.Item("rLeadTimE");
            try
            {
                internalLeadTimeItem.Width = referenceItem.Width;
                receiveLeadTimeItem.Width = referenceItem.Width;
            }
            finally
            {
                // The release sits in finally, so the references are freed even if a width
                // assignment throws.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(new object[] { receiveLeadTimeItem, internalLeadTimeItem, referenceItem, items });
            }
        }

        /// <summary>
        /// Aligns labels and edits in two columns. The five label-like items take the left edge of
        /// item 40, and the two lead time edits take the left edge of item 111.
        /// </summary>
        private void SetLeftPositions(SAPbouiCOM.Form form)
        {
            SAPbouiCOM.Items items = form.Items;
            SAPbouiCOM.Item labelReferenceItem = items.Item("40");
            SAPbouiCOM.Item editReferenceItem = items.Item("111");
            try
            {
                List<string> itemIds = new List<string> { "ValRevRDR", "AprRDRMO", "MatPhMO", "iLeadTimL", "rLeadTimL" };
                UITools.SetControlsLeftPosition(form.Items, itemIds, labelReferenceItem.Left);

                itemIds = new List<string> { "iLeadTimE", "rLeadTimE" };
                UITools.SetControlsLeftPosition(form.Items, itemIds, editReferenceItem.Left);
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(new object[] { editReferenceItem, labelReferenceItem, items });
            }
        }

        /// <summary>
        /// Only the left edges are recomputed on resize. Widths and vertical positions keep the
        /// values set at load.
        /// </summary>
        public override void OnFormResizeAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            SetLeftPositions(itemEvent.CurrentForm);
        }

        /// <summary>
        /// The handler acts only for form type 228, the same ID given in the attribute.
        /// </summary>
        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "228";
        }

        public override void OnComboSelectAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            SAPbouiCOM.Form form = itemEvent.CurrentForm;
            SAPbouiCOM.Items items = form.Items;
            try
            {
                // Freezing stops the form redrawing while up to fourteen Visible and Enabled
                // properties change. Any exception is swallowed so the selection still completes.
                // The finally block always unfreezes the form.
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

        /// <summary>
        /// Reads the trimmed value of combo item 6 and shows and enables the added items according
        /// to it.
        /// </summary>
        private static void SetVisibilityOfLeadTimeItems(SAPbouiCOM.Items items)
        {
            SAPbouiCOM.Item typeItem = items.Item("6");
            var typeCombo = typeItem.Specific as SAPbouiCOM.ComboBox;
            SAPbouiCOM.Item internalLeadTimeLabel = items.Item("iLeadTimL");
            SAPbouiCOM.Item receiveLeadTimeLabel = items.Item("rLeadTimL");
            SAPbouiCOM.Item internalLeadTimeEdit = items.Item("iLeadTimE");
            SAPbouiCOM.Item receiveLeadTimeEdit = items.Item("rLeadTimE");
            SAPbouiCOM.Item valRevRdrItem = items.Item("ValRevRDR");
            SAPbouiCOM.Item aprRdrMoItem = items.Item("AprRDRMO");
            SAPbouiCOM.Item matPhMoItem = items.Item("MatPhMO");

            var type = typeCombo.Value.Trim();
            // For five listed values the lead time pair is shown and enabled. For example, "22"
            // shows the four lead time items but hides ValRevRDR, AprRDRMO and MatPhMO. Only "17"
            // shows all seven items.
            if (type == "17" || type == "22" || type == "540000006" || type == "1250000001" || type == "1470000113")
            {
                internalLeadTimeLabel.Visible = true;
                receiveLeadTimeLabel.Visible = true;
                internalLeadTimeEdit.Visible = true;
                receiveLeadTimeEdit.Visible = true;
                internalLeadTimeLabel.Enabled = true;
                receiveLeadTimeLabel.Enabled = true;
                internalLeadTimeEdit.Enabled = true;
                receiveLeadTimeEdit.Enabled = true;

                var isSalesOrder = type == "17";
                valRevRdrItem.Enabled = isSalesOrder;
                valRevRdrItem.Visible = isSalesOrder;
                aprRdrMoItem.Enabled = isSalesOrder;
                aprRdrMoItem.Visible = isSalesOrder;
                matPhMoItem.Enabled = isSalesOrder;
                matPhMoItem.Visible = isSalesOrder;
                // Both branches release the same nine references; this one does so before its
                // early return.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(new object[] { matPhMoItem, aprRdrMoItem, valRevRdrItem, receiveLeadTimeEdit, internalLeadTimeEdit, receiveLeadTimeLabel, internalLeadTimeLabel, typeCombo, typeItem });
                return;
            }

            // Any other value, including an empty or whitespace-only selection, hides and disables
            // all seven items.
            internalLeadTimeLabel.Visible = false;
            receiveLeadTimeLabel.Visible = false;
            internalLeadTimeEdit.Visible = false;
            receiveLeadTimeEdit.Visible = false;
            internalLeadTimeLabel.Enabled = false;
            receiveLeadTimeLabel.Enabled = false;
            internalLeadTimeEdit.Enabled = false;
            receiveLeadTimeEdit.Enabled = false;
            valRevRdrItem.Enabled = false;
            valRevRdrItem.Visible = false;
            aprRdrMoItem.Enabled = false;
            aprRdrMoItem.Visible = false;
            matPhMoItem.Enabled = false;
            matPhMoItem.Visible = false;
            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(new object[] { matPhMoItem, aprRdrMoItem, valRevRdrItem, receiveLeadTimeEdit, internalLeadTimeEdit, receiveLeadTimeLabel, internalLeadTimeLabel, typeCombo, typeItem });
        }

        /// <summary>
        /// Checks the displayed text of whichever lead time edit fired the event. Events from other
        /// items pass through unchanged.
        /// </summary>
        public override void OnValidateBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            SAPbouiCOM.Form form = itemEvent.CurrentForm;
            if (itemEvent.ItemUID == "iLeadTimE")
            {
                SAPbouiCOM.Item item = form.Items.Item("iLeadTimE");
                SAPbouiCOM.EditText editText = item.Specific as SAPbouiCOM.EditText;

                try
                {
                    // EditText.String is the text as shown in the field. A false result cancels
                    // the event, so SAP does not accept the entered value and the user sees the
                    // error.
                    if (DateAndTimeConversionsToolClass.ValidateInternalLeadTime(editText.String) == false)
                    {
                        ((SAPbouiCOM.IStatusBar)CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar).SetText(
                            CylaLia.Core.Translations.Translation.GetTranslatedMessage(
                                "DORBEFEN_InternalLeadTimeNotValid"),
                            SAPbouiCOM.BoMessageTime.bmt_Short,
                            SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                        this.SetBubbleEvent(false);
                    }
                }
                catch (System.Exception ex)
                {
                    // If the check throws, the error is logged and shown, but the bubble is not
                    // cancelled, so validation still passes.
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    // Releases the item and its EditText whether the check passes, fails or
                    // throws.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(new object[] { item, editText });
                }
            }
            else if (itemEvent.ItemUID == "rLeadTimE")
            {
                SAPbouiCOM.Item item = form.Items.Item("rLeadTimE");
                SAPbouiCOM.EditText editText = item.Specific as SAPbouiCOM.EditText;

                try
                {
                    // Mirrors the internal branch, but uses the receive lead time check and its
                    // own translated message key.
                    if (DateAndTimeConversionsToolClass.ValidateReceiveLeadTime(editText.String) == false)
                    {
                        ((SAPbouiCOM.IStatusBar)CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar).SetText(
                            CylaLia.Core.Translations.Translation.GetTranslatedMessage(
                                "DORBEFEN_ReceiveLeadTimeNotValid"),
                            SAPbouiCOM.BoMessageTime.bmt_Short,
                            SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                        this.SetBubbleEvent(false);
                    }
                }
                catch (System.Exception ex)
                {
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(new object[] { item, editText });
                }
            }
        }
    }
}
