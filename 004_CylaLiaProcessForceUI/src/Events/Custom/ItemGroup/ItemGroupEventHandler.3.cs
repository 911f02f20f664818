/*
 * Handles SAP Business One item events for forms of type "DORBEFEN_OIGroup", which HandleEvent
 * admits. Pressing the link item opens another form through a menu, puts it in find mode with the
 * current group code and starts the search. Choosing from "CFL_1" writes the selected code into
 * the item group object and back to the form. Item group data moves between object and form
 * through LoadFromForm and LoadToForm. OnFormLoadAfter builds the resizer and sets
 * isFormResizedForInitialization, and OnFormResizeAfter reads and clears that flag so the resize
 * that follows setup is skipped.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ItemGroup;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;
using CylaLia.Core.Connection;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemGroup
{
    [EnableEvent("DORBEFEN_OIGroup")]
        class ItemGroupEventHandler : ApplicationItemEvent
        {
        /// <summary>
        /// Starts with the flag set so the first resize event does not rescale the form.
        /// </summary>
        public ItemGroupEventHandler()
        {
            isFormResizedForInitialization = true;
            ItemsToValidate = new List<string> { };
        }
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
                if (itemEvent.ItemUID.Equals("grpCodLnk"))
                {
                    SAPbouiCOM.Form form = itemEvent.CurrentForm;

                    // The code is read through an item group object filled from the form, not from
                    // the form item directly.
                    IItemGroup itmg = (IItemGroup)Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.oItemGroup);
                    (itmg as UIUDOBean).LoadFromForm(form);
                    string GRPCode = itmg.U_GGrpCode;


                    // Activating the menu opens the target form, which then becomes the active
                    // form, so the next line must run right after this call.
                    ConnectionHolder.Application.Menus.Item("DORBEFEN_38").Activate();
                    Form CSform = ConnectionHolder.Application.Forms.ActiveForm;
                    // Find mode must be set before the code is written, so clicking item "1" runs
                    // a search for that code.
                    CSform.Mode = BoFormMode.fm_FIND_MODE;

                    EditText et = ((EditText)CSform.Items.Item("oprCodBox").Specific);
                    et.Value = GRPCode;
                    CSform.Items.Item("1").Click();
                    // Stops default handling of the link press.
                    SetBubbleEvent(false);
            }
        }
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                SAPbouiCOM.Form form = itemEvent.CurrentForm;
                try
                {
                    // The "Load" user data source works as a countdown: while it is positive, each
                    // matrix load is cancelled and the count drops by one. For example, 2 cancels
                    // the next two loads and leaves 0. A missing source or non-numeric value is
                    // ignored by the empty catch.
                    int value = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                    if (value > 0)
                    {
                        SetBubbleEvent(false);
                        form.DataSources.UserDataSources.Item("Load").Value = (value - 1).ToString();
                    }
                }
                catch
                {

                }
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

                // Only changed items named in ItemsToValidate trigger the refresh.
                if (itemEvent.ItemChanged && (ItemsToValidate.Contains(itemEvent.ItemUID)))
                {
                    SAPbouiCOM.Form form = itemEvent.CurrentForm;
                    try
                    {
                        // The form stays frozen while it is read into the object and written back,
                        // and the finally block always unfreezes it. Errors go to the status bar
                        // instead of propagating.
                        form.Freeze(true);
                        IItemGroup itmg = (IItemGroup)Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.oItemGroup);
                        (itmg as UIUDOBean).LoadFromForm(form);
                        (itmg as UIUDOBean).LoadToForm(form);
                    }
                    catch (Exception ex)
                    {
                        ConnectionHolder.Application.StatusBar.SetText(ex.Message, SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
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
                    string xmlPath = @"\UI\Forms\Custom\ItemGroup\DORBEFEN_ItemGroupForm.xml";
                    // Both default dimensions come from the form's XML file under the current
                    // working directory.
                    int defaultHeight = RectangleResizer.GetDefaultHeight(Environment.CurrentDirectory + xmlPath, "DORBEFEN_OIGroup_");
                    int defaultWidth = RectangleResizer.GetDefaultWidth(Environment.CurrentDirectory + xmlPath, "DORBEFEN_OIGroup_");
                    // If either dimension is 0 or reading throws, the resizer falls back to height
                    // 330 and width 520.
                    if (defaultHeight == 0 || defaultWidth == 0)
                        rectangleResizer = new RectangleResizer(330, 520);
                    else
                        rectangleResizer = new RectangleResizer(defaultHeight, defaultWidth);
                }
                catch (Exception)
                {
                    rectangleResizer = new RectangleResizer(330, 520);
                }
                // Marks the resize that follows loading so OnFormResizeAfter skips it.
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
                // Rescales the "Rect" item only on after-action events that are not the
                // initialization resize. The flag is then cleared, so every later resize applies.
                if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
                {
                    SAPbouiCOM.Form form = itemEvent.CurrentForm;
                    rectangleResizer.Resize(form, new[] { "Rect" });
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
                SAPbouiCOM.ChooseFromListEvent CFL_Event = itemEvent.CFL_Event;
                // Returns when no selection object is provided.
                if (CFL_Event.SelectedObjects == null) { return; }


                if (CFL_Event.ChooseFromListUID == "CFL_1")
                {
                    SAPbouiCOM.Form form = itemEvent.CurrentForm;
                    try
                    {
                        form.Freeze(true);
                        // Only the first selected row, index 0, is used.
                        string GrpCode = CFL_Event.SelectedObjects.GetValue("U_GrpCode", 0);
                        string GrpName = CFL_Event.SelectedObjects.GetValue("U_GrpName", 0);

                        IItemGroup itmg = (IItemGroup)Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.oItemGroup);
                        (itmg as UIUDOBean).LoadFromForm(form);


                        itmg.U_GGrpCode = GrpCode;
                        (itmg as UIUDOBean).LoadToForm(form);

                        FormTools.SetUDSValue(form, "GroupName", GrpName);

                        // A form in add mode stays in add mode, and any other form is switched to
                        // update mode so the change can be saved.
                        if (form.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                            form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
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

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                return (itemEvent.FormTypeEx == "DORBEFEN_OIGroup");
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        void SwitchPanel(ref PItemEvent itemEvent)
        {
        }
    }
}
