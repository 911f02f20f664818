/*
 * Handles UI events for the item classification form. A press on the group-code link reads the
 * form into a classification document and opens the matching group master-data form. Validating
 * listed items and picking from choose-from-list "CFL_1" both send the form through that document
 * and back, so the form shows the document's resulting values. A "Load" user data source works as
 * a counter that cancels matrix loads. Form load builds a resizer from the form XML's default
 * size, and later resizes use it to rescale a rectangle item.
 */
using CylaLia.ProcessForce.API.Infrastructure.Exceptions;
using CylaLia.Core.Services;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Application;
using CylaLia.ProcessForce.API.BoNotifications;
using CylaLia.ProcessForce.API.Code.Database.FatalErrors;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Events.BoNotifications;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemClassification;
using CylaLia.ProcessForce.API.Tools.ItemUtils;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemClassification
{
    /// <summary>
    /// Registers this handler for events of the "DORBEFEN_ItemClass" form type.
    /// </summary>
    [EnableEvent("DORBEFEN_ItemClass")]
    class ItemClassificationEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Starts with the initialization flag set, so the first resize after construction is not
        /// rescaled. ItemsToValidate starts empty, and OnValidateAfter acts only on item IDs it
        /// contains.
        /// </summary>
        public ItemClassificationEventHandler()
        {
            isFormResizedForInitialization = true;
            ItemsToValidate = new List<string>();
        }

        /// <summary>
        /// For the group-code link, builds a classification document from the form's current
        /// values, turns its group code into a table code and opens master-data form "DORBEFEN_31"
        /// for it. It returns without opening anything if either code is empty.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "grpCodLnk")
                {
                    try
                    {
                        Form form = itemEvent.CurrentForm;
                        var documentBean =
                            UdoFactoryClass.CreateDocument(string.Empty,
                                ObjectTypes.DORBEFEN_OPIC) as IItemClassification;
                        (documentBean as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);


                        if (string.IsNullOrEmpty(documentBean.U_GrpCode))
                            return;
                        var code = GetGroupCode(documentBean.U_GrpCode);
                        if (string.IsNullOrEmpty(code))
                            return;
                        FormOpener.OpenMasterDataForm("DORBEFEN_31",
                            code, ObjectTypes.DORBEFEN_OPCG,false);
                    }
                    catch (Exception ex)
                    {
                        // Errors are shown to the user and not passed on, so a failed lookup never
                        // reaches the outer handler.
                        CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                    }
                    finally
                    {
                        // Cancels the event bubble in every case, including early returns and
                        // errors, so the form's own link action never runs for this item.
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
            // Passes an empty first argument. A null or empty result makes the caller stop without
            // opening a form.
            return ItemDetails.GetItemClassificationGroupTableCode("", grpCode);
        }

        /// <summary>
        /// Uses the "Load" user data source as a countdown. While it holds a positive number, each
        /// matrix load is cancelled and the value drops by one. For example, a value of 2 blocks
        /// the next two loads, and then 0 lets loads through.
        /// </summary>
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Reads the application's active form, not the event's form, so the counter used
                // is the one on whichever form is active.
                Form form = ConnectionHolder.Application.Forms.ActiveForm;
                // Any failure here, such as a missing data source or a non-numeric value, is
                // ignored, and the matrix load goes ahead.
                try
                {
                    int lg = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                    if(lg > 0)
                    {
                        this.SetBubbleEvent(false);
                        form.DataSources.UserDataSources.Item("Load").Value = (lg-1).ToString();
                    }
                }
                catch { }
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

        /// <summary>
        /// Acts only on changed items whose ID is in ItemsToValidate. It freezes the form, loads
        /// the form into a fresh document and writes it back, so the form shows the document's
        /// resulting values.
        /// </summary>
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
                {
                    var f = (itemEvent.CurrentForm as Form);
                    try
                    {
                        f.Freeze(true);
                        var documentBean = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OPIC) as IItemClassification;
                        (documentBean as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(f);
                        (documentBean as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(f);
					}
                    catch (Exception ex)
                    {
                        // Failures appear as a short status-bar error. The finally block always
                        // unfreezes the form, even after an error.
                        ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short,
                            BoStatusBarMessageType.smt_Error);
                    }
                    finally
                    {
                        f.Freeze(false);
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
                    // Takes the default size from the form XML under the current working
                    // directory, so a different working directory changes which file is read.
                    int defaultHeight = RectangleResizer.GetDefaultHeight(System.Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ItemClassification\\DORBEFEN_ItemClassificationForm.xml", "DORBEFEN_ItemClass_");
                    int defaultWidth = RectangleResizer.GetDefaultWidth(System.Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ItemClassification\\DORBEFEN_ItemClassificationForm.xml", "DORBEFEN_ItemClass_");
                    // If either dimension is zero, or reading throws, it falls back to height 330
                    // and width 520.
                    if (defaultHeight == 0 || defaultWidth == 0)
                        rectangleResizer = new RectangleResizer(330, 520);
                    else
                        rectangleResizer = new RectangleResizer(defaultHeight, defaultWidth);
                }
                catch (Exception Ex)
                {
                    rectangleResizer = new RectangleResizer(330, 520);
                }
                // Sets the flag so the resize that follows form load does not rescale.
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
                // Rescales "ClassRect" only for after-action events when the flag is clear. The
                // flag is cleared on every call, so only one resize after construction or form
                // load is skipped.
                if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
                {
                    Form form = (itemEvent.CurrentForm as Form);
                    rectangleResizer.Resize(form, "ClassRect");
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
                ChooseFromListEvent cflEvent = itemEvent.CFL_Event;
                // With no selection, it leaves the form unchanged.
                if (cflEvent.SelectedObjects == null)
                    return;
                string cflID = cflEvent.ChooseFromListUID;
                if (cflID == "CFL_1")
                {
                    var f = (itemEvent.CurrentForm as Form);
                    IItemClassification documentBean = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OPIC);
                    (documentBean as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(f);
                    // Takes U_GrpCode from the first selected row (index 0) only, then writes the
                    // whole document back to the form.
                    documentBean.U_GrpCode = cflEvent.SelectedObjects.GetValue("U_GrpCode", 0);
                    (documentBean as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(f);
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

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Handles only events whose form type is exactly "DORBEFEN_ItemClass".
            bool handled = itemEvent.FormTypeEx == "DORBEFEN_ItemClass";
            return handled;
        }
    }
}
