/*
 * Handles UI events for forms of type "DORBEFEN_ItemClass", which edit an item classification.
 * Most handlers create an item-classification document, copy the form's values into it with
 * LoadFromForm, read or change them, and then write them back with LoadToForm. Pressing
 * "grpCodLnk" turns the stored group code into a group table code and opens that master-data form.
 * Choosing from "CFL_1" copies the selected U_GrpCode into the form. OnFormLoadAfter builds the
 * RectangleResizer used on resize, and isFormResizedForInitialization makes the first resize after
 * construction or load skip re-layout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Classes;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.Connection;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Documents.ItemClassification;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.API.Tools.ItemUtils;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.Security;
using CylaLia.ProcessForce.Core.Security;
using desImplementation.ProcessForce.UI.AddOn.Tools;
using CylaLia.ProcessForce.UI.Events.Helpers;
using PostSharp.Patterns.Diagnostics;
using PostSharp.Patterns.Diagnostics.Custom;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemClassification
{
    [EnableEvent("DORBEFEN_ItemClass")]
    class ItemClassificationEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// The flag starts set so the first resize event does not run Resize. ItemsToValidate
        /// starts empty, and OnValidateAfter only reacts to item UIDs in this list.
        /// </summary>
        public ItemClassificationEventHandler()
            : base()
        {
            isFormResizedForInitialization = true;
            ItemsToValidate = new List<string>();
        }
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Only the group-code link is handled here; presses on other items are left alone.
            if (itemEvent.ItemUID == "grpCodLnk")
            {
                try
                {
                    SAPbouiCOM.Form form = itemEvent.CurrentForm;
                    IItemClassification classification = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OICF) as IItemClassification;
                    (classification as UIUDOBean).LoadFromForm(form);
                    // With no group code there is nothing to open. The early return still passes
                    // through finally, so the press is cancelled anyway.
                    if (string.IsNullOrEmpty(classification.U_GrpCode))
                        return;
                    var GroupCode = this.GetGroupCode(classification.U_GrpCode);
                    if (string.IsNullOrEmpty(GroupCode))
                        return;

                    CylaLia.ProcessForce.API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_31", GroupCode, ObjectTypes.DORBEFEN_OIGC, false);
                }
                catch (Exception ex)
                {
                    ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    // Runs on every path, including errors and early returns, so SAP's default
                    // handling of the link press never proceeds.
                    SetBubbleEvent(false);
                }
            }
        }
        private string GetGroupCode(string grpCode)
        {
            // Looks up the group table code with an empty first argument and only the
            // classification's group code.
            return ItemDetails.GetItemClassificationGroupTableCode("", grpCode);
        }
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Reads the counter from whichever form is active rather than looking the form up by
            // FormUID.
            var form = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                // "Load" works as a counter of matrix loads to suppress: a value of 2 cancels the
                // next two loads and then lets later ones through. A missing or non-numeric value
                // throws, the exception is swallowed, and the load proceeds.
                int loadCount = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                if (loadCount > 0)
                {
                    SetBubbleEvent(false);
                    form.DataSources.UserDataSources.Item("Load").Value = (loadCount - 1).ToString();
                }
            }
            catch
            { }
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
                // Acts only when a listed item's value actually changed.
                if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
                {
                    var form = itemEvent.CurrentForm;
                    try
                    {

                        // Freezing stops the form redrawing during the round trip. The finally
                        // block unfreezes it even if loading fails.
                        form.Freeze(true);
                        // Reading the form into the document and writing it straight back
                        // refreshes the form with the values as the document holds them.
                        IItemClassification classification = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OICF) as IItemClassification;
                        (classification as UIUDOBean).LoadFromForm(form);
                        (classification as UIUDOBean).LoadToForm(form);
                    }
                    catch (Exception ex)
                    {
                        // Errors here are shown on the status bar instead of being rethrown.
                        ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);

                    }
                    finally {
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
                    // The default size comes from the form's XML under the current directory. If
                    // either value is 0, or reading throws, the resizer falls back to a height of
                    // 330 and a width of 520.
                    int defaultHeight = RectangleResizer.GetDefaultHeight(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ItemClassification\\DORBEFEN_ItemClassificationForm.xml", "DORBEFEN_ItemClass_");
                    int defaultWidth = RectangleResizer.GetDefaultWidth(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ItemClassification\\DORBEFEN_ItemClassificationForm.xml", "DORBEFEN_ItemClass_");
                    if (defaultHeight == 0 || defaultWidth == 0)
                    {
                        rectangleResizer = new RectangleResizer(330, 520);
                    }
                    else
                    { 
                        rectangleResizer = new RectangleResizer(defaultHeight, defaultWidth); 
                    }
                }
                catch (Exception) { this.rectangleResizer = new RectangleResizer(330, 520); }
                // Makes the resize event that follows the load skip re-layout.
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
                // The flag is cleared on every call. For example, after a load the first resize is
                // skipped and the second resizes "ClassRect".
                if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
                {
                    Form form = itemEvent.CurrentForm;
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
                var eventData = itemEvent.CFL_Event;
                // No selected objects, as when the list is cancelled, leaves the form unchanged.
                if (eventData.SelectedObjects == null) return;
                // Despite its name, this holds the choose-from-list UID, not a group code.
                String GroupCode = eventData.ChooseFromListUID;
                if (GroupCode == "CFL_1")
                {

                    SAPbouiCOM.Form form = itemEvent.CurrentForm;
                    IItemClassification classification = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OICF) as IItemClassification;
                    (classification as UIUDOBean).LoadFromForm(form);
                    // Takes U_GrpCode from row 0 only, so any further selected rows are ignored.
                    classification.U_GrpCode = eventData.SelectedObjects.GetValue("U_GrpCode", 0);
                    (classification as UIUDOBean).LoadToForm(form);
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
                // The handler takes events only from forms whose type is "DORBEFEN_ItemClass".
                return (itemEvent.FormTypeEx == "DORBEFEN_ItemClass");
            }
            catch(Exception ex)
            {
                throw;
            }
        }



        private void SwitchPanel(ref PItemEvent itemEvent)
        {
        }
    }
}
