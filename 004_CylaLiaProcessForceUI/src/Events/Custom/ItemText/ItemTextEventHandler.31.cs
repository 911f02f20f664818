/*
 * Handles item, validation, choose-from-list, load and resize events for forms of type
 * "DORBEFEN_IText", and keeps the group code on the form in step with a ProcessForce document
 * bean. Most handlers follow one pattern: create a pfGroupType document from the factory, fill it
 * from the form with LoadFromForm, change or keep its fields, then write it back with LoadToForm
 * while the form is frozen. The "GroupName" user data source holds the group's display name and is
 * set or cleared next to the code. OnFormLoadAfter builds the rectangleResizer that
 * OnFormResizeAfter uses later, and isFormResizedForInitialization makes the first resize event
 * after construction or load skip resizing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ItemText;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;
using ApplicationBaseItemEvent = CylaLia.Core.UI.Events.ApplicationItemEvent;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemText
{
    [EnableEvent("DORBEFEN_IText")]
    class ItemTextEventHandler : ApplicationBaseItemEvent
    {
        public ItemTextEventHandler()
        {

            // Starts true so the first resize event this handler receives does not run the
            // resizer, and OnFormResizeAfter then sets it back to false.
            isFormResizedForInitialization = true;
            // Starts empty, so the reload branch in OnValidateAfter runs only for item IDs that
            // are put into this list.
            ItemsToValidate = new List<string>();
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {

            try
            {

                // For the group code link, the code is read from the form through the bean. If it
                // is empty nothing opens; otherwise master data form "DORBEFEN_40" opens for that
                // code. Both paths cancel the bubble, so the default link behaviour never runs.
                if (itemEvent.ItemUID == "grpCodLnk")
                {
                    var form = itemEvent.CurrentForm;

                    dynamic obj = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.pfGroupType);
                    IItemText itemText = obj;
                    (itemText as UIUDOBean).LoadFromForm(form);

                    if (String.IsNullOrEmpty(itemText.U_GrpCode))
                    {
                        SetBubbleEvent(false);
                        return;
                    }

                    FormOpener.OpenMasterDataForm("DORBEFEN_40", itemText.U_GrpCode, false);
                    SetBubbleEvent(false);

                }

            }
            finally
            {

            }
        }


        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {

            try
            {
                // Reads the application's active form rather than looking up the form by FormUID.
                Form oForm = Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;

                try
                {
                    // "Load" acts as a countdown: while it is positive, each matrix load is
                    // cancelled and the value is lowered by one. For example, "2" cancels the next
                    // two loads and leaves "0". If the data source is missing or not numeric, the
                    // exception is swallowed and the load goes ahead.
                    int LoadCount = Convert.ToInt32(oForm.DataSources.UserDataSources.Item("Load").Value);
                    if (LoadCount > 0)
                    {
                        SetBubbleEvent(false);
                        oForm.DataSources.UserDataSources.Item("Load").Value = (LoadCount - 1).ToString();
                    }
                }
                catch
                {

                }
            }
            finally
            {

            }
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
        public override void OnValidateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
            }
            finally
            {

            }
        }
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Runs only when the item's value changed and its ID is listed in ItemsToValidate.
                if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
                {
                    var form = itemEvent.CurrentForm;
                    try
                    {
                        // The freeze is undone in finally, so the form is not left frozen when the
                        // bean throws; the error goes to the status bar and is not rethrown.
                        form.Freeze(true);
                        // Loading from the form and straight back with no field changed writes the
                        // bean's view of the data back onto the form.
                        var obj = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.pfGroupType) as IItemText;
                        (obj as UIUDOBean).LoadFromForm(form);


                        (obj as UIUDOBean).LoadToForm(form);
                    }
                    catch (Exception ex)
                    {
                        CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);

                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
                else if (itemEvent.ItemUID == "grpCodCmb")
                {
                    var form = itemEvent.CurrentForm;
                    // This branch does not check ItemChanged. When the group code box is empty,
                    // the group name is cleared, and U_GrpCode is blanked and written back, so the
                    // code and the name both end up empty.
                    if (string.IsNullOrEmpty((itemEvent.CurrentForm.Items.Item("grpCodCmb").Specific as EditText).Value))
                    {
                        itemEvent.CurrentForm.DataSources.UserDataSources.Item("GroupName").Value = "";
                        try
                        {
                            form.Freeze(true);
                            var obj = Factory.UdoFactoryClass.CreateDocument(string.Empty,
                                ObjectTypes.pfGroupType) as IItemText;
                            (obj as UIUDOBean).LoadFromForm(form);
                            obj.U_GrpCode = "";

                            (obj as UIUDOBean).LoadToForm(form);
                        }
                        catch (Exception ex)
                        {
                            CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(ex.Message,
                                BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);

                        }
                        finally
                        {
                            form.Freeze(false);
                        }

                    }
                }
            }
            finally
            {

            }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                int toReturn;
                int toReturnWidth;
                try
                {
                    // Default height and width are read from the form XML under the current
                    // working directory for the "DORBEFEN_IText_" prefix. If either value is 0, or
                    // the read throws, the size falls back to a height of 330 and a width of 520.
                    toReturn = RectangleResizer.GetDefaultHeight(Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemText\DORBEFEN_ItemTextForm.xml", "DORBEFEN_IText_");
                    toReturnWidth = RectangleResizer.GetDefaultWidth(Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemText\DORBEFEN_ItemTextForm.xml", "DORBEFEN_IText_");

                    if (toReturn == 0 || toReturnWidth == 0)
                    {
                        rectangleResizer = new RectangleResizer(330, 520);

                    }
                    else
                    {
                        rectangleResizer = new RectangleResizer(toReturn, toReturnWidth);
                    }
                }
                catch (Exception)
                {
                    rectangleResizer = new RectangleResizer(330, 520);

                }

                // Set again so that the resize event that follows loading does not trigger the
                // resizer.
                isFormResizedForInitialization = true;
            }
            finally
            {

            }
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Resizes the "Rect" item only on after-action events while the flag is clear. The
                // flag is cleared on every call, so only the one event right after construction or
                // load is skipped.
                if (itemEvent.BeforeAction == false && isFormResizedForInitialization == false)
                {
                    Form form = itemEvent.CurrentForm;
                    rectangleResizer.Resize(form, "Rect");
                }
                isFormResizedForInitialization = false;
            }
            finally
            {

            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {

            try
            {
                ChooseFromListEvent cflEvent = itemEvent.CFL_Event;

                // A list closed with no selection has no selected objects, so the handler returns
                // before freezing and the later unfreeze is never needed.
                if (cflEvent.SelectedObjects == null)
                {
                    return;
                }
                Form form = itemEvent.CurrentForm;
                form.Freeze(true);
                try
                {
                    string cflUID = cflEvent.ChooseFromListUID;

                    switch (cflUID)
                    {


                        case "CFL_1":

                            dynamic itemTxtDyn = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.pfGroupType);
                            IItemText itemTxtUIUDO = itemTxtDyn;
                            (itemTxtUIUDO as UIUDOBean).LoadFromForm(form);

                            // Only the first selected row is used: its Code goes into the bound
                            // group code and its U_GrpName into "GroupName".
                            itemTxtUIUDO.U_GrpCode = cflEvent.SelectedObjects.GetValue("Code", 0);

                            (itemTxtUIUDO as UIUDOBean).LoadToForm(form);

                            form.DataSources.UserDataSources.Item("GroupName").ValueEx = cflEvent.SelectedObjects.GetValue("U_GrpName", 0);
                            // Moving from OK mode to update mode lets the changed code be saved.
                            // Add and find modes are left as they are.
                            if (form.Mode == BoFormMode.fm_OK_MODE)
                                form.Mode = BoFormMode.fm_UPDATE_MODE;
                            break;





                    }
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            finally
            {

            }

        }

        private void SwitchPanel(ref PItemEvent itemEvent)
        {
        }
        public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {
            try
            {

                try
                {

                    // Clears the displayed group name whenever the form status changes. If the
                    // data source is missing, the exception is swallowed.
                    menuEvent.CurrentForm.DataSources.UserDataSources.Item("GroupName").ValueEx =
                        "";
                }
                catch (Exception)
                {
                }
            }
            finally
            {

            }
        }


        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {

                // Returns true only for forms whose type is "DORBEFEN_IText".
                return itemEvent.FormTypeEx == "DORBEFEN_IText";
            }
            finally
            {

            }
        }

        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {

            }
            finally
            {

            }
        }
    }
}
