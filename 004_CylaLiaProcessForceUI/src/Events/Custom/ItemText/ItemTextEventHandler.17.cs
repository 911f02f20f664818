/*
 * Handles SAP Business One UI events for forms of type DORBEFEN_IText and keeps their item text
 * fields consistent through an item text bean. Most handlers follow one pattern: create a bean
 * from UdoFactoryClass, read the form into it with LoadFromForm, change a field, then write it
 * back with LoadToForm while the form is frozen. The group code can be set from choose-from-list
 * CFL_1, cleared by emptying grpCodCmb, or opened through grpCodLnk. Form load records the default
 * size that later resizes apply.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.ItemText
{
    using System;
    using CylaLia.Core.Connection;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.API.Core.Factory;
    using CylaLia.ProcessForce.API.Documents.ItemText;
    using CylaLia.ProcessForce.API.UI;
    using PostSharp.Patterns.Diagnostics;
    using SAPbouiCOM;
    using UI.Events.Helpers;

    [EnableEvent("DORBEFEN_IText")]
    internal class ItemTextEventHandler : ApplicationItemEvent
    {
        public ItemTextEventHandler()
        {
            // Starting true makes the first resize event skip resizing, as OnFormLoadAfter also
            // arranges.
            isFormResizedForInitialization = true;
            // Starts empty, so the first branch of OnValidateAfter acts only on item IDs added to
            // this list.
            ItemsToValidate = new System.Collections.Generic.List<string>();
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "grpCodLnk")
            {
                // The bean is filled from the form so the group code shown on screen is read,
                // including unsaved edits.
                var formToModify = itemEvent.CurrentForm;

                IItemText itemText = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemText);

                (itemText as UIUDOBean).LoadFromForm(formToModify);
                if (string.IsNullOrEmpty(itemText.U_GrpCode))
                {
                    // With no group code there is nothing to open, and the press is still
                    // cancelled.
                    SetBubbleEvent(false);
                    return;
                }

                FormOpener.OpenMasterDataForm("DORBEFEN_40", itemText.U_GrpCode, false);
                // The press is cancelled after opening the form as well, so both paths stop
                // further handling.
                SetBubbleEvent(false);
            }
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var form = ConnectionHolder.Application.Forms.ActiveForm;

            try
            {
                // Load acts as a countdown. For example, a value of 2 blocks the next two matrix
                // loads, storing "1" and then "0", and the third load goes through. A value that
                // does not convert to an integer throws, the exception is ignored, and the load
                // proceeds.
                var value = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);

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

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SwitchPanel(ref itemEvent);
        }

        public override void OnValidateBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
            {
                var sapForm = itemEvent.CurrentForm;
                try
                {
                    // Freezing keeps the form from redrawing between reading the bean and writing
                    // it back.
                    sapForm.Freeze(true);
                    IItemText itemText = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemText) as IItemText;

                    (itemText as UIUDOBean).LoadFromForm(sapForm);

                    (itemText as UIUDOBean).LoadToForm(sapForm);
                }
                catch (Exception ex)
                {
                    ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                }
                finally
                {
                    sapForm.Freeze(false);
                }

                return;
            }

            if (itemEvent.ItemUID == "grpCodCmb")
            {
                var form = itemEvent.CurrentForm;
                // This runs only when the user has emptied the field. The display name and the
                // bean's group code are then cleared together so they stay in step.
                if (string.IsNullOrEmpty(((EditText)itemEvent.CurrentForm.Items.Item("grpCodCmb").Specific).Value))
                {
                    itemEvent.CurrentForm.DataSources.UserDataSources.Item("GroupName").Value = "";

                    try
                    {
                        form.Freeze(true);
                        IItemText itemText = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemText) as IItemText;

                        (itemText as UIUDOBean).LoadFromForm(form);
                        itemText.U_GrpCode = "";
                        (itemText as UIUDOBean).LoadToForm(form);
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
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var defaultHeight = RectangleResizer.GetDefaultHeight(System.Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemText\DORBEFEN_ItemTextForm.xml", "DORBEFEN_IText_");
                var defaultWidth = RectangleResizer.GetDefaultWidth(System.Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemText\DORBEFEN_ItemTextForm.xml", "DORBEFEN_IText_");

                // A zero from either lookup, or an exception below, falls back to 330 by 520, in
                // the same order as the else branch.
                if (defaultHeight == 0 || defaultWidth == 0)
                    rectangleResizer = new RectangleResizer(330, 520);
                else
                    rectangleResizer = new RectangleResizer(defaultHeight, defaultWidth);
            }
            catch (Exception)
            {
                rectangleResizer = new RectangleResizer(330, 520);
            }

            // Marks the resize that follows loading as one to skip, so the form keeps its loaded
            // layout.
            isFormResizedForInitialization = true;
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Only after-action resizes not flagged as initial ones reshape the "Rect" item. The
            // flag is then cleared, so every later resize applies.
            if (itemEvent.BeforeAction == false && !isFormResizedForInitialization)
            {
                var form = itemEvent.CurrentForm;
                rectangleResizer.Resize(form, "Rect");
            }

            isFormResizedForInitialization = false;

        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var chooseFromListEvent = itemEvent.CFL_Event;

            // Without a selection, for example when the list was closed, nothing is changed and
            // the form is never frozen.
            if (chooseFromListEvent.SelectedObjects == null)
                return;

            var form = itemEvent.CurrentForm;
            form.Freeze(true);

            try
            {
                if (chooseFromListEvent.ChooseFromListUID == "CFL_1")
                {
                    IItemText itemText = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemText);
                    (itemText as UIUDOBean).LoadFromForm(form);
                    // Only the first selected row (index 0) is used for both the code and the
                    // group name.
                    itemText.U_GrpCode = (string)chooseFromListEvent.SelectedObjects.GetValue("Code", 0);
                    (itemText as UIUDOBean).LoadToForm(form);

                    (form.DataSources.UserDataSources.Item("GroupName")).ValueEx = (string)chooseFromListEvent.SelectedObjects.GetValue("U_GrpName", 0);

                    // Switching from OK to update mode makes the form treat the new group code as
                    // an unsaved change.
                    if (form.Mode == BoFormMode.fm_OK_MODE)
                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                }
            }
            finally
            {
                form.Freeze(false);
            }
        }

        private void SwitchPanel(ref PItemEvent itemEvent)
        {
        }

        public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {
            try
            {
                // Clears the shown group name whenever the form status changes. Failures, such as
                // a missing data source, are ignored.
                menuEvent.CurrentForm.DataSources.UserDataSources.Item("GroupName").ValueEx = "";
            }
            catch (Exception)
            {
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Restricts every handler in this class to forms of type DORBEFEN_IText.
            return itemEvent.FormTypeEx == "DORBEFEN_IText";
        }

        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
