/*
 * Handles SAP Business One item and menu events for the form type DORBEFEN_IText, where the user
 * attaches a group code to an item text record. Most handlers read the form into an IItemText
 * document from UdoFactoryClass with LoadFromForm, change U_GrpCode, and write it back with
 * LoadToForm, using Freeze so the form does not redraw partway through. The GroupName user data
 * source holds the group's display name next to that code. OnFormLoadAfter and OnFormResizeAfter
 * share the rectangleResizer and the isFormResizedForInitialization flag. The "Load" user data
 * source acts as a counter that cancels matrix loads.
 */
using System;
using System.Collections.Generic;
using SAPbouiCOM;
using CylaLia.ProcessForce.API;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.UI.Attributes;
using PostSharp.Patterns.Diagnostics;
using CylaLia.ProcessForce.API.Documents.ItemText;
using CylaLia.ProcessForce.UI.Events.Custom.Scheduling;
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemText
{
    [EnableEvent("DORBEFEN_IText")]
    class ItemTextEventHandler : ApplicationItemEvent
    {
        public ItemTextEventHandler()
        {
            // Starting true makes OnFormResizeAfter skip the first resize event it sees, because
            // that handler clears the flag on every call.
            isFormResizedForInitialization = true;
            // OnValidateAfter runs its reload branch only for item UIDs held in this list, and it
            // is created empty here.
            ItemsToValidate = new List<string>();
        }


        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {

            try
            {
                // The document is loaded from the form only to read its current group code.
                if (itemEvent.ItemUID == "grpCodLnk")
                {
                    SAPbouiCOM.Form pForm = itemEvent.CurrentForm;
                    IItemText cItemText = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.DORBEFEN_ITEMTEXT);
                    (cItemText as UIUDOBean).LoadFromForm(pForm);
                    // With no group code there is nothing to open, and stopping the bubble also
                    // stops the default link behaviour.
                    if (string.IsNullOrEmpty(cItemText.U_GrpCode))
                    {
                        SetBubbleEvent(false);
                        return;

                    }
                    // Opens the DORBEFEN_40 master data form at this code, then stops the bubble
                    // so the default action does not also run.
                    FormOpener.OpenMasterDataForm("DORBEFEN_40", cItemText.U_GrpCode, false);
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
                // This reads the active form, not the form named by FormUID.
                SAPbouiCOM.Form form = ConnectionHolder.Application.Forms.ActiveForm;
                int noOfLoad;
                try
                {
                    // "Load" counts matrix loads to cancel. A value of 2 cancels this load and
                    // stores 1, the next load is cancelled and stores 0, and the third goes ahead.
                    // A missing or non-numeric value throws, the empty catch swallows it, and the
                    // load proceeds.
                    noOfLoad = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                    if (noOfLoad > 0)
                    {
                        SetBubbleEvent(false);
                        form.DataSources.UserDataSources.Item("Load").Value = (noOfLoad - 1).ToString();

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
                // Only a changed value on a listed item triggers the round trip, which writes the
                // form's values back through the document.
                if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
                {
                    SAPbouiCOM.Form form = itemEvent.CurrentForm;
                    try
                    {
                        // If a load fails, the error goes to the status bar instead of being
                        // rethrown, and finally unfreezes the form in every case.
                        form.Freeze(true);

                        IItemText cItemText = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.DORBEFEN_ITEMTEXT) as IItemText;
                        (cItemText as UIUDOBean).LoadFromForm(form);

                        (cItemText as UIUDOBean).LoadToForm(form);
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
                    SAPbouiCOM.Form form = itemEvent.CurrentForm;
                    // When the group code box is cleared, both the display name and the document's
                    // U_GrpCode are emptied, so the two stay consistent.
                    if (string.IsNullOrEmpty(((EditText)itemEvent.CurrentForm.Items.Item("grpCodCmb").Specific).Value))
                    {

                        itemEvent.CurrentForm.DataSources.UserDataSources.Item("GroupName").Value = "";

                        try
                        {
                            form.Freeze(true);
                            IItemText cItemText = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.DORBEFEN_ITEMTEXT) as IItemText;
                            (cItemText as UIUDOBean).LoadFromForm(form);

                            cItemText.U_GrpCode = "";

                            (cItemText as UIUDOBean).LoadToForm(form);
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
                    // The default size comes from the form XML under the current working
                    // directory, matched by the given prefix.
                    int defaultHeight = RectangleResizer.GetDefaultHeight($@"{Environment.CurrentDirectory}\UI\Forms\Custom\ItemText\DORBEFEN_ItemTextForm.xml", "DORBEFEN_IText_");
                    int defaultWidth = RectangleResizer.GetDefaultWidth($@"{Environment.CurrentDirectory}\UI\Forms\Custom\ItemText\DORBEFEN_ItemTextForm.xml", "DORBEFEN_IText_");
                    // A 0 from either lookup counts as missing, and both fall back to 330 by 520,
                    // in the same height-then-width order as the other constructor call.
                    if (defaultHeight == 0 || defaultWidth == 0)
                    {
                        rectangleResizer = new RectangleResizer(330, 520);
                    }
                    else
                    {
                        rectangleResizer = new RectangleResizer(defaultHeight, defaultWidth);
                    }
                }
                catch (Exception e)
                {
                    // A failed XML read uses the same fallback size.
                    rectangleResizer = new RectangleResizer(330, 520);
                }
                // Setting the flag again means the first resize after each load does not resize
                // the items.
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
                // Resizing happens only on the after-action and only after the initialization
                // pass. Because the flag is cleared on every call, just one event is skipped after
                // each load.
                if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
                {
                    SAPbouiCOM.Form pForm = itemEvent.CurrentForm;
                    // The "Rect" item is scaled against the default size captured in
                    // OnFormLoadAfter.
                    rectangleResizer.Resize(pForm, new[] { "Rect" });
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
                SAPbouiCOM.ChooseFromListEvent evnt = itemEvent.CFL_Event;
                // SelectedObjects is null when the user closes the list without choosing, and then
                // nothing changes.
                if (evnt.SelectedObjects == null)
                    return;

                SAPbouiCOM.Form pForm = itemEvent.CurrentForm;
                pForm.Freeze(true);

                try
                {
                    string cflid = evnt.ChooseFromListUID;
                    switch (cflid)
                    {
                        case "CFL_1": //GRP Item Text one
                            IItemText cItemText = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.DORBEFEN_ITEMTEXT);
                            (cItemText as UIUDOBean).LoadFromForm(pForm);
                            // Only row 0 of the selection is used, so in a multi-row selection
                            // only the first row's code is taken.
                            cItemText.U_GrpCode = evnt.SelectedObjects.GetValue("Code", 0);
                            (cItemText as UIUDOBean).LoadToForm(pForm);
                            // The display name goes to a user data source because it is not a
                            // field of the document.
                            pForm.DataSources.UserDataSources.Item("GroupName").ValueEx = evnt.SelectedObjects.GetValue("U_GrpName", 0);
                            // Moving from OK mode to Update mode lets the changed code be saved.
                            // Add and Find modes are left as they are.
                            if (pForm.Mode == BoFormMode.fm_OK_MODE)
                            {
                                pForm.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                            break;
                    }
                }
                finally
                {
                    pForm.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        void SwitchPanel(ref PItemEvent itemEvent)
        {
        }

        public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {
            try
            {
                try
                {
                    // The display name is not stored with the record, so it is cleared when the
                    // form status changes. Any error here, such as a missing data source, is
                    // ignored.
                    menuEvent.CurrentForm.DataSources.UserDataSources.Item("GroupName").ValueEx = "";
                }
                catch (Exception ex)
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
            // Events from every other form type are passed over.
            return itemEvent.FormTypeEx == "DORBEFEN_IText";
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
