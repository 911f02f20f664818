/*
 * Handles SAPbouiCOM item and menu events for forms whose FormTypeEx is "DORBEFEN_IText", which
 * HandleEvent selects. Most handlers follow one pattern: they load an IItemText bean from the
 * form, change a field such as U_GrpCode, and write the bean back to the form. They also keep the
 * "GroupName" user data source in step with it. The "Load" user data source is a counter that
 * suppresses matrix loads. OnFormLoadAfter builds the rectangleResizer and sets
 * isFormResizedForInitialization, so OnFormResizeAfter skips the first resize after a load.
 */
using System;
using System.Collections.Generic;
using SAPbouiCOM;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemText;
using CylaLia.ProcessForce.API.UI;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemText
{
    /// <summary>
    /// The attribute carries the same form type string that HandleEvent compares against.
    /// </summary>
    [EnableEvent("DORBEFEN_IText")]
    class ItemTextEventHandler : ApplicationItemEvent
    {
        public ItemTextEventHandler()
        {
            // Starting true makes the first OnFormResizeAfter call only clear the flag instead of
            // resizing.
            isFormResizedForInitialization = true;
            // The list starts empty, and OnValidateAfter's reload branch runs only for item UIDs
            // that are in it.
            ItemsToValidate = new List<string>();
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // The link button reads the whole form into a bean just to get U_GrpCode. An empty
                // code cancels the press without opening anything.
                if (itemEvent.ItemUID == "grpCodLnk") {
                    var frm = itemEvent.CurrentForm;
                    IItemText itmText = UdoFactoryClass.CreateDocument("", ObjectTypes.ItemText);
                    ((UIUDOBean)itmText).LoadFromForm(frm);


                    if (string.IsNullOrEmpty(itmText.U_GrpCode))
                    {
                        SetBubbleEvent(false);
                        return;
                    }

                    // The group code is passed as the key of the master-data form that is opened.
                    FormOpener.OpenMasterDataForm("DORBEFEN_40", itmText.U_GrpCode, false);

                    // Cancels the default handling of the press once the form has been opened.
                    SetBubbleEvent(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form currentForm = itemEvent.CurrentForm;
            try
            {
                // "Load" holds how many upcoming matrix loads to cancel. For example, "2" cancels
                // the next load and stores "1", then cancels the one after and stores "0", and
                // later loads go through. A missing or non-numeric value throws into the empty
                // catch, so the load proceeds.
                var column = Convert.ToInt32(currentForm.DataSources.UserDataSources.Item("Load").Value);

                if (column > 0)
                {
                    this.SetBubbleEvent(false);
                    currentForm.DataSources.UserDataSources.Item("Load").Value = (column - 1).ToString();
                }
            }
            catch
            {
            }
        }
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                this.SwitchPanel(ref itemEvent);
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
                // For a changed item in ItemsToValidate, the form is round-tripped through a bean
                // and the method returns. Later checks such as grpCodCmb are then skipped for that
                // item.
                if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID)) {
                    var frm = itemEvent.CurrentForm;
                    try
                    {
                        // Freezing stops redraws while the bean writes its fields. The finally
                        // block unfreezes even if LoadFromForm or LoadToForm throws.
                        frm.Freeze(true);
                        IItemText itmText = UdoFactoryClass.CreateDocument("", ObjectTypes.ItemText) as IItemText;
                        ((UIUDOBean)itmText).LoadFromForm(frm);

                        ((UIUDOBean)itmText).LoadToForm(frm);

                    }
                    catch (Exception e)
                    {
                        // Errors here appear as a short status-bar message instead of propagating
                        // to the caller.
                        ConnectionHolder.Application.StatusBar.SetText(e.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    }
                    finally
                    {
                        frm.Freeze(false);
                    }

                    return;
                }
                // When grpCodCmb has been emptied, both the displayed group name and the bean's
                // U_GrpCode are cleared. A non-empty value needs no action here.
                if (itemEvent.ItemUID == "grpCodCmb")
                {
                    var frm = itemEvent.CurrentForm;
                    if (string.IsNullOrEmpty(((EditText)itemEvent.CurrentForm.Items.Item("grpCodCmb").Specific).Value))
                    {
                        itemEvent.CurrentForm.DataSources.UserDataSources.Item("GroupName").Value = "";
                        try
                        {
                            frm.Freeze(true);
                            IItemText itmText = UdoFactoryClass.CreateDocument("", ObjectTypes.ItemText) as IItemText;
                            ((UIUDOBean)itmText).LoadFromForm(frm);
                            // Writing the empty code back through LoadToForm clears every form
                            // field that the bean maps to U_GrpCode.
                            itmText.U_GrpCode = "";

                            ((UIUDOBean)itmText).LoadToForm(frm);

                        }
                        catch (Exception e)
                        {
                            ConnectionHolder.Application.StatusBar.SetText(e.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                        }
                        finally
                        {
                            frm.Freeze(false);
                        }

                        return;
                    }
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
                int height;
                int width;
                try
                {
                    // Both dimensions are read from the form definition XML, resolved against the
                    // process's current directory, using the "DORBEFEN_IText_" prefix.
                    height = RectangleResizer.GetDefaultHeight(string.Concat(Environment.CurrentDirectory, "\\UI\\Forms\\Custom\\ItemText\\DORBEFEN_ItemTextForm.xml"), "DORBEFEN_IText_");
                    width = RectangleResizer.GetDefaultWidth(string.Concat(Environment.CurrentDirectory, "\\UI\\Forms\\Custom\\ItemText\\DORBEFEN_ItemTextForm.xml"), "DORBEFEN_IText_");

                    // A zero in either dimension, or any exception while reading, falls back to a
                    // height of 330 and a width of 520.
                    if (height == 0 || width == 0)
                        rectangleResizer = new RectangleResizer(330, 520);
                    else
                        rectangleResizer = new RectangleResizer(height, width);
                }
                catch (Exception)
                {
                    rectangleResizer = new RectangleResizer(330, 520);
                }



                // Marks the resize that follows the load so that OnFormResizeAfter skips it.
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
                // Only the after-action resize is handled, and only the "Rect" item is adjusted.
                if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
                {
                    SAPbouiCOM.Form currentForm = itemEvent.CurrentForm;
                    rectangleResizer.Resize(currentForm, new string[] { "Rect" });
                }
                // Cleared on every call, so exactly one resize is skipped per load.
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

                var frm = itemEvent.CFL_Event;
                // SelectedObjects is null when the list closes without a choice, and nothing is
                // changed in that case.
                if (frm.SelectedObjects == null)
                    return;

                var sbo_form = itemEvent.CurrentForm;

                sbo_form.Freeze(true);

                try
                {
                    var CFLId = frm.ChooseFromListUID;

                    // Only CFL_1 is handled. It takes Code and U_GrpName from the first selected
                    // row, index 0, even if several rows were chosen.
                    if (CFLId == "CFL_1")
                    {
                        IItemText docItemText = UdoFactoryClass.CreateDocument("", ObjectTypes.ItemText);
                        ((UIUDOBean)docItemText).LoadFromForm(sbo_form);
                        docItemText.U_GrpCode = frm.SelectedObjects.GetValue("Code", 0);
                        ((UIUDOBean)docItemText).LoadToForm(sbo_form);
                        sbo_form.DataSources.UserDataSources.Item("GroupName").ValueEx = frm.SelectedObjects.GetValue("U_GrpName", 0);
                        // Switching from OK to Update mode marks the form as changed so the new
                        // group is saved. Add and other modes are left as they are.
                        if (sbo_form.Mode == BoFormMode.fm_OK_MODE)
                            sbo_form.Mode = BoFormMode.fm_UPDATE_MODE;
                    }

                }
                finally
                {
                    // Unfreezes in finally so a failing bean load cannot leave the form frozen.
                    sbo_form.Freeze(false);
                }

            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Called from OnItemPressedAfter for every pressed item on these forms.
        /// </summary>
        private void SwitchPanel(ref PItemEvent itemEvent)
        {
        }

        public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {
            try
            {
                // Clears the displayed group name whenever the form status changes. The inner
                // empty catch ignores a missing "GroupName" source.
                try { menuEvent.CurrentForm.DataSources.UserDataSources.Item("GroupName").ValueEx = ""; } catch { }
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
                // Only forms of type DORBEFEN_IText are routed to this handler.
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
