/*
 * Handles SAP Business One UI events for the item classification form, acting only when
 * HandleEvent matches its form type. Pressing the group-code link loads the form into a
 * classification document and opens the master data form of the matching group. A choose-from-list
 * pick, or a change to a validated item, loads the form into the document and writes it back to
 * refresh the form. Form load reads the default rectangle size, and the resize flag set at
 * construction and at load makes the next resize skip resizing. A "Load" counter in the form's
 * user data sources cancels matrix loads while it stays positive.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using CylaLia.Core.Connection;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ItemClassification;
using CylaLia.ProcessForce.API.Items;
using CylaLia.ProcessForce.API.Tools.ItemUtils;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemClassification
{
    [EnableEvent("DORBEFEN_ItemClass")]
    internal class ItemClassificationEventHandler : ApplicationItemEvent
    {
        public ItemClassificationEventHandler()
        {
            // Starts true so the first resize event is skipped; OnFormResizeAfter clears it.
            isFormResizedForInitialization = true;
            // OnValidateAfter only refreshes the form for item UIDs present in this list.
            ItemsToValidate = new List<string>();
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "grpCodLnk")
            {
                try
                {
                    var form = itemEvent.CurrentForm;
                    // The document starts empty and is filled from the form, so U_GrpCode reflects
                    // what is currently on screen.
                    var doc = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.ItemClassification) as IItemClassification;
                    (doc as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                    // An early return still runs the finally block, so the link press is cancelled
                    // even when there is nothing to open.
                    if (string.IsNullOrEmpty(doc.U_GrpCode))
                    {
                        return;
                    }

                    // Turns the entered group code into the code of the matching group table row,
                    // which is the key passed to the form opener.
                    var groupCode = GetGroupCode(doc.U_GrpCode);
                    if (string.IsNullOrEmpty(groupCode))
                    {
                        return;
                    }

                    FormOpener.OpenMasterDataForm("DORBEFEN_31", groupCode, CylaLia.ProcessForce.API.Core.ObjectTypes.ItemClassificationGroup, false);
                }
                catch (Exception ex)
                {
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    // Runs on every path, including early returns and caught errors, so the
                    // default link behaviour never proceeds.
                    SetBubbleEvent(false);
                }
            }
        }

        private string GetGroupCode(string grpCode)
        {
            return ItemDetails.GetItemClassificationGroupTableCode(string.Empty, grpCode);
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Uses the application's active form rather than the form carried by the event.
            var form = ConnectionHolder.Application.Forms.ActiveForm;
            // Any failure, such as a missing "Load" data source or a non-numeric value, is
            // swallowed and the load goes ahead.
            try
            {
                // "Load" counts loads still to suppress: a value of "2" cancels the next load and
                // stores "1", that one cancels another and stores "0", and the load after that
                // proceeds.
                var loads = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                if (loads > 0)
                {
                    SetBubbleEvent(false);
                    form.DataSources.UserDataSources.Item("Load").Value = (loads - 1).ToString();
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
                var form = itemEvent.CurrentForm;
                try
                {
                    // Freezing stops the form redrawing while the document is read and written
                    // back.
                    form.Freeze(true);
                    var doc = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.ItemClassification) as IItemClassification;
                    (doc as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                    (doc as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);
                }
                catch (Exception ex)
                {
                    ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                }
                finally
                {
                    // Unfreezing in finally keeps the form from staying frozen after an error.
                    form.Freeze(false);
                }
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Both dimensions come from the form XML under the current working directory; a
                // zero for either, or any exception, falls back to 330 by 520.
                var height = RectangleResizer.GetDefaultHeight(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ItemClassification\\DORBEFEN_ItemClassificationForm.xml", "DORBEFEN_ItemClass_");
                var width = RectangleResizer.GetDefaultWidth(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ItemClassification\\DORBEFEN_ItemClassificationForm.xml", "DORBEFEN_ItemClass_");
                if (height == 0 || width == 0)
                {
                    rectangleResizer = new RectangleResizer(330, 520);
                }
                else
                {
                    rectangleResizer = new RectangleResizer(height, width);
                }
            }
            catch (Exception)
            {
                rectangleResizer = new RectangleResizer(330, 520);
            }
            // Marks the resize caused by loading so OnFormResizeAfter skips it.
            isFormResizedForInitialization = true;
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Only after-action resizes act, and not the first one following construction or load.
            if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
            {
                var form = itemEvent.CurrentForm;
                rectangleResizer.Resize(form, "ClassRect");
            }

            // Cleared on every call, including before-action events, so only one resize is ever
            // skipped.
            isFormResizedForInitialization = false;
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var choseFromListEvent = itemEvent.CFL_Event;
            // A cancelled choose-from-list returns no selection.
            if (choseFromListEvent.SelectedObjects == null)
            {
                return;
            }

            if (choseFromListEvent.ChooseFromListUID == "CFL_1")
            {
                var form = itemEvent.CurrentForm;
                var doc = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.ItemClassification) as IItemClassification;
                (doc as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                // Takes U_GrpCode from the first selected row only, then writes the updated
                // document back to the form.
                doc.U_GrpCode = choseFromListEvent.SelectedObjects.GetValue("U_GrpCode", 0);
                (doc as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);
            }
        }


        private void SwitchPanel(ref PItemEvent itemEvent)
        {
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // This handler only acts on forms of type "DORBEFEN_ItemClass".
            return itemEvent.FormTypeEx == "DORBEFEN_ItemClass";
        }
    }
}
