/*
 * Handles SAP Business One UI events for the custom item group form, and HandleEvent only accepts
 * events from the "DORBEFEN_OIGroup" form type. Several handlers first build an IItemGroup
 * document from the form with LoadFromForm, read or change it, and then write it back with
 * LoadToForm. Pressing the link button opens another form through a menu and searches it by the
 * document's group code. The isFormResizedForInitialization flag is shared by the constructor,
 * OnFormLoadAfter and OnFormResizeAfter so that the resize right after setup or load is skipped.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemGroup;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using static CylaLia.Core.UI.Tools.FormTools;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemGroup
{
    [EnableEvent("DORBEFEN_OIGroup")]
    internal class ItemGroupEventHandler : ApplicationItemEvent
    {
        public ItemGroupEventHandler()
        {
            // Starts true so the first resize event is ignored; OnFormResizeAfter clears the flag
            // after any resize.
            isFormResizedForInitialization = true;
            // The list is left empty here, and while it stays empty OnValidateAfter never reloads
            // the form.
            ItemsToValidate = new List<string>();
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // The group code is read from a document loaded from the current form, not from
                // the link item itself.
                if (itemEvent.ItemUID.Equals("grpCodLnk"))
                {
                    var form = itemEvent.CurrentForm;

                    var doc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemGroup) as IItemGroup;
                    (doc as UIUDOBean).LoadFromForm(form);

                    var oprCode = doc.U_GGrpCode;

                    // Order matters here, because ActiveForm is taken to be the form this menu
                    // just opened; it is put in find mode, given the code in "oprCodBox", and item
                    // "1" is clicked to run the search.
                    ConnectionHolder.Application.Menus.Item("DORBEFEN_38").Activate();
                    var fac = ConnectionHolder.Application.Forms.ActiveForm;
                    fac.Mode = BoFormMode.fm_FIND_MODE;
                    (fac.Items.Item("oprCodBox").Specific as EditText).Value = oprCode;
                    fac.Items.Item("1").Click(BoCellClickType.ct_Regular);

                    // Cancels the default handling of the link press, since the search above
                    // replaces it.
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
            try
            {
                var form = itemEvent.CurrentForm;

                try
                {
                    // "Load" is a counter of matrix loads to cancel: a value of 2 cancels the next
                    // two loads and leaves it at 0. A missing data source or a non-numeric value
                    // throws here, is swallowed, and the load goes ahead.
                    var updateInProgress = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);

                    if (updateInProgress > 0)
                    {
                        SetBubbleEvent(false);
                        form.DataSources.UserDataSources.Item("Load").Value = (updateInProgress - 1).ToString();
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

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // The form is reloaded only when the value changed and its item is listed in
                // ItemsToValidate.
                if (itemEvent.ItemChanged)
                {
                    if (ItemsToValidate.Contains(itemEvent.ItemUID))
                    {
                        var form = itemEvent.CurrentForm;

                        try
                        {
                            // Freezing stops redraws during the reload, and the finally block
                            // unfreezes even if the load fails.
                            form.Freeze(true);
                            // Loading the document from the form and writing it straight back lets
                            // the document restate the form's values.
                            IItemGroup doc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemGroup) as IItemGroup;
                            (doc as UIUDOBean).LoadFromForm(form);

                            (doc as UIUDOBean).LoadToForm(form);
                        }
                        catch (Exception ex)
                        {
                            // Errors are shown on the status bar instead of being thrown.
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
                    string realtivePath = @"\UI\Forms\Custom\ItemGroup\DORBEFEN_ItemGroupForm.xml";
                    // Both default sizes are read from the form's XML definition under the
                    // "DORBEFEN_OIGroup_" prefix.
                    int defHeight = RectangleResizer.GetDefaultHeight(Environment.CurrentDirectory + realtivePath, "DORBEFEN_OIGroup_");
                    int defWidth = RectangleResizer.GetDefaultWidth(Environment.CurrentDirectory + realtivePath, "DORBEFEN_OIGroup_");

                    // If either size is 0, the fixed 330 by 520 size is used instead.
                    if (defHeight == 0 || defWidth == 0)
                        rectangleResizer = new RectangleResizer(330, 520);
                    else
                        rectangleResizer = new RectangleResizer(defHeight, defWidth);
                }
                catch (Exception)
                {
                    // Any failure while reading the XML falls back to the same fixed size.
                    rectangleResizer = new RectangleResizer(330, 520);
                }

                // Skips the resize event that the load triggers.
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
                // Only the "Rect" item is resized, and only after the action and outside
                // initialization.
                if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
                {
                    SAPbouiCOM.Form form = itemEvent.CurrentForm;

                    rectangleResizer.Resize(form, new[] { "Rect" });
                }

                // Cleared on every call, so only one resize is ever skipped per initialization.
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
                var cfl = itemEvent.CFL_Event;
                // With no selection the form is left unchanged.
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
                        string OITCode = cfl.SelectedObjects.GetValue("U_GrpCode", 0);
                        string OITName = cfl.SelectedObjects.GetValue("U_GrpName", 0);
                        var doc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemGroup) as IItemGroup;
                        (doc as UIUDOBean).LoadFromForm(form);

                        // Only the group code is set on the document; the name goes into the
                        // "GroupName" user data source below.
                        doc.U_GGrpCode = OITCode;

                        (doc as UIUDOBean).LoadToForm(form);
                        SetUDSValue(form, "GroupName", OITName);

                        // Switching to update mode marks the form as changed so the new code gets
                        // saved, while add mode is left as it is.
                        if (form.Mode != BoFormMode.fm_ADD_MODE)
                        {
                            form.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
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
                // Events from other form types are rejected here.
                bool keep = itemEvent.FormTypeEx == "DORBEFEN_OIGroup";
                return keep;
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        private void SwitchPanel(ref PItemEvent itemEvent)
        {
        }
    }
}
