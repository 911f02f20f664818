/*
 * Handles item events for forms whose FormTypeEx is "DORBEFEN_ItemTxtGrp". Form load builds a
 * RectangleResizer that later resize events apply, and the isFormResizedForInitialization flag
 * makes the first resize after construction or load do nothing. Matrix loads read a "Load" counter
 * stored in the form's user data source and stop the event while the counter is above zero.
 * Validation of a changed item listed in ItemsToValidate passes the form through an item text
 * group document while the form is frozen.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using CylaLia.Core.DataBinding;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events.Enum;
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Utils;
using CylaLia.ProcessForce.UI.Events.Helpers;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemTextGroup
{
    [EnableEvent("DORBEFEN_ItemTxtGrp")]
    class ItemTextGroupEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        public ItemTextGroupEventHandler()
            : base()
        {
            // Set so that the first resize event after construction skips the resizer.
            isFormResizedForInitialization = true;
            ItemsToValidate = new List<string>();
        }
        public override void OnMatrixLoadBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                var oForm = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    // If "Load" is missing or not numeric, the empty catch lets the matrix load go
                    // ahead unchanged.
                    int loadCount = Convert.ToInt32(oForm.DataSources.UserDataSources.Item("Load").Value);
                    if (loadCount > 0)
                    {
                        // Example: "Load" is "2", so this load is not bubbled and the counter
                        // becomes "1". At "0" the load proceeds.
                        SetBubbleEvent(false);
                        oForm.DataSources.UserDataSources.Item("Load").Value = (loadCount - 1).ToString();
                    }
                }
                catch
                { }
          
            }
            catch (Exception er)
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
            catch (Exception er)
            {

                throw;
            }
        }
        public override void OnValidateAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemChanged)
                {
                    // ItemsToValidate starts empty in the constructor, so only items added to it
                    // reach the document round trip.
                    if (!ItemsToValidate.Contains(itemEvent.ItemUID))
                        return;
                    var oForm = itemEvent.CurrentForm;
                    try
                    {
                        // Freezing keeps the form from redrawing while it is reloaded, and the
                        // finally block unfreezes it even after an error.
                        oForm.Freeze(true);
                        // The document reads the current form values with LoadFromForm, then
                        // writes itself back into the same form with LoadToForm.
                        var oDoc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemTextGroup) as global::CylaLia.ProcessForce.API.Documents.ItemTextGroup.IItemTextGroup;
                        (oDoc as UIUDOBean).LoadFromForm(oForm);
                        (oDoc as UIUDOBean).LoadToForm(oForm);
                    }
                    catch (Exception ex)
                    {
                        // Errors from the round trip appear as a short status bar message and are
                        // not rethrown.
                        ConnectionHolder.Application.StatusBar.SetText(ex.Message
                            , SAPbouiCOM.BoMessageTime.bmt_Short
                            , SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                    }
                    finally
                    {
                        oForm.Freeze(false);
                    }
                }
            }
            catch (Exception er)
            {

                throw;
            }
        }
        public override void OnFormLoadAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                try
                {
                    // The default size comes from the form XML under the current directory. A zero
                    // height or width, or any exception, falls back to 330 by 520 (height first,
                    // as the else branch passes rectHeight, then rectWidth).
                    int rectHeight = RectangleResizer.GetDefaultHeight(Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemTextGroup\DORBEFEN_ItemTextGroupForm.xml", "DORBEFEN_ItemTxtGrp_");
                    int rectWidth = RectangleResizer.GetDefaultWidth(Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemTextGroup\DORBEFEN_ItemTextGroupForm.xml", "DORBEFEN_ItemTxtGrp_");
                    if (rectHeight == 0 || rectWidth == 0)
                        rectangleResizer = new RectangleResizer(330, 520);
                    else
                        rectangleResizer = new RectangleResizer(rectHeight, rectWidth);
                }
                catch (Exception)
                {
                    rectangleResizer = new RectangleResizer(330, 520);
                }
                // Re-arms the skip, so the resize event that follows the load leaves the form as
                // it is.
                isFormResizedForInitialization = true;
            }
            catch (Exception er)
            {

                throw;
            }
        }
        public override void OnFormResizeAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                // The resizer runs only on the after-action event and only once the initial resize
                // has been skipped.
                if ((itemEvent.BeforeAction == false) && (isFormResizedForInitialization == false))
                {
                    SAPbouiCOM.Form oForm = itemEvent.CurrentForm;
                    rectangleResizer.Resize(oForm);
                }
                // Cleared on every event, so a single resize is skipped after each load.
                isFormResizedForInitialization = false;
            }
            catch (Exception er)
            {

                throw;
            }
        }
        private void SwitchPanel(ref PItemEvent itemEvent)
        {
        }
        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            // Returns true only for this form type, so other forms' events are not handled here.
            if (itemEvent.FormTypeEx != "DORBEFEN_ItemTxtGrp")
                return false;
            return true;
        }
    }
}
