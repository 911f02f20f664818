/*
 * Handles SAP Business One UI events for the form type "DORBEFEN_ItemGrpGrp". While a "Load"
 * counter on the form is positive, matrix loads are suppressed. When a listed item changes, the
 * form is refreshed through an item group group document, and resizing stretches the "Rect" item.
 * OnFormLoadAfter builds the resizer from the form XML's default size. It and the constructor set
 * a flag so that the next resize call is skipped.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemGroupGroup;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;
using System.Collections.Generic;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Connection;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemGroupGroup
{
    [EnableEvent("DORBEFEN_ItemGrpGrp")]
    class ItemGroupGroupEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        public ItemGroupGroupEventHandler()
        {
            isFormResizedForInitialization = true;
            ItemsToValidate=new List<string>();
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            try
            {
                // Each positive "Load" value cancels one matrix load and counts down by one, so a
                // value of 2 blocks two loads and lets the third through. A missing source or a
                // non-numeric value is swallowed, and the load proceeds.
                var load = System.Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                if (load > 0)
                {
                    base.SetBubbleEvent(false);
                    form.DataSources.UserDataSources.Item("Load").Value = (load-1).ToString();
                }
            }
            catch
            {
                
            }
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SwitchPanel(ref itemEvent);
        }
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Only changed items named in ItemsToValidate are refreshed; the constructor starts
            // that list empty.
            if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
            {
                var form = itemEvent.CurrentForm;
                try
                {
                    // Values round-trip from the form into the document and back. The form stays
                    // frozen meanwhile, and the finally block unfreezes it even when an error is
                    // shown in the status bar.
                    form.Freeze(true);
                    var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemGroupGroup) as IItemGroupGroup;
                    (udo as UIUDOBean).LoadFromForm(form);
                    (udo as UIUDOBean).LoadToForm(form);
                }
                catch (System.Exception ex)
                {
                    ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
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
                var height =
                    CylaLia.ProcessForce.UI.Events.Helpers.RectangleResizer.GetDefaultHeight(System.Environment.CurrentDirectory +
                        @"\UI\Forms\Custom\ItemGroupGroup\DORBEFEN_ItemGroupGroupForm.xml", "DORBEFEN_ItemGrpGrp_");
                var width = CylaLia.ProcessForce.UI.Events.Helpers.RectangleResizer.GetDefaultWidth(System.Environment.CurrentDirectory +
                        @"\UI\Forms\Custom\ItemGroupGroup\DORBEFEN_ItemGroupGroupForm.xml", "DORBEFEN_ItemGrpGrp_");
                // If either default dimension comes back as zero, the resizer falls back to 330 by
                // 520. Any exception, such as an unreadable XML file, gets the same fallback.
                if (height == 0 || width == 0)
                    rectangleResizer = new CylaLia.ProcessForce.UI.Events.Helpers.RectangleResizer(330, 520);
                else
                    rectangleResizer = new RectangleResizer(height, width);
            }
            catch (System.Exception)
            {
                rectangleResizer = new RectangleResizer(330, 520);
            }
            isFormResizedForInitialization = true;
        }
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // No resize happens on before-action events or while the initialization flag is set.
            // The flag is cleared on every call, whatever the value of BeforeAction.
            if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
            {
                Form form = itemEvent.CurrentForm;
                rectangleResizer.Resize(form, new string[] { "Rect" });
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
            // Only an exact FormTypeEx match is handled.
            return itemEvent.FormTypeEx == "DORBEFEN_ItemGrpGrp";
        }

        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
