/*
 * Handles SAP Business One item events for forms of type DORBEFEN_ItemGrpGrp, selected by the
 * EnableEvent attribute and checked again in HandleEvent. When a tracked item changes, the form is
 * read into an item-group-group UDO document and written back. On form load, a resizer is built
 * from the form's XML layout, and later resizes reposition the "Rect" items. The constructor, load
 * and resize handlers share a flag that skips the first resize after initialization.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemGroupGroup;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemGroupGroup
{
    [EnableEvent("DORBEFEN_ItemGrpGrp")]
    internal class ItemGroupGroupEventHandler : ApplicationItemEvent
    {
        public ItemGroupGroupEventHandler()
        {
            isFormResizedForInitialization = true;
            ItemsToValidate = new System.Collections.Generic.List<String>();
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;

            try
            {
                // The "Load" user data source acts as a countdown: while it is positive, each
                // matrix load is cancelled and the count drops by one, so 2 cancels the next two
                // loads. A missing source or non-numeric value is swallowed and the load goes
                // ahead.
                int counter = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                if (counter > 0)
                {
                    SetBubbleEvent(false);
                    form.DataSources.UserDataSources.Item("Load").Value =  (counter - 1).ToString();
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
            // Runs only when the value really changed and the item's UID is listed in
            // ItemsToValidate.
            if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
            {
                Form form = itemEvent.CurrentForm;
                try
                {
                    // Freezing stops redraws while the form is read and rewritten, and the finally
                    // block unfreezes it even after an error.
                    form.Freeze(true);

                    // The document is created with an empty key and filled entirely from the
                    // current form contents.
                    var udoDocument = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ITEMGROUPGROUP) as IItemGroupGroup;
                    ((object)udoDocument as UIUDOBean).LoadFromForm(form);
                    ((object)udoDocument as UIUDOBean).LoadToForm(form);
                }
                catch (Exception exc)
                {
                    // Failures reach the user as a short status-bar error instead of propagating
                    // out of the event.
                    CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(exc.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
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
                var height = RectangleResizer.GetDefaultHeight(Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemGroupGroup\DORBEFEN_ItemGroupGroupForm.xml", @"DORBEFEN_ItemGrpGrp_");
                var width = RectangleResizer.GetDefaultWidth(Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemGroupGroup\DORBEFEN_ItemGroupGroupForm.xml", @"DORBEFEN_ItemGrpGrp_");

                // A zero height or width from the layout lookup, like any exception, falls back to
                // 330 by 520.
                if (height == 0 || width == 0)
                {
                    rectangleResizer = new RectangleResizer(330, 520); // default ItemGroupGroup form size.
                }
                else
                {
                    rectangleResizer = new RectangleResizer(height, width);
                }
            }
            catch (Exception)
            {
                rectangleResizer = new RectangleResizer(330, 520); // default ItemGroupGroup form size.
            }
            // The resize event that follows loading is then consumed without rescaling.
            isFormResizedForInitialization = true;
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Resizing happens only in the after-action phase and only when the flag is not set.
            // The flag is cleared unconditionally, so every later resize is applied.
            if (!itemEvent.BeforeAction)
            {
                if (!isFormResizedForInitialization)
                {
                    Form form = itemEvent.CurrentForm;
                    rectangleResizer.Resize(form, new[] { @"Rect" });
                }
            }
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
