/*
 * Handles SAP Business One UI item events for forms whose FormTypeEx is "DORBEFEN_IText", an
 * item-text document form. Group code edits from the choose-from-list, the group code field and
 * its link button go through an IItemText document from UdoFactoryClass: LoadFromForm reads the
 * form into it, the code changes it, and LoadToForm writes it back so dependent fields re-render.
 * The GroupName user data source holds the shown group name and is cleared when the code is
 * emptied or the form status changes. Sizes read at load build a RectangleResizer that
 * OnFormResizeAfter applies, with a flag that skips the first resize after load.
 */
using System;
using System.Collections.Generic;
using SAPbobsCOM;
using SAPbouiCOM;

using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.Connection;

using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.UI;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.API.Documents.ItemText;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.UI.Events.Helpers;

using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemText
{
    [EnableEvent("DORBEFEN_IText")]
    class ItemTextEventHandler : ApplicationItemEvent
    {
        public ItemTextEventHandler() : base()
        {
            // The flag starts true so that the resize raised while the form is being built is
            // skipped; OnFormResizeAfter clears it after the first resize.
            isFormResizedForInitialization = true;
            // Item UIDs listed here get the read-and-rewrite pass in OnValidateAfter when their
            // value changes.
            ItemsToValidate = new List<string>();
        }

        [Extreeme]
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "grpCodLnk")
            {
                SAPbouiCOM.Form form = itemEvent.CurrentForm;

                // The document is created with an empty key and then filled with the form's
                // current values by LoadFromForm.
                IItemText document = UdoFactoryClass.CreateDocument("", ObjectTypes.ItemText);

                (document as UIUDOBean).LoadFromForm(form);

                // Without a group code there is nothing to open, but bubbling is still stopped so
                // the default link action does not run.
                if (String.IsNullOrEmpty(document.U_GrpCode)) {
                    SetBubbleEvent(false);
                    return;
                }

                // Opens the group master data form "DORBEFEN_40" on this code;
                // SetBubbleEvent(false) keeps SAP from also handling the press.
                FormOpener.OpenMasterDataForm("DORBEFEN_40", document.U_GrpCode, false);
                SetBubbleEvent(false);
            }
        }

        [Extreeme]
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Reads the active form rather than the form carried by the event.
                SAPbouiCOM.Form form = ConnectionHolder.Application.Forms.ActiveForm;

                int nRows;

                try
                {
                    // The "Load" user data source counts matrix loads to block: a value of 2
                    // blocks this load and stores 1, the next blocks and stores 0, and the third
                    // goes ahead. A missing or non-numeric value throws, the empty catch swallows
                    // it, and the load proceeds.
                    nRows = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);

                    if (nRows > 0)
                    {
                        SetBubbleEvent(false);
                        form.DataSources.UserDataSources.Item("Load").Value = (nRows - 1).ToString();
                    }
                }
                catch { }
            }
            catch
            {
                throw;
            }
        }

        [Extreeme]
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                SwitchPanel(ref itemEvent);
            }
            catch
            {
                throw;
            }
        }

        [Extreeme]
        public override void OnValidateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try { }
            catch
            {
                throw;
            }
        }

        [Extreeme]
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Only changed values of listed items are reprocessed; anything else falls to the
                // group code check below.
                if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
                {
                    SAPbouiCOM.Form form = itemEvent.CurrentForm;

                    try
                    {
                        // Freezing hides the redraw while the form is rewritten; the finally block
                        // unfreezes it even when loading throws.
                        form.Freeze(true);
                        IItemText document = UdoFactoryClass.CreateDocument("", ObjectTypes.ItemText) as IItemText;
                        (document as UIUDOBean).LoadFromForm(form);
                        (document as UIUDOBean).LoadToForm(form); // load to form simulate re-rendering of UF's combobox data source
                    }
                    catch (Exception ex)
                    {
                        // Errors go to the status bar instead of propagating out of the event.
                        ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }


                // Validating ChooseFromList
                else if (itemEvent.ItemUID == "grpCodCmb")
                {
                    SAPbouiCOM.Form form = itemEvent.CurrentForm;

                    // If empty value: clear GroupName top fields
                    if (String.IsNullOrEmpty(((EditText)itemEvent.CurrentForm.Items.Item("grpCodCmb").Specific).Value))
                    {
                        // The user emptied the group code field, so the shown group name is
                        // blanked first.
                        itemEvent.CurrentForm.DataSources.UserDataSources.Item("GroupName").Value = "";

                        try
                        {
                            form.Freeze(true);
                            IItemText document = UdoFactoryClass.CreateDocument("", ObjectTypes.ItemText) as IItemText;
                            (document as UIUDOBean).LoadFromForm(form);
                            // The code is blanked in the document too, so writing it back also
                            // clears the fields that depend on it.
                            document.U_GrpCode = "";
                            (document as UIUDOBean).LoadToForm(form); // load to form simulate re-rendering of UF's combobox data source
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
            catch
            {
                throw;
            }
        }

        [Extreeme]
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                try
                {
                    // Both sizes come from the form's XML definition under the "DORBEFEN_IText_"
                    // prefix; a zero for either one, or an exception, falls back to 330 by 520.
                    int height = RectangleResizer.GetDefaultHeight(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ItemText\\DORBEFEN_ItemTextForm.xml", "DORBEFEN_IText_");
                    int width = RectangleResizer.GetDefaultWidth(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ItemText\\DORBEFEN_ItemTextForm.xml", "DORBEFEN_IText_");

                    if (height == 0 || width == 0)
                        rectangleResizer = new RectangleResizer(330, 520);
                    else
                        rectangleResizer = new RectangleResizer(height, width);
                }
                catch (Exception)
                {
                    rectangleResizer = new RectangleResizer(330, 520);
                }
                // The resize that follows loading is skipped once.
                isFormResizedForInitialization = true;
            }
            catch
            {
                throw;
            }
        }

        [Extreeme]
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {                
                // Before-action events and the first resize after load leave the layout alone;
                // only the "Rect" item is resized. The flag is cleared in every case, so later
                // resizes are applied.
                if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
                {
                    SAPbouiCOM.Form form = itemEvent.CurrentForm;
                    rectangleResizer.Resize(form, new string[] { "Rect" });
                }
                isFormResizedForInitialization = false;
            }
            catch
            {
                throw;
            }
        }

        [Extreeme]
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                SAPbouiCOM.ChooseFromListEvent oCFL = (ChooseFromListEvent)itemEvent.CFL_Event;

                // No selection (for example a cancelled list) means there is nothing to apply.
                if (oCFL.SelectedObjects == null)
                    return;

                SAPbouiCOM.Form form = itemEvent.CurrentForm;
                // The form is frozen before the inner try so that its finally block always
                // releases the freeze.
                form.Freeze(true);

                try
                {
                    String SelectedCFL = oCFL.ChooseFromListUID;

                    // CFL for Group Selection
                    if (SelectedCFL == "CFL_1")
                    {
                        IItemText document = UdoFactoryClass.CreateDocument("", ObjectTypes.ItemText);
                        (document as UIUDOBean).LoadFromForm(form);
                        // Takes the Code of the first selected row only.
                        document.U_GrpCode = oCFL.SelectedObjects.GetValue("Code", 0);
                        (document as UIUDOBean).LoadToForm(form); //load to form simulate re-rendering of UF's combobox data source
                        // The group name comes from U_GrpName of the same row and is shown through
                        // the GroupName user data source.
                        form.DataSources.UserDataSources.Item("GroupName").ValueEx = oCFL.SelectedObjects.GetValue("U_GrpName", 0);                        

                        // A value set from code leaves the form in OK mode, so it is switched to
                        // Update mode to mark it as changed.
                        if (form.Mode == BoFormMode.fm_OK_MODE)
                            form.Mode = BoFormMode.fm_UPDATE_MODE;                        
                    }
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch
            {
                throw;
            }
        }

        private void SwitchPanel(ref PItemEvent itemEvent)
        { }

        [Extreeme]
        public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {
            try {
                // Any form status change clears the shown group name; errors, such as a missing
                // data source, are ignored.
                menuEvent.CurrentForm.DataSources.UserDataSources.Item("GroupName").ValueEx = "";
            }
            catch { }
        }

        [Extreeme]
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // Routing filter: only events from this form type reach the handlers above.
                return itemEvent.FormTypeEx == "DORBEFEN_IText";
            }
            catch
            {
                throw;
            }
        }

        [Extreeme]
        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent) { }
    }
}
