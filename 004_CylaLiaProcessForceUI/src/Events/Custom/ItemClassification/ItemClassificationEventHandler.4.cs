/*
 * Handles UI events for forms of type DORBEFEN_ItemClass. Most handlers round-trip the form
 * through an item classification document from UdoFactoryClass: they fill it from the form, change
 * it if needed and write it back, so the form reflects the document. A "Load" user data source
 * works as a counter of matrix loads to cancel. Form load builds the RectangleResizer, and
 * isFormResizedForInitialization makes the next resize event pass without resizing.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;
using System;
using CylaLia.ProcessForce.API.Items;
using System.Linq;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Documents.ItemClassification;
using CylaLia.ProcessForce.API.Tools.ItemUtils;
using CylaLia.ProcessForce.Models.Core.Abstractions;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Enums;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.DI.Database;
using PostSharp.Patterns.Diagnostics;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.Forms.LastInventoryControls;
using CylaLia.ProcessForce.UI.Editors.EventsHandlers.Abstraction;
using CylaLia.Core.Locale;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemClassification
{
    [EnableEvent("DORBEFEN_ItemClass")]
    class ItemClassificationEventHandler : ApplicationItemEvent
    {
        public ItemClassificationEventHandler()
            : base()
        {
            // Starts true so the first resize event after construction does no resizing.
            isFormResizedForInitialization = true;
            // OnValidateAfter refreshes the form only for item UIDs in this list, and it starts
            // empty.
            ItemsToValidate = new List<string>();
        }

        #region Before Events

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "grpCodLnk")
                {
                    try
                    {
                        var form = itemEvent.CurrentForm;

                        // An empty document is filled from the form so U_GrpCode holds the value
                        // currently on screen, even if unsaved.
                        var itemClassification = (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemClassification) as IItemClassification);
                        (itemClassification as UIUDOBean).LoadFromForm(form);

                        if (!string.IsNullOrEmpty(itemClassification.U_GrpCode))
                        {
                            // The group code is mapped to the group table's code, and an empty
                            // result means no form is opened.
                            var groupCode = GetGroupCode(itemClassification.U_GrpCode);

                            if (!string.IsNullOrEmpty(groupCode))
                            {
                                FormOpener.OpenMasterDataForm("DORBEFEN_31", groupCode, ObjectTypes.ItemClassificationGroup, false);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                    }
                    finally
                    {
                        // The event is cancelled in every case, including after an error, so the
                        // item's default press handling never runs.
                        SetBubbleEvent(false);
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        private string GetGroupCode(string grpCode)
        {
            // The first argument is passed as an empty string.
            return ItemDetails.GetItemClassificationGroupTableCode("", grpCode);
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Reads the active form rather than looking up FormUID, so the loading form is
                // assumed to be the active one.
                var form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
                
                try
                {
                    // The value counts loads to cancel. With "2", this load is cancelled and "1"
                    // stored, the next is cancelled and "0" stored, and the third proceeds. A
                    // missing data source or non-numeric value falls into the empty catch and the
                    // load proceeds.
                    int load = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                    if (load > 0)
                    {
                        SetBubbleEvent(false);
                        form.DataSources.UserDataSources.Item("Load").Value = (load - 1).ToString();
                    }
                }
                catch { }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        #endregion

        #region After Events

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
                // Only changed items listed in ItemsToValidate trigger the refresh.
                if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
                {
                    var form = itemEvent.CurrentForm;
                    try
                    {
                        // Freezing stops the form from redrawing while it is rewritten, and the
                        // finally block unfreezes it even on failure.
                        form.Freeze(true);
                        var itemClassification = (UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.ItemClassification) as IItemClassification);
                        (itemClassification as UIUDOBean).LoadFromForm(form);
                        (itemClassification as UIUDOBean).LoadToForm(form);
                    }
                    catch (Exception ex)
                    {
                        // Errors here are shown in the status bar and not rethrown.
                        CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(ex.Message,
                            BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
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

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                try
                {
                    // Default dimensions are read from the form XML under the current working
                    // directory, using the given prefix.
                    var defaultHeight = RectangleResizer.GetDefaultHeight(Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemClassification\DORBEFEN_ItemClassificationForm.xml", "DORBEFEN_ItemClass_");
                    var defaultWidth = RectangleResizer.GetDefaultWidth(Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemClassification\DORBEFEN_ItemClassificationForm.xml", "DORBEFEN_ItemClass_");
                    // A zero height or width falls back to 330 by 520, the same values used if
                    // reading the XML throws.
                    if (defaultHeight == 0 || defaultWidth == 0)
                        rectangleResizer = new RectangleResizer(330, 520);
                    else
                        rectangleResizer = new RectangleResizer(defaultHeight, defaultWidth);
                }
                catch (Exception ex)
                {
                    rectangleResizer = new RectangleResizer(330, 520);
                }
                // Set again so the resize that follows loading does not resize the rectangle.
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
                // Resizes "ClassRect" only on the after-action event and only when the form is not
                // in its initial resize.
                if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
                {
                    var form = itemEvent.CurrentForm;
                    rectangleResizer.Resize(form, "ClassRect");
                }
                // Cleared on every resize event, before or after action, so only one event is
                // skipped.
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
                var choose = itemEvent.CFL_Event;
                // A null selection means nothing was chosen, so the form is left as it is.
                if (choose.SelectedObjects == null)
                    return;
                if (choose.ChooseFromListUID == "CFL_1")
                {
                    var form = itemEvent.CurrentForm;
                    var code = (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemClassification) as IItemClassification);
                    (code as UIUDOBean).LoadFromForm(form);
                    // Only the first selected row's U_GrpCode is copied, then the document is
                    // written back to the form.
                    code.U_GrpCode = choose.SelectedObjects.GetValue("U_GrpCode", 0);
                    (code as UIUDOBean).LoadToForm(form);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        private void SwitchPanel(ref PItemEvent itemEvent)
        {

        }
        #endregion
        
        #region Other Events

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Limits this handler to forms of type DORBEFEN_ItemClass.
            var rslt = (itemEvent.FormTypeEx == "DORBEFEN_ItemClass");
            return rslt;
        }

        #endregion
    }
}
