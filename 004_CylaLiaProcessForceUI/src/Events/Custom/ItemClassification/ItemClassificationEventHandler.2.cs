/*
 * Handles UI events for the item classification form. The "grpCodLnk" button opens the linked
 * inventory group form, and validating an item in ItemsToValidate passes the form through a
 * classification document and back. Choosing from "CFL_1" copies the picked group code onto the
 * form, and resize events rescale the "ClassRect" rectangle. Two fields are shared:
 * isFormResizedForInitialization, set at construction and on form load and cleared by the first
 * resize, and rectangleResizer, which OnFormLoadAfter must create before a resize can use it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Documents.ItemClassification;
using CylaLia.ProcessForce.API.UI;
using SAPbouiCOM;
using BoEventTypes = SAPbouiCOM.BoEventTypes;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Tools.ItemUtils;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.Core.Connection;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemClassification
{
    [EnableEvent("DORBEFEN_ItemClass")]
    internal class ItemClassificationEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// The flag starts set so the first resize is skipped. ItemsToValidate starts empty, so
        /// OnValidateAfter acts only on item UIDs added to it.
        /// </summary>
        public ItemClassificationEventHandler()
        {
            isFormResizedForInitialization = true;
            ItemsToValidate = new List<string>();
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "grpCodLnk")
            {
                Form oForm;
                IItemClassification ric;
                string groupCode;
                try
                {
                    oForm = itemEvent.CurrentForm;
                    // The group code is read from the form by loading a new classification
                    // document from it, not from the item directly.
                    ric = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_ItemClassification) as IItemClassification;
                    (ric as API.Core.UIUDOBean).LoadFromForm(oForm);
                    if (!string.IsNullOrEmpty(ric.U_GrpCode))
                    {
                        groupCode = GetGroupCode(ric.U_GrpCode);
                        // An empty lookup result opens nothing, but the finally block still
                        // cancels the event.
                        if (string.IsNullOrEmpty(groupCode)) return;
                        FormOpener.OpenMasterDataForm("DORBEFEN_31", groupCode, API.Core.ObjectTypes.DORBEFEN_InventoryGroup, false);
                    }
                }
                catch (Exception ex)
                {
                    Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    // The default link action is cancelled for this button every time, even after
                    // an error, so only this handler opens a form.
                    SetBubbleEvent(false);
                }
            }
        }
        private string GetGroupCode(string grpCode)
        {
            // The group table code is looked up through ItemDetails with an empty first argument.
            return ItemDetails.GetItemClassificationGroupTableCode("", grpCode);
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Uses the application's active form rather than itemEvent.CurrentForm.
            Form oForm = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                // The "Load" user data source works as a countdown. While it is above zero, each
                // matrix load is cancelled and the counter drops by one. With Load = 2, two loads
                // are cancelled and later ones proceed. A failed lookup or parse leaves the load
                // uncancelled.
                int load = Convert.ToInt32(oForm.DataSources.UserDataSources.Item("Load").Value);
                if(load > 0)
                {
                    SetBubbleEvent(false);
                    oForm.DataSources.UserDataSources.Item("Load").Value = (load - 1).ToString();
                }
            }
            catch { }
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SwitchPanel(ref itemEvent);
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
            {
                Form oForm = itemEvent.CurrentForm;
                try
                {
                    // The form stays frozen during the round trip, and the finally block unfreezes
                    // it even on error.
                    oForm.Freeze(true);
                    var doc = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_ItemClassification) as IItemClassification;
                    (doc as API.Core.UIUDOBean).LoadFromForm(oForm);
                    (doc as API.Core.UIUDOBean).LoadToForm(oForm);

                }
                catch (Exception ex)
                {
                    // Errors go to the status bar briefly instead of through the exception
                    // handler.
                    ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                }
                finally
                {
                    oForm.Freeze(false);
                }
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Default size is read from the form XML under the working directory. A zero
                // height or width, or any exception, falls back to 330 height by 520 width.
                int defaultHeight = Helpers.RectangleResizer.GetDefaultHeight(Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemClassification\DORBEFEN_ItemClassificationForm.xml", "DORBEFEN_ItemClass_");
                int defaultWidth = Helpers.RectangleResizer.GetDefaultWidth(Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemClassification\DORBEFEN_ItemClassificationForm.xml", "DORBEFEN_ItemClass_");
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
            // Setting the flag again makes the resize that follows loading skip rescaling.
            isFormResizedForInitialization = true;

        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Rescales only after the action and only when the flag is clear. The flag is cleared
            // on every resize, so after load the first resize is skipped and the second rescales.
            if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
            {
                var form = itemEvent.CurrentForm;
                rectangleResizer.Resize(form, new string[] { "ClassRect"});
            }
            isFormResizedForInitialization = false;
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var oCFLEvent = itemEvent.CFL_Event;
            if (oCFLEvent.SelectedObjects != null)
            {
                // Only choose-from-list "CFL_1" with a non-null selection is handled.
                if (oCFLEvent.ChooseFromListUID == "CFL_1")
                {
                    var oForm = itemEvent.CurrentForm;
                    IItemClassification ItemClass = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_ItemClassification);
                    (ItemClass as API.Core.UIUDOBean).LoadFromForm(oForm);
                    // Takes U_GrpCode from row 0, the first selected record; other selected rows
                    // are not used.
                    ItemClass.U_GrpCode = oCFLEvent.SelectedObjects.GetValue("U_GrpCode",0);
                    (ItemClass as API.Core.UIUDOBean).LoadToForm(oForm);
                }
            }
        }

        private void SwitchPanel(ref PItemEvent itemEvent)
        {
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Handles events only for forms of type "DORBEFEN_ItemClass".
            return itemEvent.FormTypeEx == "DORBEFEN_ItemClass";
        }
    }
}
