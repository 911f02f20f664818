/*
 * Extends the form of type "228" while it loads: FormUpdater merges extra items from an XML
 * definition, then the handler stacks them under existing items, copies width and left edges from
 * reference items, and shows or hides them by the value of combo item "6". The order of calls
 * matters, because positioning needs the merged items to exist and visibility must be set on the
 * first load. On resize only the left edges are set again, and on a combo selection visibility is
 * recomputed while the form is frozen. Before the two lead-time edit boxes validate, their text is
 * checked, and an invalid value stops the event through SetBubbleEvent(false). COM references
 * taken from Items are passed to Memory.ReleaseComObject after use.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.Tools.FormUpdater.Engine;
using CylaLia.Core.Translations;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using CylaLia.Core.Exceptions;

namespace CylaLia.ProcessForce.UI.Events.SAP.DocumentSettings
{
    /// <summary>
    /// Both this attribute and HandleEvent name form type "228"; HandleEvent is the check in this
    /// class that turns away events from other form types.
    /// </summary>
    [EnableEvent("228")]
    class DocumentSettingsEventHandler : ApplicationItemEvent
    {
        public DocumentSettingsEventHandler() : base() { }

        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // The XML items must be merged first, because every lookup of the added IDs below,
                // such as "iLeadTimL" or "ValRevRDR", depends on those items being on the form.
                FormUpdater.UpdateFormEx(itemEvent.CurrentForm, itemEvent.FormTypeEx, "UI\\Forms\\SAP\\DocumentSettings\\DORBEFEN_DocumentSettingsForm.xml", "Document Settings");
                var form = itemEvent.CurrentForm;

                // Each call places an item relative to one placed just before it, so where
                // iLeadTimL lands below item "30" decides where the other three lead-time items
                // end up.
                ItemPositioning.PositionFirstItemUnderTheSecond(form, "iLeadTimL", "30");
                ItemPositioning.PositionFirstItemOnRightOfTheSecond(form, "iLeadTimE", "iLeadTimL");
                ItemPositioning.PositionFirstItemUnderTheSecond(form, "rLeadTimL", "iLeadTimL");
                ItemPositioning.PositionFirstItemUnderTheSecond(form, "rLeadTimE", "iLeadTimE");

                // The three routing-stage items form their own chain starting under item
                // "234000059", each one under the previous.
                ItemPositioning.PositionFirstItemUnderTheSecond(form, "ValRevRDR", "234000059");
                ItemPositioning.PositionFirstItemUnderTheSecond(form, "AprRDRMO", "ValRevRDR");
                ItemPositioning.PositionFirstItemUnderTheSecond(form, "MatPhMO", "AprRDRMO");

                // These run after the vertical stacking, and SetLeftPositions assigns Left to all
                // seven added items.
                SetLeadTimeEditextboxWidth(form);
                SetLeftPositions(form);

                // Visibility has to be set here from the combo value the form opens with, because
                // OnComboSelectAfter runs only on later selections.
                SetVisibilityOfLeadTimeItems(form.Items);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Gives both lead-time edit boxes the width of item "111", the same item whose Left they
        /// take in SetLeftPositions, so they line up with it.
        /// </summary>
        private void SetLeadTimeEditextboxWidth(Form form)
        {
            var items = form.Items;
            var widthReference = items.Item("111");
            var leadTimeIEditTextBox = items.Item("iLeadTimE");
            var leadTimeREditTextBox = items.Item("rLeadTimE");

            try
            {
                leadTimeIEditTextBox.Width = widthReference.Width;
                leadTimeREditTextBox.Width = widthReference.Width;
            }
            finally
            {
                // The finally releases all four references, the Items collection included, even if
                // setting a width throws.
                Memory.ReleaseComObject(leadTimeREditTextBox, leadTimeIEditTextBox, widthReference, items);
            }
        }

        /// <summary>
        /// Runs on load and again after every resize.
        /// </summary>
        private void SetLeftPositions(Form form)
        {
            var items = form.Items;
            var leftPositionReference = items.Item("40");
            var rightPositionReference = items.Item("111");

            try
            {
                #region Left - X Position
                // Base AddOn Version set left position to 40
                // If notebook or monitor (or any other device) cropped the screen, the form need to be corresponding resized,
                // SAP B1 does this work. Form size wide equals about 540px.
                // Base AddOn elements set is 40px from left position of form. Which means it exceed the form bounds when form resized.
                // We have to overwrite its position.
                var controlIdForSetUiElementLeftPositionAllLeft = new List<string>()
                    {
                        "ValRevRDR", "AprRDRMO", "MatPhMO", "iLeadTimL", "rLeadTimL"
                    };
                // Every listed item takes the Left of item "40"; for example, if item "40" has
                // Left 5, all five items get Left 5, whatever position they had before.
                UITools.SetControlsLeftPosition(form.Items, controlIdForSetUiElementLeftPositionAllLeft, leftPositionReference.Left);



                // The lead time edit boxes are aligned with item 111.
                var controlIdForSetUiElementLeftPositionRight = new List<string>()
                    {
                         "iLeadTimE", "rLeadTimE"
                    };
                // The two edit boxes take the Left of item "111", so together with the copied
                // width they fill the same horizontal span as that item.
                UITools.SetControlsLeftPosition(form.Items, controlIdForSetUiElementLeftPositionRight, rightPositionReference.Left);
                #endregion

            }
            finally
            {
                Memory.ReleaseComObject(rightPositionReference, leftPositionReference, items);
            }
        }

        /// <summary>
        /// Only the left edges are recalculated after a resize; widths and the vertical stacking
        /// done at load are left as they are.
        /// </summary>
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                SetLeftPositions(itemEvent.CurrentForm);
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Returns true only when FormTypeEx is exactly "228", so the overrides in this class only
        /// handle events from that form.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                return (itemEvent.FormTypeEx == "228");
            }
            catch (Exception)
            {
                throw;
            }
        }
        
        /// <summary>
        /// Visibility is recomputed from item "6" after any combo selection on the form. Freeze
        /// stops redraws while seven items change, and the finally unfreezes the form even if the
        /// update fails.
        /// </summary>
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var form = itemEvent.CurrentForm;
                var items = form.Items;
                try
                {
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
        /// When the trimmed value of combo "6" is one of the five listed codes, the four lead-time
        /// items are shown and enabled; the three routing-stage items are shown and enabled only
        /// for "17". Any other value, including an empty one, hides and disables all seven.
        /// </summary>
        private static void SetVisibilityOfLeadTimeItems(Items items)
        {
            var documentSubTypeItem = items.Item("6");
            var documentSubTypeComboBox = documentSubTypeItem.Specific as ComboBox;


            var leadTimeLabelEditTextBox = items.Item("iLeadTimL");
            var receiveLeadTimeLabelEditTextBox = items.Item("rLeadTimL");
            var internalLeadTimeEditTextBox = items.Item("iLeadTimE");
            var receiveLeadTimeEditTextBox = items.Item("rLeadTimE");


            var validityReportRoutingStages = items.Item("ValRevRDR");
            var approveRoutingStagesOnMaterialRequirementPlanning = items.Item("AprRDRMO");
            var materialPhantoms = items.Item("MatPhMO");

            if (documentSubTypeComboBox.Value.Trim() == "17"
                || documentSubTypeComboBox.Value.Trim() == "22"
                || documentSubTypeComboBox.Value.Trim() == "540000006"
                || documentSubTypeComboBox.Value.Trim() == "1250000001"
                || documentSubTypeComboBox.Value.Trim() == "1470000113")
            {
                //LeadTimes enable
                leadTimeLabelEditTextBox.Visible = true;
                receiveLeadTimeLabelEditTextBox.Visible = true;
                internalLeadTimeEditTextBox.Visible = true;
                receiveLeadTimeEditTextBox.Visible = true;

                leadTimeLabelEditTextBox.Enabled = true;
                receiveLeadTimeLabelEditTextBox.Enabled = true;
                internalLeadTimeEditTextBox.Enabled = true;
                receiveLeadTimeEditTextBox.Enabled = true;


                // ValidityReportRoutingStages
                // ApproveRoutingStagesOnMaterialRequirementPlanning
                // MaterialPhantoms
                bool routingStagesShouldBeEnabled = documentSubTypeComboBox.Value.Trim() == "17";

                validityReportRoutingStages.Enabled = routingStagesShouldBeEnabled;
                validityReportRoutingStages.Visible = routingStagesShouldBeEnabled;

                approveRoutingStagesOnMaterialRequirementPlanning.Enabled = routingStagesShouldBeEnabled;
                approveRoutingStagesOnMaterialRequirementPlanning.Visible = routingStagesShouldBeEnabled;

                materialPhantoms.Enabled = routingStagesShouldBeEnabled;
                materialPhantoms.Visible = routingStagesShouldBeEnabled;
            }
            else //LeadTimes disable
            {
                leadTimeLabelEditTextBox.Visible = false;
                receiveLeadTimeLabelEditTextBox.Visible = false;
                internalLeadTimeEditTextBox.Visible = false;
                receiveLeadTimeEditTextBox.Visible = false;

                leadTimeLabelEditTextBox.Enabled = false;
                receiveLeadTimeLabelEditTextBox.Enabled = false;
                internalLeadTimeEditTextBox.Enabled = false;
                receiveLeadTimeEditTextBox.Enabled = false;


                // ValidityReportRoutingStages
                // ApproveRoutingStagesOnMaterialRequirementPlanning
                // MaterialPhantoms
                validityReportRoutingStages.Enabled = false;
                validityReportRoutingStages.Visible = false;

                approveRoutingStagesOnMaterialRequirementPlanning.Enabled = false;
                approveRoutingStagesOnMaterialRequirementPlanning.Visible = false;

                materialPhantoms.Enabled = false;
                materialPhantoms.Visible = false;
            }
            // Releases the nine references fetched here; the Items collection belongs to the
            // caller and is not released.
            Memory.ReleaseComObject(materialPhantoms, approveRoutingStagesOnMaterialRequirementPlanning, validityReportRoutingStages, receiveLeadTimeEditTextBox, internalLeadTimeEditTextBox, receiveLeadTimeLabelEditTextBox, leadTimeLabelEditTextBox, documentSubTypeComboBox, documentSubTypeItem);
        }

        /// <summary>
        /// Only the two lead-time edit boxes are checked; validation of any other item passes
        /// through untouched.
        /// </summary>
        public override void OnValidateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var form = itemEvent.CurrentForm;
                if (itemEvent.ItemUID == "iLeadTimE")
                {

                    var leadTimeIEditTextBox = form.Items.Item("iLeadTimE");
                    var leadTimeIEditTextBoxSpecific = leadTimeIEditTextBox.Specific as EditText;
                    try
                    {
                        // The check reads the edit box's String, its displayed text. If the check
                        // fails, an error appears in the status bar and SetBubbleEvent(false)
                        // stops the validation event.
                        if (!CylaLia.Core.UI.Tools.DateAndTimeConversionsToolClass.ValidateInternalLeadTime(leadTimeIEditTextBoxSpecific.String))
                        {
                            CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_InternalLeadTimeNotValid"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                            SetBubbleEvent(false);
                        }
                    }
                    catch (Exception ex)
                    {
                        // An exception during the check is shown and logged here instead of being
                        // rethrown, so on this path SetBubbleEvent(false) is never reached.
                        ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);



                    }
                    finally
                    {
                        Memory.ReleaseComObject(leadTimeIEditTextBox, leadTimeIEditTextBoxSpecific);
                    }
                }
                // Same pattern for the receive lead time, with its own validator and message key.
                if (itemEvent.ItemUID == "rLeadTimE")
                {

                    var receiveLeadTimeEditTextBox = form.Items.Item("rLeadTimE");
                    var receiveLeadTimeEditTextBoxSpecific = receiveLeadTimeEditTextBox.Specific as EditText;
                    try
                    {
                        if (!CylaLia.Core.UI.Tools.DateAndTimeConversionsToolClass.ValidateReceiveLeadTime(receiveLeadTimeEditTextBoxSpecific.String))
                        {
                            CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_ReceiveLeadTimeNotValid"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                            SetBubbleEvent(false);
                        }
                    }
                    catch (Exception ex)
                    {
                        ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);



                    }
                    finally
                    {
                        Memory.ReleaseComObject(receiveLeadTimeEditTextBox, receiveLeadTimeEditTextBoxSpecific);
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
