/*
 * Handles UI events for the item classification group form. It sizes the form from defaults read
 * from the form's XML definition and suppresses a counted number of matrix-load events. After a
 * change to an item listed in ItemsToValidate, it reloads the form through the ProcessForce
 * document object. The isFormResizedForInitialization flag, set by the constructor and by
 * OnFormLoadAfter, makes OnFormResizeAfter skip the first resize after either, and
 * rectangleResizer must be set in OnFormLoadAfter before a later resize uses it.
 */
using System;
using System.Collections.Generic;

using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;

using NLog;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemClassificationGroup
{
    /// <summary>
    /// Registers this handler for the "DORBEFEN_ItemClasGrp" form type; HandleEvent checks the same
    /// string, so the two must be kept in step.
    /// </summary>
    [EnableEvent("DORBEFEN_ItemClasGrp")]
    class ItemClassificationGroupEventHandler : ApplicationItemEvent
    {
        public ItemClassificationGroupEventHandler()
        {
            isFormResizedForInitialization = true;

            ItemsToValidate = new List<string>();
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var form= itemEvent.CurrentForm;

            try {
                // A numeric "Load" user data source acts as a countdown: with "2", the next two
                // matrix loads are kept from bubbling while it drops to "1", then "0". A missing
                // or non-numeric value is swallowed, so the event bubbles normally.
                var load = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                if (load > 0)
                {
                    SetBubbleEvent(false);
                    form.DataSources.UserDataSources.Item("Load").Value = Convert.ToString(load - 1);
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
            // Only changed items whose UID is in ItemsToValidate trigger the reload.
            if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
            {
                var form = itemEvent.CurrentForm;
                try
                {
                    // Freezing stops redraws during the reload, and the finally block unfreezes
                    // the form even when loading fails.
                    form.Freeze(true);
                    CylaLia.ProcessForce.API.Documents.ItemClassificationGroup.IItemClassificationGroup itemClassificationGroupForm = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ItemClassificationGroup) as CylaLia.ProcessForce.API.Documents.ItemClassificationGroup.IItemClassificationGroup;
                    (itemClassificationGroupForm as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                    (itemClassificationGroupForm as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);
                }
                catch (Exception ex)
                {
                    CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(ex.Message, SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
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
                int height = Helpers.RectangleResizer.GetDefaultHeight(System.Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ItemClassificationGroup\\DORBEFEN_ItemClassificationGroupForm.xml", "DORBEFEN_ItemClasGrp_");
                int width = Helpers.RectangleResizer.GetDefaultWidth(System.Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ItemClassificationGroup\\DORBEFEN_ItemClassificationGroupForm.xml", "DORBEFEN_ItemClasGrp_");
                // A zero height or width from the XML, or any exception while reading it, falls
                // back to 330 by 520.
                if (height == 0 || width == 0)
                    rectangleResizer = new Helpers.RectangleResizer(330, 520);
                else
                    rectangleResizer = new Helpers.RectangleResizer(height, width);
            }
            catch (Exception)
            {
                rectangleResizer = new Helpers.RectangleResizer(330, 520);
            }
            // Setting the flag makes the first resize after load skip resizing.
            isFormResizedForInitialization = true;
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // The flag is cleared after every call, so only one resize is skipped per set.
            if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
            {
                var form = itemEvent.CurrentForm;
                rectangleResizer.Resize(form, new string[] { });

            }
            isFormResizedForInitialization = false;
        }

        private void SwitchPanel(ref PItemEvent itemEvent)
        {
          
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Must match the EnableEvent string on the class.
            var result = itemEvent.FormTypeEx == "DORBEFEN_ItemClasGrp";
            return result;
        }
    }
}
