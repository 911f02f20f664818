/*
 * Handles SAP Business One UI events for the item text group form, and only for forms whose
 * FormTypeEx is "DORBEFEN_ItemTxtGrp". A counter in the form's "Load" user data source decides
 * whether a matrix load is cancelled. Changed items listed in ItemsToValidate trigger a round trip
 * of the form's data through an item text group document. On form load, a RectangleResizer is
 * built from the form's XML layout, and the isFormResizedForInitialization flag makes the handler
 * skip the first resize after load or construction.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemTextGroup;
using CylaLia.ProcessForce.UI.Events.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemTextGroup
{
    [EnableEvent("DORBEFEN_ItemTxtGrp")]
    internal class ItemTextGroupEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        /// <summary>
        /// The flag starts true so the first resize event after construction does not run the
        /// resizer. ItemsToValidate starts empty.
        /// </summary>
        public ItemTextGroupEventHandler() : base()
        {
            this.isFormResizedForInitialization = true;
            ItemsToValidate = new List<string>();
        }
        public override void OnMatrixLoadBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                var form = Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    // "Load" counts how many matrix loads to cancel: "2" cancels the next two
                    // loads, storing "1" and then "0". A missing source or a non-numeric value is
                    // swallowed by the inner catch, and the load goes ahead.
                    var LoadVal = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                    if (LoadVal > 0)
                    {
                        // Returning false through the bubble event cancels the matrix load for
                        // this event.
                        SetBubbleEvent(false);
                        form.DataSources.UserDataSources.Item("Load").Value = (LoadVal - 1).ToString();
                    }
                }
                catch { }
            }
            catch (Exception ex)
            {

                throw;
            }
        }
        public override void OnItemPressedAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                SwitchPanel(ref itemEvent);
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        public override void OnValidateAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                // Runs only when the value actually changed and the item's UID is in
                // ItemsToValidate.
                if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
                {
                    var form = itemEvent.CurrentForm;
                    try
                    {

                        // The form stays frozen while it is rewritten, and the finally block
                        // unfreezes it even when loading fails.
                        form.Freeze(true);
                        // Builds an empty item text group document, reads the form's current
                        // values into it and then writes them back onto the form.
                        var UIUDOBean = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.psk_ItemTextGroup) as IItemTextGroup;
                        (UIUDOBean as API.Core.UIUDOBean).LoadFromForm(form);
                        (UIUDOBean as API.Core.UIUDOBean).LoadToForm(form);
                        
                    }
                    catch (Exception ex)
                    {
                        // Errors are shown briefly on the status bar and are not rethrown, so
                        // validation still completes.
                        Core.Connection.ConnectionHolder.Application.StatusBar.SetText(ex.Message, SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
            }
            catch (Exception ex)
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
                    // The default size comes from the form's XML definition under the current
                    // directory. A zero height or width, or any exception, falls back to 330 by
                    // 520.
                    var height = RectangleResizer.GetDefaultHeight(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ItemTextGroup\\DORBEFEN_ItemTextGroupForm.xml", "DORBEFEN_ItemTxtGrp_");
                    var width = RectangleResizer.GetDefaultWidth(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ItemTextGroup\\DORBEFEN_ItemTextGroupForm.xml", "DORBEFEN_ItemTxtGrp_");
                    if (height == 0 || width == 0)
                    {
                        rectangleResizer = new RectangleResizer(330, 520);
                    }
                    else
                    {
                        rectangleResizer = new RectangleResizer(height, width);
                    }
                }
                catch (Exception)
                {
                    rectangleResizer = new RectangleResizer(330, 520);
                }

                // Makes the resize event that follows form load skip the resizer.
                isFormResizedForInitialization = true;
            }
            catch (Exception ex)
            {
                throw;
            }

        }
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Resizes only in the after phase, and only when the flag is clear. The flag is
                // cleared on every call, so every resize after the skipped one is applied.
                if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
                {
                    var form = itemEvent.CurrentForm;
                    rectangleResizer.Resize(form, new string[0]);
                }
                isFormResizedForInitialization = false;
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        private void SwitchPanel(ref PItemEvent itemEvent)
        {
        }

        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                // The base event system routes an event here only when this returns true, which is
                // when the form type matches.
                return itemEvent.FormTypeEx == "DORBEFEN_ItemTxtGrp";
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
