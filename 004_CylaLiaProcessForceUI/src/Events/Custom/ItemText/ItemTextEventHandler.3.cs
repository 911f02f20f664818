/*
 * Handles SAP Business One UI events for forms of type "DORBEFEN_IText", keeping an item-text
 * document's group code and the displayed group name in step with the form. Most edits use one
 * round trip: create an empty item-text document through the factory, fill it from the form,
 * change it, then write it back while the form is frozen. A link button opens the group's
 * master-data form, a choose-from-list sets the code and name, and clearing the code field blanks
 * both. Load and resize handlers share rectangleResizer and the isFormResizedForInitialization
 * flag, so the first resize after a load is skipped.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemText
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_IText")]
    internal class ItemTextEventHandler : Core.UI.Events.ApplicationItemEvent
    {
        /// <summary>
        /// The flag starts true so the first resize is ignored. ItemsToValidate starts empty, and
        /// while it stays empty the first branch of OnValidateAfter is never taken.
        /// </summary>
        public ItemTextEventHandler() : base()
        {
            isFormResizedForInitialization = true;
            this.ItemsToValidate = new System.Collections.Generic.List<string>();
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "grpCodLnk")
            {
                var form = itemEvent.CurrentForm;
                var itextdoc = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ItemText) as API.Documents.ItemText.IItemText;
                (itextdoc as API.Core.UIUDOBean).LoadFromForm(form);
                // With no group code there is nothing to open, so the press is cancelled and
                // nothing else happens.
                if (string.IsNullOrEmpty(itextdoc.U_GrpCode))
                {
                    SetBubbleEvent(false);
                    return;
                }
                FormOpener.OpenMasterDataForm("DORBEFEN_40", itextdoc.U_GrpCode, false);
                // Cancelling bubbling after opening the form stops the default press handling from
                // also running.
                SetBubbleEvent(false);
            }
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = ConnectionHolder.Application.Forms.ActiveForm;
            int loadValue;

            try
            {
                // "Load" acts as a countdown: each matrix load is cancelled while the value is
                // positive, and the value drops by one. For example, 2 cancels two loads and lets
                // the third through. A missing or non-numeric value throws, the exception is
                // swallowed, and the load goes ahead.
                loadValue = System.Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                if (loadValue > 0)
                {
                    SetBubbleEvent(false);

                    form.DataSources.UserDataSources.Item("Load").Value = (loadValue - 1).ToString();
                }
            }
            catch
            { }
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
            // Nothing changes between LoadFromForm and LoadToForm, so this only redraws the form
            // from the document's own view of its fields.
            if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
            {
                var form = itemEvent.CurrentForm;
                try
                {
                    form.Freeze(true);
                    var t = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ItemText) as API.Documents.ItemText.IItemText;
                    (t as API.Core.UIUDOBean).LoadFromForm(form);

                    (t as API.Core.UIUDOBean).LoadToForm(form);
                }
                catch (System.Exception ex)
                {
                    ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            else if (itemEvent.ItemUID == "grpCodCmb")
            {
                var form = itemEvent.CurrentForm as Form;
                // An empty code field means the user cleared the group. The shown name is blanked,
                // and U_GrpCode is blanked in the document before it is written back.
                if (string.IsNullOrEmpty(((EditText)itemEvent.CurrentForm.Items.Item("grpCodCmb").Specific).Value))
                {
                    itemEvent.CurrentForm.DataSources.UserDataSources.Item("GroupName").Value = "";

                    try
                    {
                        form.Freeze(true);
                        var t = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ItemText) as API.Documents.ItemText.IItemText;
                        (t as API.Core.UIUDOBean).LoadFromForm(form);
                        t.U_GrpCode = "";
                        (t as API.Core.UIUDOBean).LoadToForm(form);
                    }
                    catch (System.Exception ex)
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
                // The default size comes from the form XML under the current directory. A zero
                // height or width, or any read error, falls back to a height of 330 and a width of
                // 520.
                var height = Helpers.RectangleResizer.GetDefaultHeight(System.Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ItemText\\DORBEFEN_ItemTextForm.xml", "DORBEFEN_IText_");
                var width = Helpers.RectangleResizer.GetDefaultWidth(System.Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ItemText\\DORBEFEN_ItemTextForm.xml", "DORBEFEN_IText_");

                if (height == 0 || width == 0)
                {
                    rectangleResizer = new Helpers.RectangleResizer(330, 520);
                }
                else
                {
                    rectangleResizer = new Helpers.RectangleResizer(height, width);
                }
            }
            catch (System.Exception)
            {
                rectangleResizer = new Helpers.RectangleResizer(330, 520);
            }
            // Set after building the resizer so the resize that follows the load does not stretch
            // "Rect".
            this.isFormResizedForInitialization = true;
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Only after-action resizes that are not flagged resize "Rect". The flag is cleared on
            // every call, so each later resize applies.
            if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
            {
                Form form = itemEvent.CurrentForm;
                base.rectangleResizer.Resize(form, "Rect");
            }
            isFormResizedForInitialization = false;
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.ChooseFromListEvent oCFLEvento = itemEvent.CFL_Event;

            // SelectedObjects is null when the list is closed without a choice, and the form is
            // then left untouched.
            if (oCFLEvento.SelectedObjects != null)
            {
                Form form = itemEvent.CurrentForm;
                form.Freeze(true);
                try
                {
                    if (oCFLEvento.ChooseFromListUID == "CFL_1")
                    {
                        var t = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ItemText) as API.Documents.ItemText.IItemText;
                        (t as API.Core.UIUDOBean).LoadFromForm(form);

                        // Only the first selected row (index 0) is used, for both the code and the
                        // group name.
                        t.U_GrpCode = oCFLEvento.SelectedObjects.GetValue("Code", 0);
                        (t as API.Core.UIUDOBean).LoadToForm(form);
                        form.DataSources.UserDataSources.Item("GroupName").ValueEx = oCFLEvento.SelectedObjects.GetValue("U_GrpName", 0);

                        // Moving from OK to Update mode marks the form as changed, so the new
                        // group can be saved.
                        if (form.Mode == BoFormMode.fm_OK_MODE)
                        {
                            form.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                    }
                }
                finally
                {
                    // The form is unfrozen even when a step throws. There is no catch, so the
                    // exception still leaves this method.
                    form.Freeze(false);
                }
            }
        }

        private void SwitchPanel(ref PItemEvent itemEvent)
        {
        }

        public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {
            try
            {
                // Clears the shown group name whenever the form status changes. Any error, such as
                // a missing "GroupName" source, is ignored.
                menuEvent.CurrentForm.DataSources.UserDataSources.Item("GroupName").ValueEx = "";
            }
            catch (System.Exception)
            { }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Limits this handler to item events from the "DORBEFEN_IText" form type.
            return itemEvent.FormTypeEx == "DORBEFEN_IText";
        }

        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
