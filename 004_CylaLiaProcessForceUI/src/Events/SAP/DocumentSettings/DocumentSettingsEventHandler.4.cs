/*
 * Lays out extra items on form type 228 and keeps their visibility in step with combo box 6.
 * Before the form loads, FormUpdater.UpdateFormEx is applied with a DocumentSettings XML file.
 * Items ValRevRDR, AprRDRMO, MatPhMO and the four lead-time items are then positioned, and the
 * visibility rule runs once. Each later combo selection reruns that rule. Edits to the two
 * lead-time entry fields are checked on validate, and an invalid value cancels the event with a
 * status-bar error.
 */
namespace CylaLia.ProcessForce.UI.Events.SAP.DocumentSettings
{
    using System;
    using CylaLia.Core.Connection;
    using CylaLia.Core.DI.Tools;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.UI.Tools;
    using CylaLia.ProcessForce.Tools.FormUpdater.Engine;

    [EnableEvent("228")]
    internal class DocumentSettingsEventHandler : ApplicationItemEvent
    {
        public DocumentSettingsEventHandler()
        {
        }

        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // This runs ahead of the positioning and visibility steps, which look up items such as
            // iLeadTimL and ValRevRDR by UID.
            FormUpdater.UpdateFormEx(itemEvent.CurrentForm, itemEvent.FormTypeEx, "UI\\Forms\\SAP\\DocumentSettings\\DORBEFEN_DocumentSettingsForm.xml", "Document Settings");

            SAPbouiCOM.Form form = itemEvent.CurrentForm;
            // ValRevRDR, AprRDRMO and MatPhMO form one column. Each goes under the item placed
            // just before it, starting under item 254001654, so reordering these calls positions
            // an item against a stale location.
            ItemPositioning.PositionFirstItemUnderTheSecond(form, "ValRevRDR", "254001654", true, true);
            ItemPositioning.PositionFirstItemUnderTheSecond(form, "AprRDRMO", "ValRevRDR", true, true);
            ItemPositioning.PositionFirstItemUnderTheSecond(form, "MatPhMO", "AprRDRMO", true, true);
            // The lead-time items form a two-by-two grid. iLeadTimL goes under item 30, with the
            // first flag false unlike the other calls, and iLeadTimE sits to its right. The
            // rLeadTim pair goes beneath each of them.
            ItemPositioning.PositionFirstItemUnderTheSecond(form, "iLeadTimL", "30", false, true);
            ItemPositioning.PositionFirstItemOnRightOfTheSecond(form, "iLeadTimE", "iLeadTimL", true, true);
            ItemPositioning.PositionFirstItemUnderTheSecond(form, "rLeadTimL", "iLeadTimL", true, true);
            ItemPositioning.PositionFirstItemUnderTheSecond(form, "rLeadTimE", "iLeadTimE", true, true);            

            // Runs the visibility rule once so the initial state matches the combo's starting
            // value before any selection event.
            SetVisibilityOfLeadTimeItems(form.Items);
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "228";
        }

