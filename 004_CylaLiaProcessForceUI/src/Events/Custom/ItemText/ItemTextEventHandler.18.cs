/*
 * Handles SAP Business One item and menu events for forms whose type is "DORBEFEN_IText", which
 * HandleEvent accepts. Most handlers follow the same round trip through an item text bean from
 * UdoFactoryClass: LoadFromForm reads the form into the bean, one field may be changed, and
 * LoadToForm writes the bean back. The form is frozen during that round trip. The group code comes
 * from the "CFL_1" choose-from-list and is cleared when "grpCodCmb" is emptied, while the
 * "GroupName" user data source holds the group name shown on the form. OnFormLoadAfter builds
 * rectangleResizer, and the isFormResizedForInitialization flag makes the resize event that
 * follows construction or load skip moving "Rect".
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.ProcessForce.API.UI;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemText
{
    /// <summary>
    /// The attribute names the same form type string that HandleEvent compares against.
    /// </summary>
    [Core.UI.Attributes.EnableEvent("DORBEFEN_IText")]
    class ItemTextEventHandler : Core.UI.Events.ApplicationItemEvent
    {
        /// <summary>
        /// The flag starts set so the first OnFormResizeAfter call skips the resize.
        /// ItemsToValidate starts empty, so the reload branch of OnValidateAfter matches no item
        /// until entries are added to it.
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
                // Pressing the "grpCodLnk" link opens master data form "DORBEFEN_40" for the group
                // code read from the form into the bean.
                if (itemEvent.ItemUID == "grpCodLnk")
                {
                    SAPbouiCOM.Form form = itemEvent.CurrentForm;
                    API.Documents.ItemText.IItemText doc = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_TItemText);
                    (doc as API.Core.UIUDOBean).LoadFromForm(form);
                    // With an empty group code there is nothing to open, but bubbling is still
                    // stopped, so SAP's own handling of the press does not run either.
                    if (string.IsNullOrEmpty(doc.U_GrpCode))
                    {
                        SetBubbleEvent(false);
                        return;
                    }
                    API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_40", doc.U_GrpCode, false);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// The "Load" user data source counts matrix loads to suppress. For example, a value of 2
        /// cancels this load and leaves 1, so the next load is cancelled too and the one after that
        /// goes through. This reads the active form, not itemEvent.CurrentForm. A form without
        /// "Load", or with a non-numeric value, throws inside the inner try, and the load proceeds.
        /// </summary>
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                Form form;
                form = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    int load = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                    if (load > 0)
                    {
                        SetBubbleEvent(false);
                        form.DataSources.UserDataSources.Item("Load").Value = (load - 1).ToString();
                    }
                }
                catch
                {
                    // Ignore
                }                
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Every after-press event on this form type is passed on to SwitchPanel.
                SwitchPanel(ref itemEvent);
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnValidateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Only changed items listed in ItemsToValidate trigger the reload. Reading the
                // form into the bean and writing it straight back lets the bean rewrite the form
                // from its own view of the values. Errors go to the status bar instead of
                // propagating, and the return skips the "grpCodCmb" check.
                if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
                {
                    SAPbouiCOM.Form cForm = itemEvent.CurrentForm;
                    try
                    {
                        cForm.Freeze(true);
                        API.Documents.ItemText.IItemText doc = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_TItemText) as API.Documents.ItemText.IItemText;
                        (doc as API.Core.UIUDOBean).LoadFromForm(cForm);
                        (doc as API.Core.UIUDOBean).LoadToForm(cForm);
                    }
                    catch (Exception ex)
                    {
                        Core.Connection.ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    }
                    finally { cForm.Freeze(false); }
                    return;
                }

                if (itemEvent.ItemUID == "grpCodCmb")
                {
                    SAPbouiCOM.Form cForm = itemEvent.CurrentForm;

                    // When the field is blank, the shown group name is cleared and the bean's
                    // group code is set to empty before writing back, so both match the blank
                    // field. A non-blank value is left alone here, because the code is set through
                    // the choose-from-list.
                    if (String.IsNullOrEmpty(((SAPbouiCOM.EditText)itemEvent.CurrentForm.Items.Item("grpCodCmb").Specific).Value))
                    {
                        itemEvent.CurrentForm.DataSources.UserDataSources.Item("GroupName").Value = "";
                        try
                        {
                            cForm.Freeze(true);
                            API.Documents.ItemText.IItemText doc = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_TItemText) as API.Documents.ItemText.IItemText;
                            (doc as API.Core.UIUDOBean).LoadFromForm(cForm);
                            doc.U_GrpCode = "";
                            (doc as API.Core.UIUDOBean).LoadToForm(cForm);
                        }
                        catch (Exception ex)
                        {
                            Core.Connection.ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                        }
                        finally { cForm.Freeze(false); }
                    }
                    return;
                }
            }
            catch (Exception)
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
                    // Both dimensions are read from the form XML under the working directory. A
                    // zero for either dimension, or any exception while reading, falls back to
                    // height 330 and width 520.
                    var defaultHeight = RectangleResizer.GetDefaultHeight(Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemText\DORBEFEN_ItemTextForm.xml", @"DORBEFEN_IText_");
                    var defaultWidth = RectangleResizer.GetDefaultWidth(Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemText\DORBEFEN_ItemTextForm.xml", @"DORBEFEN_IText_");
                    if (defaultHeight == 0 || defaultWidth == 0)
                    {
                        rectangleResizer = new RectangleResizer(330, 520);
                    }
                    else
                    {
                        rectangleResizer = new RectangleResizer(defaultHeight, defaultWidth);                        
                    }
                }
                catch (Exception)
                {
                    rectangleResizer = new RectangleResizer(330, 520);
                }
                // Setting the flag makes the resize event after loading skip repositioning.
                isFormResizedForInitialization = true;
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Only after-action events move "Rect", and only once initialization is over. The
                // flag is cleared on every call, so exactly one resize event is skipped after each
                // construction or load.
                if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
                {
                    Form form = itemEvent.CurrentForm;
                    rectangleResizer.Resize(form, new string[] { "Rect" });

                }
                isFormResizedForInitialization = false;
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // With no selection there is nothing to copy, so the handler returns before
                // freezing the form.
                if (itemEvent.CFL_Event.SelectedObjects == null)
                    return;
                SAPbouiCOM.Form form = itemEvent.CurrentForm;

                form.Freeze(true);
                try
                {
                    if (itemEvent.CFL_Event.ChooseFromListUID == "CFL_1")
                    {
                        API.Documents.ItemText.IItemText doc = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_TItemText);
                        (doc as API.Core.UIUDOBean).LoadFromForm(form);
                        // Only the first selected row is used: its "Code" becomes the group code
                        // and its "U_GrpName" becomes the displayed name. After writing to the
                        // form, OK mode is switched to update mode so the change can be saved;
                        // other modes are left unchanged.
                        doc.U_GrpCode = (string)(itemEvent.CFL_Event.SelectedObjects.GetValue("Code", 0));
                        (doc as API.Core.UIUDOBean).LoadToForm(form);
                        form.DataSources.UserDataSources.Item("GroupName").ValueEx = (string)(itemEvent.CFL_Event.SelectedObjects.GetValue("U_GrpName", 0));
                        if (form.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE)
                            form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                    }
                }
                finally
                {
                    // The unfreeze sits in finally so an exception during the update does not
                    // leave the form frozen.
                    form.Freeze(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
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
                    // Any change of form status clears the displayed group name. A form without
                    // the "GroupName" source throws here, and that exception is ignored.
                    menuEvent.CurrentForm.DataSources.UserDataSources.Item("GroupName").ValueEx = "";
                }
                catch (Exception)
                {
                    // ignore
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // Restricts this handler to forms of type DORBEFEN_IText.
                return itemEvent.FormTypeEx == "DORBEFEN_IText";
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
            }
            catch (Exception)
            {
                throw;
            }
        }

    }
}
