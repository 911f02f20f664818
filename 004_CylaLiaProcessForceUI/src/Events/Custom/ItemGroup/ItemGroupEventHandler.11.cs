/*
 * Handles SAP Business One UI item events for forms of type "DORBEFEN_OIGroup", which are selected
 * by the EnableEvent attribute and checked again in HandleEvent. Form state passes through an
 * IItemGroup object from UdoFactoryClass: LoadFromForm reads the screen into it and LoadToForm
 * writes it back. A link button opens another form through a menu and searches it by the group
 * code. The handler also counts down a "Load" user data source to cancel matrix loads, and resizes
 * the "Rect" item using a size read from the form's XML, skipping the first resize after each
 * load.
 */
using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using SbouiCOM = SAPbouiCOM;
using static System.Environment;
using NLog;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Documents.ItemGroup;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemGroup
{
    [EnableEvent("DORBEFEN_OIGroup")]
    class ItemGroupEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// The flag starts true so the first resize event is skipped, and ItemsToValidate starts
        /// empty, so OnValidateAfter does nothing until UIDs are added to it.
        /// </summary>
        public ItemGroupEventHandler()
        {
            isFormResizedForInitialization = true;
            ItemsToValidate = new List<string>();
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Only "grpCodLnk" is handled, and other pressed items bubble as usual.
                if (itemEvent.ItemUID.Equals("grpCodLnk"))
                {
                    SbouiCOM.Form FORM = itemEvent.CurrentForm;

                    // The group is created with an empty key and filled from the open form, so the
                    // code used is whatever is currently on screen, saved or not.
                    IItemGroup itemGroup = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemGroup) as IItemGroup;
                    ((object)itemGroup as UIUDOBean).LoadFromForm(FORM);
                    string code = itemGroup.U_GGrpCode;

                    // Reading ActiveForm right after activating the menu assumes the form opened
                    // by that menu has become the active one.
                    ConnectionHolder.Application.Menus.Item("DORBEFEN_38").Activate();
                    SbouiCOM.Form resgroup = ConnectionHolder.Application.Forms.ActiveForm;
                    // Find mode is set before the code is written, so clicking item "1" runs a
                    // search on "oprCodBox".
                    resgroup.Mode = BoFormMode.fm_FIND_MODE;
                    (resgroup.Items.Item("oprCodBox").Specific as EditText).Value = code;
                    resgroup.Items.Item("1").Click(BoCellClickType.ct_Regular);
                    // Cancels the default handling of the link press, leaving only the navigation
                    // done above.
                    base.SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                SbouiCOM.Form form = itemEvent.CurrentForm;
                // If "Load" is missing or not numeric, the exception is swallowed and the matrix
                // load goes ahead.
                try
                {
                    // A countdown of loads to cancel. For example, "2" cancels this load and the
                    // next one, going to "1" and then "0", and at zero or below loads proceed.
                    int loads = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);

                    if (loads > 0)
                    {
                        base.SetBubbleEvent(false);
                        form.DataSources.UserDataSources.Item("Load").Value = (loads - 1).ToString();
                    }
                }
                catch { }
            }
            catch (Exception ex)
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
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Runs only when the value really changed and the item's UID is listed in
                // ItemsToValidate.
                if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
                {
                    SbouiCOM.Form FORM = itemEvent.CurrentForm;
                    try
                    {
                        // Freezing stops redraws during the read and write, and the finally block
                        // unfreezes the form even if they fail.
                        FORM.Freeze(true);

                        // Reading the form into the group and writing it straight back rewrites
                        // the form fields from the object's values.
                        IItemGroup itemGroup = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemGroup) as IItemGroup;
                        ((object)itemGroup as UIUDOBean).LoadFromForm(FORM);
                        ((object)itemGroup as UIUDOBean).LoadToForm(FORM);
                    }
                    catch (Exception ex)
                    {
                        // Errors are reported on the status bar instead of being thrown out of the
                        // validate event.
                        ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    }
                    finally { FORM.Freeze(false); }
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
                    string uri = @"\UI\Forms\Custom\ItemGroup\DORBEFEN_ItemGroupForm.xml";
                    // The default size comes from the form XML under the working directory, under
                    // the prefix "DORBEFEN_OIGroup_". If either value is 0, or reading throws, 330
                    // height by 520 width is used.
                    int height = Helpers.RectangleResizer.GetDefaultHeight($"{CurrentDirectory}{uri}", "DORBEFEN_OIGroup_");
                    int width = Helpers.RectangleResizer.GetDefaultWidth($"{CurrentDirectory}{uri}", "DORBEFEN_OIGroup_");
                    if (height == 0 || width == 0)
                    {
                        rectangleResizer = new Helpers.RectangleResizer(330, 520);
                    }
                    else
                    {
                        rectangleResizer = new Helpers.RectangleResizer(height, width);
                    }
                }
                catch (Exception e)
                {
                    rectangleResizer = new Helpers.RectangleResizer(330, 520);
                }

                // Makes the resize event that follows this load skip resizing.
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
                // The flag is cleared on every call, so only one resize is skipped after each
                // load. For example, a load sets it true, the next resize is skipped and clears
                // it, and the one after that resizes "Rect".
                if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
                {
                    SbouiCOM.Form form = itemEvent.CurrentForm;
                    rectangleResizer.Resize(form, "Rect");
                }
                isFormResizedForInitialization = false;
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                SbouiCOM.ChooseFromListEvent cfl_Event = (SbouiCOM.ChooseFromListEvent)itemEvent.CFL_Event;

                // Nothing is applied when no objects were selected.
                if (cfl_Event.SelectedObjects == null)
                    return;

                else
                {
                    if (cfl_Event.ChooseFromListUID == "CFL_1")
                    {
                        SbouiCOM.Form form = itemEvent.CurrentForm;

                        try
                        {
                            form.Freeze(true);

                            // Only the first selected row, index 0, is used.
                            string code = cfl_Event.SelectedObjects.GetValue("U_GrpCode", 0);
                            string name = cfl_Event.SelectedObjects.GetValue("U_GrpName", 0);

                            IItemGroup itemGroup = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemGroup) as IItemGroup;

                            ((object)itemGroup as UIUDOBean).LoadFromForm(form);
                            // The code is set after loading from the form, so writing back changes
                            // the group code and leaves the other loaded fields as they were.
                            itemGroup.U_GGrpCode = code;
                            ((object)itemGroup as UIUDOBean).LoadToForm(form);

                            // The name is stored in the "GroupName" user data source, separately
                            // from the item group object.
                            FormTools.SetUDSValue(form, "GroupName", name);

                            // Add mode is kept, and any other mode is switched to update so the
                            // change is marked for saving.
                            if (form.Mode != BoFormMode.fm_ADD_MODE)
                                form.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                        finally { form.Freeze(false); }
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // Repeats the form type check by exact string comparison.
                bool ret = itemEvent.FormTypeEx == "DORBEFEN_OIGroup";
                return ret;
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        private void SwitchPanel(ref PItemEvent itemEvent)
        {

        }


    }
}
