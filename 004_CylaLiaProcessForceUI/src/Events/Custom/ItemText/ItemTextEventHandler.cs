/*
 * Keeps the item-text form and its item-text document in step as SAP Business One UI events
 * arrive. Most handlers follow one pattern: they create an empty item-text document from the
 * factory, load it from the form, change a field and write it back to the form. While they do this
 * the form is frozen, and errors are reported on the status bar. HandleEvent decides which forms
 * reach these handlers by comparing FormTypeEx. Resizing depends on state shared by two methods:
 * OnFormLoadAfter builds rectangleResizer and sets isFormResizedForInitialization, and
 * OnFormResizeAfter skips the first resize after that flag is set.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.ProcessForce.API.Documents.ItemText;
using CylaLia.ProcessForce.API.Documents.CapacityCalendar;
using PostSharp.Patterns.Diagnostics;
using CylaLia.ProcessForce.API.UI.WizardButtonAction;
using static CylaLia.ProcessForce.UI.Events.EventHandlerExtensions;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemText
{
/// <summary>
/// Handles item events only for forms whose FormTypeEx is "DORBEFEN_IText", as checked in HandleEvent;
/// other forms fall through to their own handlers.
/// </summary>
[EnableEvent("DORBEFEN_IText")]
    class ItemTextEventHandler : ApplicationItemEvent
    {
        public ItemTextEventHandler()
        {
            // Starting true makes the first resize event after construction skip the resizer,
            // since rectangleResizer is only assigned in OnFormLoadAfter.
            isFormResizedForInitialization = true;
            // Starts empty; OnValidateAfter round-trips the document only for item UIDs held in
            // this list.
            ItemsToValidate = new List<string>();
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Pressing grpCodLnk opens master data form "DORBEFEN_40" for the group code the
                // form currently holds.
                if (itemEvent.ItemUID == "grpCodLnk")
                {
                    var form = itemEvent.CurrentForm;
                    // The document is filled from the form's current values, so U_GrpCode reflects
                    // what is on screen.
                    API.Documents.ItemText.IItemText document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.odtItemText);
                    (document as UIUDOBean).LoadFromForm(form);
                    // With no group code there is nothing to open; bubbling is stopped on both
                    // paths, so the default press behaviour never runs for this item.
                    if (string.IsNullOrEmpty(document.U_GrpCode))
                    {
                        SetBubbleEvent(false);
                        return;
                    }
                    FormOpener.OpenMasterDataForm("DORBEFEN_40",
                        document.U_GrpCode, false);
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
            var form = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                // The "Load" user data source acts as a countdown. While it is positive, each
                // matrix load is cancelled and the value drops by one, so a value of 2 blocks the
                // next two loads and lets the third through. If the source is missing or not a
                // number, the empty catch lets the load proceed.
                int loadClicksValue = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                if (loadClicksValue > 0)
                {
                    SetBubbleEvent(false);
                    form.DataSources.UserDataSources.Item("Load").Value = (loadClicksValue - 1).ToString();
                }
            }
            catch { }
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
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
                // Loading the document from the form and writing it straight back re-applies the
                // document's view of all fields after a listed item changes.
                if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
                {
                    Form form = itemEvent.CurrentForm;
                    try
                    {
                        // Freezing suppresses redraws during the round trip; the finally block
                        // unfreezes even when loading fails.
                        form.Freeze(true);
                        IItemText doc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.odtItemText) as IItemText;
                        (doc as UIUDOBean).LoadFromForm(form);
                        (doc as UIUDOBean).LoadToForm(form);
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
                    Form form = itemEvent.CurrentForm;
                    if (string.IsNullOrEmpty(((EditText)itemEvent.CurrentForm.Items.Item("grpCodCmb").Specific).Value))
                    {
                        itemEvent.CurrentForm.DataSources.UserDataSources.Item("GroupName").Value = "";
                        try
                        {
                            form.Freeze(true);
                            IItemText doc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.odtItemText) as IItemText;
                            (doc as UIUDOBean).LoadFromForm(form);
                            doc.U_GrpCode = "";
                            (doc as UIUDOBean).LoadToForm(form);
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
                    // Default height and width are read from the form's XML definition under the
                    // working directory. If either reads as 0, or reading throws, the fallback is
                    // RectangleResizer(330, 520).
                    int defaultHeight = RectangleResizer.GetDefaultHeight(Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemText\DORBEFEN_ItemTextForm.xml", "DORBEFEN_IText_");
                    int defaultWidth = RectangleResizer.GetDefaultWidth(Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemText\DORBEFEN_ItemTextForm.xml", "DORBEFEN_IText_");
                    if (defaultHeight == 0 || defaultWidth == 0)
                        rectangleResizer = new RectangleResizer(330, 520);
                    else
                        rectangleResizer = new RectangleResizer(defaultHeight, defaultWidth);

                }
                catch (Exception)
                {
                    rectangleResizer = new RectangleResizer(330, 520);
                }

                // Marks the next resize, which is the one from the form's initial layout, to be
                // skipped by OnFormResizeAfter.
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
                // Resizes only on the after-action pass and only when no load has just happened.
                // Example: a load sets the flag, the first resize is skipped and clears it, and
                // later resizes call Resize(form, "Rect").
                if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
                {
                    Form form = itemEvent.CurrentForm;
                    rectangleResizer.Resize(form, "Rect");
                }
                // Cleared on every pass, including before-action ones, so the flag only ever
                // suppresses a single event.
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
                var chFEvnet = itemEvent.CFL_Event;
                // SelectedObjects is null when the user closes the list without choosing, and in
                // that case nothing changes.
                if (chFEvnet.SelectedObjects != null)
                {
                    Form form = itemEvent.CurrentForm;
                    form.Freeze(true);
                    try
                    {
                        // For CFL_1, row 0 of the selection supplies Code for U_GrpCode and
                        // U_GrpName for the displayed GroupName.
                        if (chFEvnet.ChooseFromListUID == "CFL_1")
                        {
                            IItemText doc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.odtItemText);
                            (doc as UIUDOBean).LoadFromForm(form);
                            doc.U_GrpCode = chFEvnet.SelectedObjects.GetValue("Code", 0);
                            (doc as UIUDOBean).LoadToForm(form);
                            form.DataSources.UserDataSources.Item("GroupName").ValueEx = chFEvnet.SelectedObjects.GetValue("U_GrpName", 0);
                            // Only OK mode is switched to update mode, so the new group counts as
                            // a pending change; add and find modes are left as they are.
                            if(form.Mode == BoFormMode.fm_OK_MODE)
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
                    // Clears the shown group name on any status change; the empty catch ignores
                    // forms where the GroupName source cannot be read.
                    menuEvent.CurrentForm.DataSources.UserDataSources.Item("GroupName").ValueEx = "";
                }
                catch (Exception)
                {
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
                // Exact, case-sensitive match; any other form type returns false, and these
                // handlers are not used for it.
                var isMine = itemEvent.FormTypeEx == @"DORBEFEN_IText";

                return isMine;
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
