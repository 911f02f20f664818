/*
 * Handles item events for forms of type "DORBEFEN_ItemTxtGrp". It holds back matrix loads while a
 * "Load" counter on the form is above zero, refreshes the form through an item text group document
 * after a watched item changes, and resizes the form's controls. OnFormLoadAfter builds the
 * resizer from the layout XML, and OnFormResizeAfter uses it. The shared
 * isFormResizedForInitialization flag makes OnFormResizeAfter skip the first resize event after
 * construction or load.
 */
using CylaLia.Core;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemTextGroup;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemTextGroup
{
    [EnableEvent("DORBEFEN_ItemTxtGrp")]
    internal class ItemTextGroupEventHandler : ApplicationItemEvent
    {
        public ItemTextGroupEventHandler()
        {
            // Starts true so the first resize event, which comes from opening the form, does not
            // rescale controls.
            this.isFormResizedForInitialization = true;
            // Starts empty, so OnValidateAfter acts only on item UIDs added to this list later.
            ItemsToValidate = new List<string>();
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var form = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    // Each pending count cancels one matrix load. For example, "Load" = "2" blocks
                    // the next two loads (2→1, 1→0) and lets the third through. A missing or
                    // non-numeric value lands in the empty catch, and the load goes ahead.
                    var matrixRowCounter = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                    if (matrixRowCounter > 0)
                    {
                        SetBubbleEvent(false);
                        form.DataSources.UserDataSources.Item("Load").Value = (matrixRowCounter - 1).ToString();
                    }
                }
                catch { }
            }
            catch (Exception exp)
            {
                throw;
            }
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                SwitchPanel(ref itemEvent);
            }
            catch (Exception exp)
            {
                throw;
            }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemChanged)
                {
                    // Only changed items that appear in ItemsToValidate trigger the refresh.
                    if (ItemsToValidate.Contains(itemEvent.ItemUID))
                    {
                        var form = itemEvent.CurrentForm;
                        try
                        {
                            // Freezing hides the redraws caused by copying form values into the
                            // document and back. The finally block unfreezes the form even when
                            // that copy throws.
                            form.Freeze(true);

                            // The document is created with an empty key. LoadFromForm reads the
                            // current form values, and LoadToForm writes the document's state back
                            // to the form.
                            IItemTextGroup itg = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.pf_ItemTextGroup) as IItemTextGroup;
                            (itg as API.Core.UIUDOBean).LoadFromForm(form);
                            (itg as API.Core.UIUDOBean).LoadToForm(form);
                        }
                        catch (Exception exc)
                        {
                            // Errors here are shown as a short status-bar error and are not
                            // rethrown, so the validate event still completes.
                            ConnectionHolder.Application.StatusBar.SetText(exc.Message, SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                        }
                        finally
                        {
                            form.Freeze(false);
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                throw;
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                try
                {
                    var defaultHeight = Helpers.RectangleResizer.GetDefaultHeight(System.Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ItemTextGroup\\DORBEFEN_ItemTextGroupForm.xml", "DORBEFEN_ItemTxtGrp_");
                    var defaultWidth = Helpers.RectangleResizer.GetDefaultWidth(System.Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ItemTextGroup\\DORBEFEN_ItemTextGroupForm.xml", "DORBEFEN_ItemTxtGrp_");
                    // A zero in either dimension means the XML gave no usable default, so the
                    // fixed 330 by 520 size is used. The resizer takes height first, then width.
                    if (defaultHeight == 0 || defaultWidth == 0)
                    {
                        this.rectangleResizer = new Helpers.RectangleResizer(330, 520);
                    }
                    else
                    {
                        this.rectangleResizer = new Helpers.RectangleResizer(defaultHeight, defaultWidth);
                    }
                }
                catch (Exception exc)
                {
                    this.rectangleResizer = new Helpers.RectangleResizer(330, 520);
                }
                // Set again here so the resize that follows loading is also skipped.
                this.isFormResizedForInitialization = true;
            }
            catch (Exception exp)
            {
                throw;
            }
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Only the after-action phase resizes controls.
                if ((!itemEvent.BeforeAction))
                {
                    if (!this.isFormResizedForInitialization)
                    {
                        var form = itemEvent.CurrentForm;
                        this.rectangleResizer.Resize(form);
                    }
                }
                // Cleared after every resize event, so only the first one after initialization is
                // skipped.
                this.isFormResizedForInitialization = false;
            }
            catch (Exception exp)
            {
                throw;
            }
        }

        private void SwitchPanel(ref PItemEvent itemEvent)
        {

        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        { 
            // Returns true only when the event's form type matches exactly.
            bool BubbleEvent = (itemEvent.FormTypeEx == "DORBEFEN_ItemTxtGrp");
            return BubbleEvent;
        }
    }
}
