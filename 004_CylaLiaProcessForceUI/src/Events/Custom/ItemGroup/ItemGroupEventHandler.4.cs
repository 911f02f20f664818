/*
 * Handles SAP Business One item events for the form type "DORBEFEN_OIGroup", which HandleEvent
 * filters for. Several handlers build an IItemGroup through the UDO factory, fill it from the form
 * with LoadFromForm, may change it, then write it back with LoadToForm while the form is frozen.
 * The isFormResizedForInitialization flag is set in the constructor and in OnFormLoadAfter, and it
 * makes the first resize event after a load skip resizing. The rectangleResizer built on load is
 * used for later resizes. A "Load" user data source works as a countdown of matrix loads to
 * suppress.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ItemGroup;
using CylaLia.ProcessForce.UI.Events.Helpers;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.UI.Events;
using CylaLia.Core;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemGroup
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_OIGroup")]
    internal class ItemGroupEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        /// <summary>
        /// The flag starts true so the first resize event does nothing. ItemsToValidate starts
        /// empty, so OnValidateAfter acts on no item until UIDs are added to it.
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
                // Pressing the "grpCodLnk" link opens another form via a menu and searches it for
                // this group's U_GGrpCode. SetBubbleEvent(false) then stops the link's default
                // handling.
                if (itemEvent.ItemUID.Equals("grpCodLnk"))
                {
                    var form = itemEvent.CurrentForm;

                    var group = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.udoItemGroup) as IItemGroup;
                    (group as UIUDOBean).LoadFromForm(form);
                    var code = group.U_GGrpCode;
                    ConnectionHolder.Application.Menus.Item("DORBEFEN_38").Activate();
                    // ActiveForm is assumed to be the form just opened by the menu activation on
                    // the previous line.
                    var Prform = ConnectionHolder.Application.Forms.ActiveForm;
                    Prform.Mode = BoFormMode.fm_FIND_MODE;
                    (Prform.Items.Item("oprCodBox").Specific as EditText).Value = code;
                    // With the form in find mode and the code entered, clicking item "1" runs the
                    // search.
                    Prform.Items.Item("1").Click(BoCellClickType.ct_Regular);
                    SetBubbleEvent(false);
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
                var form = itemEvent.CurrentForm;
                try
                {
                    // "Load" holds how many upcoming matrix loads to block. For example, a value
                    // of 2 blocks two loads (2 to 1, 1 to 0), and later loads go ahead. If the
                    // value can't be read or converted, the inner catch swallows the error and the
                    // load proceeds.
                    var ct = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                    if (ct > 0)
                    {
                        SetBubbleEvent(false);
                        form.DataSources.UserDataSources.Item("Load").Value = (ct - 1).ToString();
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
                // ItemChanged restricts this to edits that actually changed a value. The form
                // values are then round-tripped through the bean so its view of them is written
                // back to the form.
                if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
                {
                    var form = itemEvent.CurrentForm;
                    try
                    {
                        // Freezing avoids redraws while fields are rewritten. The finally block
                        // unfreezes the form even if loading fails.
                        form.Freeze(true);
                        var group = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.udoItemGroup) as IItemGroup;
                        (group as UIUDOBean).LoadFromForm(form);
                        (group as UIUDOBean).LoadToForm(form);
                    }
                    catch (Exception oEX)
                    {
                        // Errors from the round trip are shown on the status bar and not rethrown.
                        ConnectionHolder.Application.StatusBar.SetText(oEX.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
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
                    var xmlFilePath = @"\UI\Forms\Custom\ItemGroup\DORBEFEN_ItemGroupForm.xml";
                    // The default size is read from the form XML, found relative to the current
                    // working directory.
                    var height = RectangleResizer.GetDefaultHeight(Environment.CurrentDirectory + xmlFilePath, "DORBEFEN_OIGroup_");
                    var width = RectangleResizer.GetDefaultWidth(Environment.CurrentDirectory + xmlFilePath, "DORBEFEN_OIGroup_");
                    // A height or width of 0, or any exception while reading, falls back to a
                    // resizer of height 330 and width 520.
                    if (height == 0 || width == 0)
                        rectangleResizer = new RectangleResizer(330, 520);
                    else
                        rectangleResizer = new RectangleResizer(height, width);
                }
                catch (Exception)
                {
                    rectangleResizer = new RectangleResizer(330, 520);
                }
                // Setting the flag again means the resize that follows opening the form is
                // skipped.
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
                // Only after-action events can resize, and only the "Rect" item is resized. The
                // flag is cleared on every call, so after a load the first event only clears it
                // and the next after-action event resizes.
                if (!itemEvent.BeforeAction)
                    if (!isFormResizedForInitialization)
                    {
                        var form = itemEvent.CurrentForm;
                        rectangleResizer.Resize(form, new string[] { "Rect" });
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
                var cflEvenet = itemEvent.CFL_Event;
                // A null selection, such as a cancelled list, leaves the form unchanged.
                if (cflEvenet.SelectedObjects == null)
                    return;
                if (cflEvenet.ChooseFromListUID == "CFL_1")
                {
                    var form = itemEvent.CurrentForm;
                    try
                    {
                        form.Freeze(true);
                        // Only the first selected row (index 0) is used.
                        string Code = cflEvenet.SelectedObjects.GetValue("U_GrpCode", 0);
                        string Name = cflEvenet.SelectedObjects.GetValue("U_GrpName", 0);
                        IItemGroup group = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.udoItemGroup) as IItemGroup;
                        (group as UIUDOBean).LoadFromForm(form);
                        // The chosen code replaces U_GGrpCode on the bean before it is written
                        // back, and the group name is kept separately in the "GroupName" user data
                        // source.
                        group.U_GGrpCode = Code;
                        (group as UIUDOBean).LoadToForm(form);
                        FormTools.SetUDSValue(form, "GroupName", Name);
                        // The form moves to update mode so the change can be saved, but a form in
                        // add mode stays in add mode.
                        if (form.Mode != BoFormMode.fm_ADD_MODE)
                            form.Mode = BoFormMode.fm_UPDATE_MODE;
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
            return itemEvent.FormTypeEx == "DORBEFEN_OIGroup";
        }

        private void SwitchPanel(ref PItemEvent itemEvent)
        {
        }
    }
}
