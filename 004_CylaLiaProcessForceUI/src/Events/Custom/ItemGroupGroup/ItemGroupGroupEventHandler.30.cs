/*
 * Handles SAP Business One item events for the form type "DORBEFEN_ItemGrpGrp". A "Load" counter
 * in the form's user data sources lets a set number of matrix loads be cancelled. Changes to
 * listed items are pushed through a new item-group-group document and written back to the form. On
 * form load, a resizer is built from the form XML's default size; later resizes stretch the "Rect"
 * item. The resizer must be created in OnFormLoadAfter before OnFormResizeAfter uses it, and a
 * shared flag skips the first resize after initialization.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events.Attributes;
using CylaLia.ProcessForce.UI.Events.Code.ItemGroupGroup;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemGroupGroup;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.Connection;
using CylaLia.Core;
using SAPbouiCOM;
using CylaLia.Core.UI.Forms.Bars;
using CylaLia.ProcessForce.Gantt.Events;
using CylaLia.Core.ChooseFromList;
using System.Linq;
using CylaLia.ProcessForce.API.Documents.MachineGroup;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemGroupGroup
{
    [EnableEvent("DORBEFEN_ItemGrpGrp")]

    class ItemGroupGroupEventHandler : ApplicationItemEvent
    {
        public ItemGroupGroupEventHandler()
        {
            isFormResizedForInitialization = true;
            // Starts empty, and OnValidateAfter acts only on item IDs in this list.
            ItemsToValidate = new List<string>();
        }
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            try
            {
                // A missing or non-numeric "Load" value counts as 0, so the load goes ahead.
                var currentLoad = 0;
                try
                {
                    currentLoad = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                }
                catch
                {
                    currentLoad = 0;
                }
                // Each positive count cancels one load and lowers the count. Starting at "2", two
                // loads are cancelled and the third runs.
                if (currentLoad > 0)
                {
                    SetBubbleEvent(false);
                    form.DataSources.UserDataSources.Item("Load").Value = (currentLoad - 1).ToString();
                }
            }
            catch
            {
                // Any other failure, such as a missing data source, is ignored, and the load is
                // not cancelled.
                return;
            }
        }
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SwitchPanel(ref itemEvent);
        }
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
            {
                Form form = itemEvent.CurrentForm;
                try
                {
                    // Freezing stops redraws during the round trip, and the finally block
                    // unfreezes the form even when the load fails.
                    form.Freeze(true);
                    // The form's values are read into a new document and written straight back, so
                    // the form shows what the document holds.
                    IItemGroupGroup doc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.itgItemGroupGroup) as IItemGroupGroup;
                    (doc as UIUDOBean).LoadFromForm(form);
                    (doc as UIUDOBean).LoadToForm(form);
                }
                catch (Exception ex)
                {
                    // Failures appear only as a short error on the status bar.
                    CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                }
                finally
                {
                    form.Freeze(false);
                }
            }


        }
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var defaultHeight = RectangleResizer.GetDefaultHeight(Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemGroupGroup\DORBEFEN_ItemGroupGroupForm.xml", @"DORBEFEN_ItemGrpGrp_");
                var defaultWidth = RectangleResizer.GetDefaultWidth(Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemGroupGroup\DORBEFEN_ItemGroupGroupForm.xml", @"DORBEFEN_ItemGrpGrp_");
                // A zero height or width means no usable defaults were read, so the fixed 330 by
                // 520 size is used, as after an exception.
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
            // Makes OnFormResizeAfter skip the resize that follows loading.
            isFormResizedForInitialization = true;
        }
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Only after-action resizes that are not the first after initialization stretch
            // "Rect".
            if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
            {
                Form form = itemEvent.CurrentForm;
                rectangleResizer.Resize(form, new[] { "Rect" });
            }
            // Cleared on every call, so each later resize is handled.
            isFormResizedForInitialization = false;
        }
        public override void OnFormKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
        private void SwitchPanel(ref PItemEvent itemEvent)
        {
        }
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_ItemGrpGrp";
        }
        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
