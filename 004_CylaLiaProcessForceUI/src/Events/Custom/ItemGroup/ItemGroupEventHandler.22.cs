/*
 * Handles SAP Business One item events for forms of type "DORBEFEN_OIGroup". Several handlers
 * build an IItemGroup document through UdoFactoryClass and move data between it and the form:
 * LoadFromForm reads the screen values into the document and LoadToForm writes them back. The
 * group code link opens another form from a menu and searches it by that code. The form-load and
 * resize handlers share rectangleResizer and isFormResizedForInitialization: loading prepares the
 * resizer and raises the flag, and the resize handler skips its work while the flag is set. A user
 * data source named "Load" counts matrix loads that are to be cancelled.
 */
using CylaLia.ProcessForce.UI.Events.Helpers;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemGroup
{
    [Core.UI.Attributes.EnableEvent("DORBEFEN_OIGroup")]
    internal partial class ItemGroupEventHandler : Core.UI.Events.ApplicationItemEvent
    {

        /// <summary>
        /// The flag starts raised so that a resize arriving before any form load is also skipped.
        /// ItemsToValidate starts empty, and OnValidateAfter only acts on item UIDs in this list.
        /// </summary>
        public ItemGroupEventHandler()
        {
            isFormResizedForInitialization = true;
            ItemsToValidate = new List<string>();
        }

        public override void OnItemPressedBefore(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                // The group code link opens the target form through menu "DORBEFEN_38" instead of the
                // default link behaviour, which is cancelled below.
                if (itemEvent.ItemUID.Equals("grpCodLnk"))
                {
                    var form = itemEvent.CurrentForm;

                    // The document is used only to read the form: after LoadFromForm, U_GGrpCode
                    // holds the group code currently on screen.
                    var itemGroup = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ItemGroup) as API.Documents.ItemGroup.IItemGroup;

                    (itemGroup as API.Core.UIUDOBean).LoadFromForm(form);

                    var itemGroupCode = itemGroup.U_GGrpCode;

                    // ActiveForm is read straight after the menu is activated, so this relies on
                    // the menu's form becoming the active one.
                    Core.Connection.ConnectionHolder.Application.Menus.Item("DORBEFEN_38").Activate();
                    var target = Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;

                    // Find mode is set before the code is written so that pressing item "1" runs a
                    // search on "oprCodBox" instead of adding or updating a record.
                    target.Mode = SAPbouiCOM.BoFormMode.fm_FIND_MODE;
                    (target.Items.Item("oprCodBox").Specific as SAPbouiCOM.EditText).Value = itemGroupCode;

                    target.Items.Item("1").Click();

                    this.SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnMatrixLoadBefore(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                var form = itemEvent.CurrentForm;
                try
                {
                    // "Load" works as a countdown: each matrix load is cancelled while it is
                    // positive, and it drops by one each time. A value of 2 cancels the next two
                    // loads and leaves 0. If the data source is missing or not numeric, the inner
                    // catch ignores the error and the load goes ahead.
                    var remaining = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);

                    if (remaining > 0)
                    {
                        this.SetBubbleEvent(false);
                        form.DataSources.UserDataSources.Item("Load").Value = (remaining - 1).ToString();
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

        public override void OnItemPressedAfter(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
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

        public override void OnValidateAfter(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                // Only a changed value on an item in ItemsToValidate makes the form reload.
                if (itemEvent.ItemChanged)
                {
                    if ((ItemsToValidate.Contains(itemEvent.ItemUID)))
                    {
                        var form = itemEvent.CurrentForm;
                        try
                        {
                            // The form is frozen while its values are rewritten, and the finally
                            // block always unfreezes it, even after an error.
                            form.Freeze(true);
                            var itemGroup = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ItemGroup) as API.Documents.ItemGroup.IItemGroup;
                            (itemGroup as API.Core.UIUDOBean).LoadFromForm(form);
                            (itemGroup as API.Core.UIUDOBean).LoadToForm(form);
                        }
                        catch (Exception ex)
                        {
                            // Failures here appear on the status bar and are not rethrown.
                            Core.Connection.ConnectionHolder.Application.StatusBar.SetText(ex.Message, SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                        }
                        finally
                        {
                            form.Freeze(false);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                try
                {
                    // Default height and width come from the form's XML definition under the
                    // working directory. If either is 0, or if reading throws, the fixed 330 by
                    // 520 size is used.
                    var height = RectangleResizer.GetDefaultHeight(System.Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ItemGroup\\DORBEFEN_ItemGroup.xml", "DORBEFEN_OIGroup_");
                    var width = RectangleResizer.GetDefaultWidth(System.Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ItemGroup\\DORBEFEN_ItemGroup.xml", "DORBEFEN_OIGroup_");
                    if (height == 0 || width == 0)
                    {
                        rectangleResizer = new RectangleResizer(330, 520);
                    }
                    else
                    {
                        rectangleResizer = new RectangleResizer(height, width);
                    }

                }
                catch (Exception ex)
                {
                    rectangleResizer = new RectangleResizer(330, 520);
                }

                // Raising the flag makes the next after-resize event skip resizing.
                isFormResizedForInitialization = true;

            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormResizeAfter(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                // The flag is cleared on every call, so only the first resize after loading is
                // skipped. Later after-action resizes rearrange the "Rect" item.
                if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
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

        public override void OnChooseFromListAfter(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                var cflEvent = itemEvent.CFL_Event;
                // The handler does nothing when the list closes without a selection.
                if (cflEvent.SelectedObjects == null)
                    return;

                var CFL = cflEvent.ChooseFromListUID;
                if (CFL == "CFL_1")
                {
                    var form = itemEvent.CurrentForm;
                    try
                    {
                        form.Freeze(true);
                        // Only the first selected row, index 0, is used, even if more rows were
                        // chosen.
                        string code = cflEvent.SelectedObjects.GetValue("U_GrpCode", 0);
                        string groupName = cflEvent.SelectedObjects.GetValue("U_GrpName", 0);
                        var itemGroup = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ItemGroup) as API.Documents.ItemGroup.IItemGroup;
                        (itemGroup as API.Core.UIUDOBean).LoadFromForm(form);
                        // The chosen code goes into the document and then back to the form, while
                        // the group name is written directly to the "GroupName" user data source.
                        itemGroup.U_GGrpCode = code;
                        (itemGroup as API.Core.UIUDOBean).LoadToForm(form);

                        Core.UI.Tools.FormTools.SetUDSValue(form, "GroupName", groupName);

                        // Update mode marks the record as changed so it must be saved. Add mode is
                        // left as it is, so a new record stays a new record.
                        if (form.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                        {
                            form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                        }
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

        public override bool HandleEvent(ref Core.UI.Events.PItemEvent itemEvent)
        {
            // This handler only takes events from forms of type "DORBEFEN_OIGroup".
            return itemEvent.FormTypeEx == "DORBEFEN_OIGroup";
        }

        #region Local Functions

        private void SwitchPanel(ref Core.UI.Events.PItemEvent itemEvent)
        {

        }

        #endregion
    }
}