        /// <summary>
        /// Reacts to any combo selection on the form, not only combo 6, and reapplies the
        /// visibility rule.
        /// </summary>
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form form = itemEvent.CurrentForm;
            SAPbouiCOM.Items items = form.Items;
            try
            {
                // Freezing stops the form redrawing for each of the many property changes. The
                // finally block unfreezes it even when the rule throws, and the exception itself
                // is discarded.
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
        /// Shows and enables the four lead-time items only for combo 6 values 17, 22, 540000006,
        /// 1250000001 and 1470000113. Within those values, the ValRevRDR, AprRDRMO and MatPhMO
        /// items are shown only for 17; every other value hides and disables all seven. For
        /// example, 22 shows the lead-time grid but hides the other three, and 13 hides everything.
        /// </summary>
        private static void SetVisibilityOfLeadTimeItems(SAPbouiCOM.Items items)
        {
            SAPbouiCOM.ComboBox comboBox7 = items.Item("6").Specific as SAPbouiCOM.ComboBox;
            SAPbouiCOM.Item iLeadTimeItemL = items.Item("iLeadTimL");
            SAPbouiCOM.Item rLeadTimeItemL = items.Item("rLeadTimL");
            SAPbouiCOM.Item iLeadTimeItemE = items.Item("iLeadTimE");
            SAPbouiCOM.Item rLeadTimeItemE = items.Item("rLeadTimE");
            SAPbouiCOM.Item valRevRDRItem = items.Item("ValRevRDR");
            SAPbouiCOM.Item AprRDRMOItem = items.Item("AprRDRMO");
            SAPbouiCOM.Item MatPhMOItem = items.Item("MatPhMO");
            if (comboBox7.Value.Trim() == "17" || comboBox7.Value.Trim() == "22" || comboBox7.Value.Trim() == "540000006" || comboBox7.Value.Trim() == "1250000001" || comboBox7.Value.Trim() == "1470000113")
            {                    
                iLeadTimeItemL.Visible = true;
                rLeadTimeItemL.Visible = true;
                iLeadTimeItemE.Visible = true;
                rLeadTimeItemE.Visible = true;
                iLeadTimeItemL.Enabled = true;
                rLeadTimeItemL.Enabled = true;
                iLeadTimeItemE.Enabled = true;
                rLeadTimeItemE.Enabled = true;


                //if order
                bool VisibilityIndicator = (comboBox7.Value.Trim() == "17") ? true : false;
                valRevRDRItem.Enabled = VisibilityIndicator;
                valRevRDRItem.Visible = VisibilityIndicator;
                AprRDRMOItem.Enabled = VisibilityIndicator;
                AprRDRMOItem.Visible = VisibilityIndicator;
                MatPhMOItem.Enabled = VisibilityIndicator;
                MatPhMOItem.Visible = VisibilityIndicator;


            }
            else
            {
                iLeadTimeItemL.Visible = false;
                rLeadTimeItemL.Visible = false;
                iLeadTimeItemE.Visible = false;
                rLeadTimeItemE.Visible = false;
                iLeadTimeItemL.Enabled = false;
                rLeadTimeItemL.Enabled = false;
                iLeadTimeItemE.Enabled = false;
                rLeadTimeItemE.Enabled = false;

                valRevRDRItem.Enabled = false;
                valRevRDRItem.Visible = false;
                AprRDRMOItem.Enabled = false;
                AprRDRMOItem.Visible = false;
                MatPhMOItem.Enabled = false;
                MatPhMOItem.Visible = false;

            }
        }

        /// <summary>
        /// Only iLeadTimE and rLeadTimE are checked; validation of any other item passes through
        /// untouched.
        /// </summary>
        public override void OnValidateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form form = itemEvent.CurrentForm;
            if (itemEvent.ItemUID == "iLeadTimE")
            {
                SAPbouiCOM.Item item = form.Items.Item("iLeadTimE");
                SAPbouiCOM.EditText editText = item.Specific as SAPbouiCOM.EditText;
                try
                {
                    // A false result shows a short error and cancels the event. An exception from
                    // the check is instead registered and displayed, and the event is not
                    // cancelled.
                    if (DateAndTimeConversionsToolClass.ValidateInternalLeadTime(editText.String) == false)
                    {
                        ConnectionHolder.Application.StatusBar.SetText(Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_InternalLeadTimeNotValid"), SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                        SetBubbleEvent(false);
                    }
                }
                catch (Exception ex)
                {
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    // The item and edit-text COM wrappers are released whether the check passed,
                    // failed or threw.
                    Memory.ReleaseComObject(item, editText);
                }

            }
            else if (itemEvent.ItemUID == "rLeadTimE")
            {
                SAPbouiCOM.Item item = form.Items.Item("rLeadTimE");
                SAPbouiCOM.EditText editText = item.Specific as SAPbouiCOM.EditText;
                try
                {
                    // Same pattern as the internal lead time, but with ValidateReceiveLeadTime and
                    // its own message key.
                    if (DateAndTimeConversionsToolClass.ValidateReceiveLeadTime(editText.String) == false)
                    {
                        ConnectionHolder.Application.StatusBar.SetText(Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ReceiveLeadTimeNotValid"), SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                        SetBubbleEvent(false);
                    }
                }
                catch (Exception ex)
                {
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    Memory.ReleaseComObject(item, editText);
                }
            }
        }
    }
}
