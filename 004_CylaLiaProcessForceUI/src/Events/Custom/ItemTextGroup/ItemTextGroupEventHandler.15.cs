/*
 * Handles SAP Business One UI item events for forms whose type is "DORBEFEN_ItemTxtGrp". It holds
 * back matrix loads while a counter on the form is above zero, and reloads the item text group
 * document through the form when a listed item changes. It also resizes the form's controls after
 * a resize. OnFormLoadAfter builds the resizer that OnFormResizeAfter uses. The
 * isFormResizedForInitialization flag makes the first resize event after construction or load skip
 * resizing.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemTextGroup;
using CylaLia.ProcessForce.UI.Events.Helpers;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemTextGroup
{
    [EnableEvent("DORBEFEN_ItemTxtGrp")]
    internal class ItemTextGroupEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        public ItemTextGroupEventHandler()
        {
            // Starts true so that the first resize event, before any form load has built
            // rectangleResizer, does not resize.
            isFormResizedForInitialization = true;
            ItemsToValidate = new List<string>();
        }
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            #region MTX Paging
            const string mOperationLoad = "Load";

            // The counter is read from the active form, not from the form named by FormUID.
            var frm = ConnectionHolder.Application.Forms.ActiveForm;
            int operation;
            try
            {
                // The "Load" user data source counts matrix loads to hold back. With a value of 2,
                // this load is cancelled and 1 is stored, the next is cancelled and 0 is stored,
                // and later loads go ahead. Any error from reading or parsing the value is
                // swallowed, so the load then proceeds normally.
                operation = Convert.ToInt32(frm.DataSources.UserDataSources.Item(mOperationLoad).Value);
                if (operation > 0)
                {
                    SetBubbleEvent(false);
                    frm.DataSources.UserDataSources.Item(mOperationLoad).Value = (operation - 1).ToString();

                }
            }
            catch
            {
            }
            #endregion
        }
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                SwitchPanel(ref itemEvent);
            }
            catch (Exception)
            {
                throw;
            }
        }
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            
            try
            {

                // Reloads only when the value really changed and the item UID is listed in
                // ItemsToValidate.
                if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
                {
                    var form = itemEvent.CurrentForm;
                    try
                    {
                        // Freezing hides the redraw during the round trip, and the finally block
                        // unfreezes the form even when loading fails. Errors are shown on the
                        // status bar instead of being thrown.
                        form.Freeze(true);
                        // The document is filled from the form and then written back to it, so the
                        // form shows whatever values the document holds after loading.
                        var manager = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemTextGroup) as IItemTextGroup;
                        (manager as UIUDOBean).LoadFromForm(form);
                        (manager as UIUDOBean).LoadToForm(form);
                    }
                    catch (Exception ex)
                    {
                        ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }



            }
            catch (Exception)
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
                    var defaultHeight = Helpers.RectangleResizer.GetDefaultHeight(Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemTextGroup\DORBEFEN_ItemTextGroupForm.xml", "DORBEFEN_ItemTxtGrp_");
                    var defaultWidth = Helpers.RectangleResizer.GetDefaultWidth(Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemTextGroup\DORBEFEN_ItemTextGroupForm.xml", "DORBEFEN_ItemTxtGrp_");
                    // Height and width come from the form's XML definition. If either is 0 or
                    // reading throws, the fixed 330 by 520 default is used instead.
                    if (defaultHeight == 0 || defaultWidth == 0)
                        rectangleResizer = new RectangleResizer(330, 520);
                    else
                        rectangleResizer = new RectangleResizer(defaultHeight, defaultWidth);

                }
                catch (Exception)
                {
                    rectangleResizer = new RectangleResizer(330, 520);
                }
                isFormResizedForInitialization = true;
            }
            catch (Exception)
            {
                throw;
            }
        }
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {

            try
            {
                // Resizes only on the after-action event and only when the flag is clear. The flag
                // is cleared on every call, so only the first resize after construction or load is
                // skipped.
                if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
                {
                    var frm = itemEvent.CurrentForm;
                    rectangleResizer.Resize(frm, new string[0]);

                }
                isFormResizedForInitialization = false;



            }
            catch (Exception)
            {
                throw;
            }
        }
        void SwitchPanel(ref PItemEvent itemEvent)
        {
        }

        /// <summary>
        /// The base handler dispatches events only for this form type.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_ItemTxtGrp";
        }
    }
}
