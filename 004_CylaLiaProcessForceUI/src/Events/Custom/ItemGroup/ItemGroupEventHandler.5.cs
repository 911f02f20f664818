/*
 * Reacts to SAP Business One UI events on forms whose type is DORBEFEN_OIGroup, the filter applied
 * in HandleEvent. Most handlers build an item group bean, fill it from the form with LoadFromForm,
 * and write it back with LoadToForm between Freeze(true) and Freeze(false). A press on the group
 * code link opens another form through a menu and runs a find there. Form load sets up a
 * RectangleResizer, and the isFormResizedForInitialization flag makes the first resize event after
 * construction or load skip resizing. A "Load" user data source counts matrix loads that are to be
 * cancelled.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using SAPbouiCOM;
using CylaLia.Core.Connection;
using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Documents.ItemGroup;
using System.Linq;
using CylaLia.ProcessForce.UI.Events.Helpers;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemGroup
{
    [Core.UI.Attributes.EnableEvent("DORBEFEN_OIGroup")]
    internal class ItemGroupEventHandler : Core.UI.Events.ApplicationItemEvent
    {
        /// <summary>
        /// Sets the flag to true so the first resize event does not resize; ItemsToValidate starts
        /// as an empty list.
        /// </summary>
        public ItemGroupEventHandler()
        {
            isFormResizedForInitialization = true;
            ItemsToValidate = new List<string>();
        }

        public override void OnItemPressedBefore(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID.Equals("grpCodLnk"))
            {
                var form = itemEvent.CurrentForm;
                // The bean is filled from the current form so the group code can be read from
                // U_GGrpCode.
                var grup = (UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ItemGroup) as IItemGroup);

                (grup as API.Core.UIUDOBean).LoadFromForm(form);
                var grupCode = (string)grup.U_GGrpCode;

                // Activating the menu opens the target form, which then becomes the active form
                // read on the next line.
                ConnectionHolder.Application.Menus.Item("DORBEFEN_38").Activate();

                var newForm = ConnectionHolder.Application.Forms.ActiveForm;
                // In find mode, writing the code into oprCodBox and clicking item "1" runs the
                // search for that group code.
                newForm.Mode = BoFormMode.fm_FIND_MODE;
                (newForm.Items.Item("oprCodBox").Specific as EditText).Value = grupCode;
                newForm.Items.Item("1").Click();

                // Cancels the default handling of the link press, since the target form was opened
                // here.
                SetBubbleEvent(false);
            }
        }

        public override void OnMatrixLoadBefore(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;

            try
            {
                // The counter cancels that many matrix loads: with a value of 2, the next two
                // loads are cancelled as it drops to 1 and then 0, and a third load proceeds. A
                // non-numeric value throws, the exception is swallowed, and the load proceeds.
                var currentLoadValue = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);

                if (currentLoadValue > 0)
                {
                    SetBubbleEvent(false);

                    form.DataSources.UserDataSources.Item("Load").Value = (currentLoadValue - 1).ToString();
                }
            }
            catch
            {

            }

        }

        public override void OnItemPressedAfter(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {
            SwitchPanel(ref itemEvent);
        }

        public override void OnValidateAfter(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {

            // Acts only on items whose value changed and whose UID is in ItemsToValidate.
            if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
            {
                var form = itemEvent.CurrentForm;

                try
                {
                    form.Freeze(true);

                    // The bean reads the form and then writes its values back, so the form shows
                    // whatever the bean holds after loading.
                    var itemGroup = (UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ItemGroup) as IItemGroup);

                    (itemGroup as API.Core.UIUDOBean).LoadFromForm(form);
                    (itemGroup as API.Core.UIUDOBean).LoadToForm(form);
                 }
                catch (Exception ex)
                {
                    // Errors are shown on the status bar instead of propagating.
                    ConnectionHolder.Application.StatusBar.SetText(ex.Message,BoMessageTime.bmt_Short,BoStatusBarMessageType.smt_Error);
                } finally
                {
                    form.Freeze(false);
                }
             }

        }

        public override void OnFormLoadAfter(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                var filename = @"\UI\Forms\Custom\ItemGroup\DORBEFEN_ItemGroupForm.xml";
                // Default height and width are read from the form XML under the current directory,
                // using the DORBEFEN_OIGroup_ prefix.
                var height = RectangleResizer.GetDefaultHeight(string.Concat(Environment.CurrentDirectory, filename), "DORBEFEN_OIGroup_");
                var width = RectangleResizer.GetDefaultWidth(string.Concat(Environment.CurrentDirectory, filename), "DORBEFEN_OIGroup_");

                // If either value is zero, both fall back to 330 by 520. For example, a height of
                // 0 and a width of 600 still give 330 by 520.
                rectangleResizer = 0 == height || 0 == width ? new RectangleResizer(330, 520) : new RectangleResizer(height, width);
            }
            catch (Exception)
            {
                rectangleResizer = new RectangleResizer(330, 520);
            }

            isFormResizedForInitialization = true;

        }

        public override void OnFormResizeAfter(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {
            // Resizes only on after-action events, and never on the first one after construction
            // or load.
            if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
            {
                var form = itemEvent.CurrentForm;

                rectangleResizer.Resize(form, new[] { "Rect" });
            }

            // The flag is cleared on every call, so only one resize event is skipped.
            isFormResizedForInitialization = false;
        }

        public override void OnChooseFromListAfter(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {
            var cfl = itemEvent.CFL_Event;

            if (cfl.SelectedObjects == null)
            {
                return;
            }

            if (cfl.ChooseFromListUID == "CFL_1")
            {
                var form = itemEvent.CurrentForm;

                try
                {
                    form.Freeze(true);

                    // Only the first selected row is used.
                    var groupCode = (string)cfl.SelectedObjects.GetValue("U_GrpCode", 0);
                    var groupName = (string)cfl.SelectedObjects.GetValue("U_GrpName", 0);
                    
                    IItemGroup itemGroup = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ItemGroup);
                    (itemGroup as API.Core.UIUDOBean).LoadFromForm(form);
                    // The code is set after loading so that LoadToForm writes it to the form along
                    // with the other fields.
                    itemGroup.U_GGrpCode = groupCode;
                    (itemGroup as API.Core.UIUDOBean).LoadToForm(form);                    
                    Core.UI.Tools.FormTools.SetUDSValue(form, "GroupName", groupName);

                    // Add mode is kept; any other mode becomes update mode so the change counts as
                    // an edit.
                    if (form.Mode != BoFormMode.fm_ADD_MODE)
                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                }
                finally
                {
                    // There is no catch here: exceptions propagate after the form is unfrozen.
                    form.Freeze(false);
                }
            }
        }

        public override bool HandleEvent(ref Core.UI.Events.PItemEvent itemEvent)
        {
            var result = itemEvent.FormTypeEx == "DORBEFEN_OIGroup";
            return result;
        }

        private void SwitchPanel(ref Core.UI.Events.PItemEvent itemEvent)
        {
            
        }
    }
}
