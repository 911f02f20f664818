/*
 * Handles UI events for forms of type "DORBEFEN_ItemClass", as HandleEvent admits only that type.
 * Pressing the grpCodLnk link resolves the entered group code and opens its group master data
 * form. Validation and choose-from-list events copy the form into an item classification document
 * and back onto the form. The OnFormLoadAfter, OnFormResizeAfter and constructor handlers share
 * the rectangleResizer and the isFormResizedForInitialization flag. A "Load" counter on the form
 * lets OnMatrixLoadBefore cancel matrix loads.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemClassification
{
    [EnableEvent("DORBEFEN_ItemClass")]
    internal class ItemClassificationEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// The flag starts true so the first resize event is skipped. ItemsToValidate starts empty,
        /// so OnValidateAfter does nothing until item UIDs are added to it.
        /// </summary>
        public ItemClassificationEventHandler()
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
                    try
                    {
                        var form = itemEvent.CurrentForm;
                        // A fresh document is filled from the current form, so the group code
                        // typed on the screen is read even if it is not saved.
                        var doc = API.Core.Factory.UdoFactoryClass.CreateDocument(String.Empty, API.Core.ObjectTypes.ItemClassification) as API.Documents.ItemClassification.IItemClassification;
                        (doc as API.Core.UIUDOBean).LoadFromForm(form);
                        if (!String.IsNullOrEmpty(doc.U_GrpCode))
                        {
                            var groupCode = GetGroupCode(doc.U_GrpCode);
                            // If the group code cannot be resolved to a table code, no form opens
                            // and nothing is reported.
                            if (!String.IsNullOrEmpty(groupCode))
                                API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_31", groupCode, API.Core.ObjectTypes.ItemClassificationGroup, false);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Errors in the lookup are shown to the user and not rethrown, so the
                        // outer catch never sees them.
                        CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                    }
                    finally
                    {
                        // Runs on success and on failure, so the default handling of a grpCodLnk
                        // press is always cancelled.
                        base.SetBubbleEvent(false);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        private string GetGroupCode(string grpCode)
        {
            // Passes an empty first argument and the group code through unchanged, returning
            // whatever the lookup gives back.
            return API.Tools.ItemUtils.ItemDetails.GetItemClassificationGroupTableCode("", grpCode);
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Reads the application's active form, not the form carried by itemEvent.
                var Form = Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    // "Load" holds a count of matrix loads still to skip. For example, "2" cancels
                    // this load and stores "1", the next load stores "0", and the load after that
                    // goes ahead.
                    var _nextLoad = Convert.ToInt32(Form.DataSources.UserDataSources.Item("Load").Value);
                    if (_nextLoad > 0)
                    {
                        base.SetBubbleEvent(false);
                        Form.DataSources.UserDataSources.Item("Load").Value = (_nextLoad - 1).ToString();
                    }
                }
                catch { }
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
                SwitchPanel(ref itemEvent);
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
                // Only changed values of listed items trigger the round trip below.
                if (itemEvent.ItemChanged)
                    if (ItemsToValidate.Contains(itemEvent.ItemUID))
                    {
                        var form = itemEvent.CurrentForm;
                        try
                        {
                            form.Freeze(true);
                            var doc = API.Core.Factory.UdoFactoryClass.CreateDocument(String.Empty, API.Core.ObjectTypes.ItemClassification) as API.Documents.ItemClassification.IItemClassification;
                            (doc as API.Core.UIUDOBean).LoadFromForm(form);
                            (doc as API.Core.UIUDOBean).LoadToForm(form);
                        }
                        catch (Exception ex)
                        {
                            // The failure goes to the status bar as a short error message instead
                            // of being thrown.
                            Core.Connection.ConnectionHolder.Application.StatusBar.SetText(ex.Message, SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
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

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                try
                {
                    // Both sizes come from the same form XML under the working directory, read
                    // with the item prefix "DORBEFEN_ItemClass_".
                    var defaultHeight = RectangleResizer.GetDefaultHeight(Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemClassification\DORBEFEN_ItemClassificationForm.xml", @"DORBEFEN_ItemClass_");
                    var defaultWidth = RectangleResizer.GetDefaultWidth(Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemClassification\DORBEFEN_ItemClassificationForm.xml", @"DORBEFEN_ItemClass_");
                    if (defaultHeight == 0 || defaultWidth == 0)
                        rectangleResizer = new RectangleResizer(330, 520);
                    else
                        rectangleResizer = new RectangleResizer(defaultHeight, defaultWidth);
                }
                catch (Exception)
                {
                    rectangleResizer = new RectangleResizer(330, 520);
                }
                // Set again after load, so the resize event that follows the load does not rescale
                // the layout.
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
                // Only the after-action event rescales, and only "ClassRect" is adjusted.
                if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
                {
                    var form = itemEvent.CurrentForm;
                    rectangleResizer.Resize(form, new string[] { "ClassRect" });
                }
                // Cleared on every call, so each time the flag is set only one resize is skipped.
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
                var cfl = itemEvent.CFL_Event;
                // No selection, such as a cancelled list, leaves the form unchanged.
                if (cfl.SelectedObjects == null) return;
                if (cfl.ChooseFromListUID == "CFL_1")
                {
                    var form = itemEvent.CurrentForm;

                    API.Documents.ItemClassification.IItemClassification doc = API.Core.Factory.UdoFactoryClass.CreateDocument(String.Empty, API.Core.ObjectTypes.ItemClassification);
                    (doc as API.Core.UIUDOBean).LoadFromForm(form);
                    // Takes U_GrpCode from the first selected row only, then writes the whole
                    // document back to the form.
                    doc.U_GrpCode = cfl.SelectedObjects.GetValue("U_GrpCode", 0);
                    (doc as API.Core.UIUDOBean).LoadToForm(form);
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
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                return itemEvent.FormTypeEx == @"DORBEFEN_ItemClass";
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
