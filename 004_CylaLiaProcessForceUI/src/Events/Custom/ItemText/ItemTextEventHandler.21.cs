/*
 * Handles SAP Business One UI events for forms of type DORBEFEN_IText, keeping an item-text
 * document's group code in step with the form. Handlers rebuild an IItemText document from the
 * form with LoadFromForm, change it, and write it back with LoadToForm while the form is frozen,
 * so the refresh shows in one step. The group code comes from the CFL_1 choose-from-list or is
 * cleared when grpCodCmb is emptied, and the GroupName user data source holds its display name.
 * Resizing uses a RectangleResizer built in OnFormLoadAfter, and the
 * isFormResizedForInitialization flag lets the first resize after load pass untouched.
 */
using CylaLia.ProcessForce.API.Documents.ItemText;
using CylaLia.Core.UI.Events;
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.DI;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Events.Attributes;
using SAPbouiCOM;
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.Core.UI.Forms.Helpers;
using CylaLia.Core.UI.Services.DataSource;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemText
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_IText")]

    class ItemTextEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// The flag starts true so the first resize event is skipped. ItemsToValidate starts empty,
        /// so OnValidateAfter's first branch can match only after entries are added.
        /// </summary>
        public ItemTextEventHandler()
        {
            isFormResizedForInitialization = true;
            ItemsToValidate = new List<string>();
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {

            Form form;
            try
            {
                // The link button opens the group master data form for the group code currently on
                // the form.
                if (itemEvent.ItemUID == "grpCodLnk")
                {
                    form = itemEvent.CurrentForm;
                    IItemText document = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.UDO_T_PF_ITEXT);
                    ((CylaLia.ProcessForce.API.Core.UIUDOBean)document).LoadFromForm(form);
                    // With no group code there is nothing to open, so the press is stopped and no
                    // form is opened.
                    if (string.IsNullOrEmpty(document.U_GrpCode))
                    {
                        SetBubbleEvent(false);
                        return;
                    }
                    FormOpener.OpenMasterDataForm("DORBEFEN_40", document.U_GrpCode, false);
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
            Form oForm;
            try
            {
                // Works on the application's active form, not on itemEvent.CurrentForm.
                oForm = Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    // "Load" works as a countdown of matrix loads to suppress. With "2", this load
                    // is stopped and "1" is stored; the next is stopped and "0" is stored; the
                    // third goes through. A missing source or a non-numeric value throws and is
                    // swallowed, and the load proceeds.
                    int i = Convert.ToInt32(oForm.DataSources.UserDataSources.Item("Load").Value);
                    if (i > 0)
                    {
                        SetBubbleEvent(false);
                        oForm.DataSources.UserDataSources.Item("Load").Value = (i - 1).ToString();
                    };
                }
                catch
                {
                    // User Property in Datasource not exists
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
        public override void OnValidateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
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
                // A changed, listed item triggers a round trip through the document, so values the
                // document derives are shown again on the form.
                if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
                {
                    Form form = itemEvent.CurrentForm;
                    try
                    {
                        form.Freeze(true);
                        IItemText document = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.UDO_T_PF_ITEXT) as IItemText;
                        ((CylaLia.ProcessForce.API.Core.UIUDOBean)document).LoadFromForm(form);
                        ((CylaLia.ProcessForce.API.Core.UIUDOBean)document).LoadToForm(form);
                    }
                    catch (Exception ex)
                    {
                        // Errors are shown on the status bar rather than rethrown, and finally
                        // still unfreezes the form.
                        Core.Connection.ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    }
                    finally { form.Freeze(false); }
                }
                else if (itemEvent.ItemUID == "grpCodCmb")
                {
                    Form form = itemEvent.CurrentForm;
                    // The item is read as an EditText. Only an empty value is handled here: the
                    // display name and U_GrpCode are cleared together, so neither is left pointing
                    // at a removed group.
                    if (string.IsNullOrEmpty(((EditText)itemEvent.CurrentForm.Items.Item("grpCodCmb").Specific).Value))
                    {
                            itemEvent.CurrentForm.DataSources.UserDataSources.Item("GroupName").Value = "";
                        try
                        {
                            form.Freeze(true);
                            IItemText document = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.UDO_T_PF_ITEXT) as IItemText;
                            ((CylaLia.ProcessForce.API.Core.UIUDOBean)document).LoadFromForm(form);
                            document.U_GrpCode = "";
                            ((CylaLia.ProcessForce.API.Core.UIUDOBean)document).LoadToForm(form);
                        }
                        catch (Exception ex)
                        {
                            Core.Connection.ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                        }
                        finally { form.Freeze(false); }
                    };
                }
            }
            catch (Exception ex)
            {
                throw;
            }
            return;

        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {

            try
            {
                try
                {
                    // Default size is read from the form's XML definition under the current
                    // directory. A zero for either dimension, or any exception, falls back to
                    // height 330 and width 520.
                    int height = RectangleResizer.GetDefaultHeight(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ItemText\\DORBEFEN_ItemTextForm.xml", "DORBEFEN_IText_");
                    int width = RectangleResizer.GetDefaultWidth(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ItemText\\DORBEFEN_ItemTextForm.xml", "DORBEFEN_IText_");
                    if (height == 0 || width == 0)
                    {
                        rectangleResizer = new RectangleResizer(330, 520);
                    }
                    else
                    {
                        rectangleResizer = new RectangleResizer(height, width);
                    }
                }
                catch (Exception)
                {
                    rectangleResizer = new RectangleResizer(330, 520);
                }

                // Setting the flag again after load means the resize event that follows loading is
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
                // Only after-action resizes outside initialization rescale the "Rect" item. The
                // flag is then cleared whatever the outcome: after a load, the first resize event
                // is skipped and clears it, and the second one resizes.
                if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
                {
                    Form form = itemEvent.CurrentForm;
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
                var chooseFromList = itemEvent.CFL_Event;
                // A null selection, as when the list is closed without choosing, returns before
                // the form is frozen.
                if (chooseFromList.SelectedObjects == null) return;

                var form = itemEvent.CurrentForm;
                // Freeze is called before the try so that the finally block always has a freeze to
                // undo.
                form.Freeze(true);
                try
                {
                    string cflId = chooseFromList.ChooseFromListUID;
                    switch (cflId)
                    {
                        case "CFL_1":
                            IItemText document = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.UDO_T_PF_ITEXT);
                            ((CylaLia.ProcessForce.API.Core.UIUDOBean)document).LoadFromForm(form);
                            // Only the first selected row is used. Its Code goes into the
                            // document, and its U_GrpName goes into the GroupName data source
                            // after LoadToForm.
                            document.U_GrpCode = chooseFromList.SelectedObjects.GetValue("Code", 0);
                            ((CylaLia.ProcessForce.API.Core.UIUDOBean)document).LoadToForm(form);
                            form.DataSources.UserDataSources.Item("GroupName").ValueEx = chooseFromList.SelectedObjects.GetValue("U_GrpName", 0);
                            // Switching from OK to Update mode lets the changed group be saved.
                            // Add and Find modes are left as they are.
                            if (form.Mode == BoFormMode.fm_OK_MODE)
                                form.Mode = BoFormMode.fm_UPDATE_MODE;
                            break;
                    }
                }
                finally { form.Freeze(false); }

            }
            catch (Exception ex)
            {
                throw;
            }
            return;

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
                    // A status change clears the shown group name. A failure here is swallowed so
                    // it does not block the status change.
                    menuEvent.CurrentForm.DataSources.UserDataSources.Item("GroupName").ValueEx = "";
                }
                catch (Exception e)
                {
                    //not critical
                }

            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// The == comparison is ordinal and case-sensitive, so a form type differing only in case
        /// is not handled.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {

            try
            {
                // Only forms of type DORBEFEN_IText reach the handlers in this class.
                return itemEvent.FormTypeEx == "DORBEFEN_IText";
            }
            catch (Exception ex)
            {
                throw;
            }

        }

        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {

            try
            {
            }
            catch (Exception ex)
            {
                throw;
            }
        }

    }
}
