/*
 * Manages item events on the DORBEFEN_OIGroup form. Pressing grpCodLnk opens the form behind menu
 * DORBEFEN_38 and searches it for the linked group code. A CFL_1 selection copies a group code
 * into the form and a name into the GroupName source. Changed items listed in ItemsToValidate are
 * passed through a new item group object. A numeric Load user data source cancels matrix loads
 * while it is above zero. The form's XML default size drives a RectangleResizer for the Rect item,
 * and isFormResizedForInitialization makes the code skip the first resize after load.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemGroup;
using SAPbouiCOM;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemGroup
{
    [EnableEvent("DORBEFEN_OIGroup")]
    class ItemGroupEventHandler : ApplicationItemEvent
    {
        public ItemGroupEventHandler()
            : base()
        {
            // Starts as true so the first resize event after construction is skipped.
            // OnFormLoadAfter sets it again and OnFormResizeAfter clears it.
            isFormResizedForInitialization = true;
            // Starts empty, so OnValidateAfter only does work for item UIDs added to this list.
            this.ItemsToValidate = new List<string>();
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID.Equals("grpCodLnk"))
            {
                Form form = itemEvent.CurrentForm;
                // The group is loaded from the form only to read U_GGrpCode, the code to look up
                // in the other form.
                IItemGroup group = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ItemGroup) as IItemGroup;
                ((group as API.Core.UIUDOBean)).LoadFromForm(form);
                string code = group.U_GGrpCode;
                ConnectionHolder.Application.Menus.Item("DORBEFEN_38").Activate();

                // This relies on menu DORBEFEN_38 making its new form the active one.
                Form groupsForm = ConnectionHolder.Application.Forms.ActiveForm;
                // The opened form is put into find mode, oprCodBox gets the code, and clicking
                // item 1 runs the search.
                groupsForm.Mode = BoFormMode.fm_FIND_MODE;
                (groupsForm.Items.Item("oprCodBox").Specific as EditText).Value = code;

                groupsForm.Items.Item("1").Click();
                // Cancels the standard handling of the press, so only this navigation happens.
                base.SetBubbleEvent(false);
            }
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form fm = itemEvent.CurrentForm;
            try
            {
                // Load counts the matrix loads still to be cancelled. Each load while it is
                // positive is cancelled and the count drops by one, so 2 cancels two loads and
                // then 0 lets them through. If the source is missing or its value is not numeric,
                // the exception is swallowed and the load continues.
                int load = Convert.ToInt32(fm.DataSources.UserDataSources.Item("Load").Value);
                if (load > 0)
                {
                    this.SetBubbleEvent(false);
                    fm.DataSources.UserDataSources.Item("Load").Value = (load - 1).ToString();
                }
            }
            catch
            {
            }
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            this.SwitchPanel(ref itemEvent);
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Only runs when the value actually changed and the item is listed. The object reads
            // the form and writes its own values back.
            if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
            {
                Form form = itemEvent.CurrentForm;
                try
                {
                    form.Freeze(true);
                    var group = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ItemGroup) as IItemGroup;
                    ((group as API.Core.UIUDOBean)).LoadFromForm(form);
                    ((group as API.Core.UIUDOBean)).LoadToForm(form);
                }
                catch (Exception exc)
                {
                    // Validation errors are shown on the status bar instead of cancelling the
                    // event.
                    ConnectionHolder.Application.StatusBar.SetText(exc.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Default height and width are read from the form XML under the process's current
                // directory, using the DORBEFEN_OIGroup_ prefix. A zero in either value, or any
                // exception, falls back to 330 and 520 in the same height, width order.
                int h = Helpers.RectangleResizer.GetDefaultHeight(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ItemGroup\\DORBEFEN_ItemGroup.xml", "DORBEFEN_OIGroup_");
                int w = Helpers.RectangleResizer.GetDefaultWidth(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ItemGroup\\DORBEFEN_ItemGroup.xml", "DORBEFEN_OIGroup_");
                if ((h == 0) || (w == 0))
                    this.rectangleResizer = new Helpers.RectangleResizer(330, 520);
                else
                    this.rectangleResizer = new Helpers.RectangleResizer(h, w);
            }
            catch (Exception)
            {
                this.rectangleResizer = new Helpers.RectangleResizer(330, 520);
            }

            // Sets the flag again so the resize that follows loading is not treated as a user
            // resize.
            isFormResizedForInitialization = true;
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Only after-action events resize Rect. The first resize after load just clears the
            // flag, so rectangleResizer is set by OnFormLoadAfter before it is used.
            if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
            {
                Form fm = itemEvent.CurrentForm;
                rectangleResizer.Resize(fm, new string[] { "Rect" });
            }
            isFormResizedForInitialization = false;
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.ChooseFromListEvent pvalChoose;

            pvalChoose = itemEvent.CFL_Event;

            // If nothing was chosen, there is nothing to copy.
            if (pvalChoose.SelectedObjects == null)
            {
                return;
            }

            var chooseFromListUID = pvalChoose.ChooseFromListUID;
            if (chooseFromListUID == "CFL_1")
            {
                var frm = itemEvent.CurrentForm;
                try
                {
                    frm.Freeze(true);
                    // Only row 0 is used, so with several selections only the first one counts.
                    var groupCode =(string) pvalChoose.SelectedObjects.GetValue("U_GrpCode", 0);
                    var groupName = (string) pvalChoose.SelectedObjects.GetValue("U_GrpName", 0);
                    var group = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ItemGroup) as IItemGroup;
                    ((group as API.Core.UIUDOBean)).LoadFromForm(frm);
                    // The code passes through the group object to reach the form, while the name
                    // goes only into the GroupName user data source. This handler has no catch
                    // block, so exceptions propagate after the unfreeze.
                    group.U_GGrpCode = groupCode;
                    ((group as API.Core.UIUDOBean)).LoadToForm(frm);
                    FormTools.SetUDSValue(frm, "GroupName", groupName);
                    // Add mode stays as it is so a new record can still be added. Any other mode,
                    // find mode included, is switched to update mode.
                    if (frm.Mode != BoFormMode.fm_ADD_MODE)
                        frm.Mode = BoFormMode.fm_UPDATE_MODE;

                }
                finally
                {
                    frm.Freeze(false);
                }
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // The == operator handles a null FormTypeEx without throwing.
            return itemEvent.FormTypeEx == "DORBEFEN_OIGroup";
        }

        private void SwitchPanel(ref PItemEvent itemEvent)
        {
        }
    }
}
