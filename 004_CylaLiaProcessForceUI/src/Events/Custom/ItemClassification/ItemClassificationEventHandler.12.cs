/*
 * Handles SAP Business One UI events for the item classification form: it opens the linked
 * classification group, throttles matrix loads with a counter stored on the form, re-syncs form
 * values after selected fields change, and fills the group code from a Choose From List pick.
 * Several handlers share one pattern: build an IItemClassification, load it from the form, change
 * or keep its values, and write it back to the form. Resizing depends on rectangleResizer, which
 * is created on form load, and on isFormResizedForInitialization, which skips the first resize
 * after construction or load.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.EventHandlers;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ItemClassification;
using CylaLia.ProcessForce.API.Tools.ItemUtils;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemClassification
{
    /// <summary>
    /// Handles only forms whose FormTypeEx matches this attribute's string, as checked again in
    /// HandleEvent.
    /// </summary>
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_ItemClass")]
    class ItemClassificationEventHandler : ApplicationItemEvent
    {
        public ItemClassificationEventHandler()
        {
            // Starting with the flag set means the first resize event after construction is
            // ignored by OnFormResizeAfter.
            this.isFormResizedForInitialization = true;
            // Starts empty, so OnValidateAfter refreshes the form only for item UIDs that are
            // added to this list.
            ItemsToValidate = new List<string>();
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                switch (itemEvent.ItemUID)
                {
                    // Opens the group behind the group code shown on the form;
                    // SetBubbleEvent(false) runs in every path of this case, including errors.
                    case "grpCodLnk":
                        try
                        {
                            Form form = itemEvent.CurrentForm;
                            // Reads the form's current values into a new classification object so
                            // U_GrpCode matches what is on screen.
                            IItemClassification itemClassification = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemClassification) as IItemClassification;
                            (itemClassification as API.Core.UIUDOBean).LoadFromForm(form);
                            if (!string.IsNullOrEmpty(itemClassification.U_GrpCode))
                            {
                                // The group code is first mapped to a table code; if no code comes
                                // back, no form is opened.
                                string code = GetGroupCode(itemClassification.U_GrpCode);
                                if (!string.IsNullOrEmpty(code))
                                {
                                    API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_31", code, ObjectTypes.ItemClassificationGroup, false);
                                }
                            }

                        }
                        catch (Exception ex)
                        {
                            ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                        }
                        finally
                        {
                            this.SetBubbleEvent(false);
                        }
                        break;

                    default:
                        break;
                }
            }
            finally
            {
            }
        }

        private string GetGroupCode(string grpCode)
        {
            // Passes an empty first argument and the group code as the second.
            return ItemDetails.GetItemClassificationGroupTableCode("", grpCode);
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Uses the application's active form rather than the event's form.
            Form form = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                // The "Load" user data source is a countdown: while it is positive, each matrix
                // load is cancelled and the count drops by one. With "2", the first two loads are
                // blocked (2→1→0) and the third runs.
                int count = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                if (count > 0)
                {
                    this.SetBubbleEvent(false);
                    form.DataSources.UserDataSources.Item("Load").Value = (count - 1).ToString();
                }
            }
            catch
            { }
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                SwitchPanel(ref itemEvent);
            }
            finally
            {
            }
        }

        #region Validation refresh
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Only acts on an item whose value actually changed and whose UID is listed in
                // ItemsToValidate.
                if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
                {
                    Form form = itemEvent.CurrentForm;
                    try
                    {
                        // Freezing stops repaints while values are written back; the finally block
                        // unfreezes even after an error.
                        form.Freeze(true);
                        IItemClassification itemClassification = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemClassification) as IItemClassification;
                        (itemClassification as API.Core.UIUDOBean).LoadFromForm(form);
                        (itemClassification as API.Core.UIUDOBean).LoadToForm(form);
                    }
                    catch (Exception ex)
                    {
                        // Errors here go to the status bar only; the press handler instead uses
                        // ExceptionHandler.
                        ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
            }
            finally
            {
            }
        }
        #endregion


        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                int  defaultHeight = 0;
                int  defaultWidth = 0;
                // Default size is read from the form's XML definition under the current directory;
                // a zero in either dimension or any exception falls back to 330 high by 520 wide.
                defaultHeight = RectangleResizer.GetDefaultHeight(Environment.CurrentDirectory+ "\\UI\\Forms\\Custom\\ItemClassification\\DORBEFEN_ItemClassificationForm.xml", "DORBEFEN_ItemClass_");
                defaultWidth = RectangleResizer.GetDefaultWidth(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ItemClassification\\DORBEFEN_ItemClassificationForm.xml", "DORBEFEN_ItemClass_");
                if (defaultHeight == 0 || defaultWidth == 0)
                {
                    rectangleResizer = new Helpers.RectangleResizer(330, 520);
                }
                else
                {
                    rectangleResizer = new Helpers.RectangleResizer(defaultHeight,defaultWidth);
                }
            }
            catch (Exception )
            {
                rectangleResizer = new Helpers.RectangleResizer(330, 520);

            }
            // Re-arms the skip so the resize caused by loading does not move the rectangle.
            isFormResizedForInitialization = true;
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Resizes "ClassRect" only for after-action events that are not the first one
                // after load or construction; the flag is cleared on every call.
                if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
                {
                    Form form = itemEvent.CurrentForm;
                    rectangleResizer.Resize(form, "ClassRect");
                }
                isFormResizedForInitialization = false;
            }
            finally { }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                ChooseFromListEvent cflEvent = itemEvent.CFL_Event;
                // Returns early when the pick yields no selection.
                if (cflEvent.SelectedObjects == null)
                    return;
                string cflUID = cflEvent.ChooseFromListUID;
                switch (cflUID)
                {
                    case "CFL_1":
                        Form form = itemEvent.CurrentForm;
                        IItemClassification itemClassification = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemClassification);
                        (itemClassification as API.Core.UIUDOBean).LoadFromForm(form);
                        // Takes U_GrpCode from the first selected row only, then writes the whole
                        // object back to the form.
                        itemClassification.U_GrpCode = cflEvent.SelectedObjects.GetValue("U_GrpCode", 0);
                        (itemClassification as API.Core.UIUDOBean).LoadToForm(form);
                        break;
                }
            }
            finally
            { }
        }

        private void SwitchPanel(ref PItemEvent itemEvent)
        {
            
        }
            
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Restricts this handler to the item classification form type.
            return itemEvent.FormTypeEx == "DORBEFEN_ItemClass";
        }

    }

}
