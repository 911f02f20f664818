/*
 * Handles the item, menu and resize events of forms whose type is "DORBEFEN_IText", moving values
 * between the form and an ItemText document built by the UDO factory. A group code reaches the
 * document either through the "CFL_1" choose-from-list or by clearing "grpCodCmb", and pressing
 * "grpCodLnk" opens that group's master data form. Form load creates the rectangleResizer that
 * later resize events use, so load must come before any resize it handles. The
 * isFormResizedForInitialization flag is set by the constructor and by load, which makes the next
 * resize event skip resizing. ItemsToValidate, starting empty, chooses which changed items get a
 * form-to-document round trip.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.Core.DI.Database;
using CylaLia.Core;
using PostSharp.Patterns.Diagnostics;
using PostSharp.Patterns.Diagnostics.Custom.Targets.Extreeme;
using PostSharp.Extensibility;
using CylaLia.Core.Diagnostics;
using CylaLia.ProcessForce.API;


namespace CylaLia.ProcessForce.UI.Events.Custom.ItemText
{
    [EnableEvent("DORBEFEN_IText")]
    class ItemTextEventHandler : ApplicationItemEvent
    {
        #region Events
        /// <summary>
        /// The flag starts true so the first resize event is skipped. ItemsToValidate starts empty,
        /// so the round-trip branch in OnValidateAfter runs only for IDs added to it later.
        /// </summary>
        public ItemTextEventHandler()
        {
            isFormResizedForInitialization = true;
            ItemsToValidate = new List<string>();
        }


        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "grpCodLnk")
                {
                    // The current form's values are loaded into a new ItemText document only to
                    // read U_GrpCode from it.
                    var form = itemEvent.CurrentForm;
                    API.Documents.ItemText.IItemText doc = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(String.Empty, API.Core.ObjectTypes.ItemText);
                    (doc as API.Core.UIUDOBean).LoadFromForm(form);
                    // With no group code, the press is cancelled and no form opens.
                    if (string.IsNullOrEmpty(doc.U_GrpCode))
                    {
                        this.SetBubbleEvent(false);
                        return;
                    }
                    // Opens form "DORBEFEN_40" keyed by the group code without blocking. The press
                    // is then cancelled so its default handling does not also run.
                    CylaLia.ProcessForce.API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_40", doc.U_GrpCode, showModal: false);
                    this.SetBubbleEvent(false);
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
                // This uses the application's active form, not itemEvent.CurrentForm.
                SAPbouiCOM.Form form = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    // "Load" holds how many upcoming matrix loads to cancel. For example, with "2"
                    // the first load is cancelled and "1" is stored, the second is cancelled and
                    // "0" is stored, and the third proceeds. A missing data source or a
                    // non-numeric value throws into the inner catch, and the load proceeds.
                    int counter = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                    if (counter > 0)
                    {
                        this.SetBubbleEvent(false);
                        form.DataSources.UserDataSources.Item("Load").Value = (counter - 1).ToString();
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
                // The round trip happens only when the value really changed and the item's ID is
                // listed. A listed "grpCodCmb" takes this branch, not the one below.
                if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
                {
                    var form = itemEvent.CurrentForm;
                    try
                    {
                        // The form stays frozen while it is reloaded. The finally block unfreezes
                        // it even on failure, and errors go to the status bar instead of
                        // propagating.
                        form.Freeze(true);
                        // Form values pass through the document and are written back, so the form
                        // ends up showing whatever the document holds after loading them.
                        var doc = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(String.Empty, API.Core.ObjectTypes.ItemText) as API.Documents.ItemText.IItemText;
                        (doc as API.Core.UIUDOBean).LoadFromForm(form);
                        (doc as API.Core.UIUDOBean).LoadToForm(form);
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
                else if (itemEvent.ItemUID == "grpCodCmb")
                {
                    var form = itemEvent.CurrentForm;
                    // When the "grpCodCmb" text is cleared, both the shown group name and the
                    // document's U_GrpCode are blanked on the form. A non-empty value changes
                    // nothing here.
                    if (string.IsNullOrEmpty(((EditText)itemEvent.CurrentForm.Items.Item("grpCodCmb").Specific).Value))
                    {
                        itemEvent.CurrentForm.DataSources.UserDataSources.Item("GroupName").Value = "";
                        try
                        {
                            form.Freeze(true);
                            var doc = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(String.Empty, API.Core.ObjectTypes.ItemText) as API.Documents.ItemText.IItemText;
                            (doc as API.Core.UIUDOBean).LoadFromForm(form);
                            doc.U_GrpCode = "";
                            (doc as API.Core.UIUDOBean).LoadToForm(form);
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
                    // Default height and width are read from the form's XML under the current
                    // directory, using the prefix "DORBEFEN_IText_".
                    int height = RectangleResizer.GetDefaultHeight(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ItemText\\DORBEFEN_ItemTextForm.xml", "DORBEFEN_IText_");
                    int width = RectangleResizer.GetDefaultWidth(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ItemText\\DORBEFEN_ItemTextForm.xml", "DORBEFEN_IText_");
                    // If either size comes back as 0, or reading throws, the fixed size 330 by 520
                    // is used instead.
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

                // This makes the resize event that follows load skip resizing.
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
                // Only after-action events resize, applying rectangleResizer to the "Rect" items.
                // It must already exist from OnFormLoadAfter.
                if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
                {
                    var form = itemEvent.CurrentForm;
                    rectangleResizer.Resize(form, new string[] { "Rect" });
                }
                // The flag is cleared on every call, before-action events included, so only the
                // first resize event of any kind after load or construction is skipped.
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
                ChooseFromListEvent oCFLEvento;
                string sCFL_ID;
                oCFLEvento = ((ChooseFromListEvent)(itemEvent.CFL_Event));
                // A null selection returns before the form is frozen, so no unfreeze is needed.
                if (oCFLEvento.SelectedObjects == null)
                {
                    return;
                }
                SAPbouiCOM.Form form = itemEvent.CurrentForm;
                form.Freeze(true);
                try
                {
                    sCFL_ID = oCFLEvento.ChooseFromListUID;
                    // Only "CFL_1" is handled. Row 0 of the selection supplies "Code" for
                    // U_GrpCode and "U_GrpName" for the GroupName user data source.
                    if (sCFL_ID == "CFL_1")
                    {
                        API.Documents.ItemText.IItemText doc = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(String.Empty, API.Core.ObjectTypes.ItemText);
                        (doc as API.Core.UIUDOBean).LoadFromForm(form);
                        doc.U_GrpCode = oCFLEvento.SelectedObjects.GetValue("Code", 0);
                        (doc as API.Core.UIUDOBean).LoadToForm(form);
                        UserDataSource uDataSource = form.DataSources.UserDataSources.Item("GroupName");
                        uDataSource.ValueEx = oCFLEvento.SelectedObjects.GetValue("U_GrpName", 0);
                        // A form in OK mode is moved to update mode so the new group is saved.
                        // Other modes are left as they are.
                        if (form.Mode == BoFormMode.fm_OK_MODE)
                        {
                            form.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                    }
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        #endregion Events

        #region Methods
        private void SwitchPanel(ref PItemEvent itemEvent)
        {
        }
        #endregion

        public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {
            try
            {
                try
                {
                    // GroupName is cleared whenever the form's status changes. A failure here,
                    // such as a missing data source, is ignored.
                    menuEvent.CurrentForm.DataSources.UserDataSources.Item("GroupName").ValueEx = "";
                }
                catch(Exception ex)
                {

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
                // Only the "DORBEFEN_IText" form type is handled by this class.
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
