/*
 * Handles SAP Business One UI events for forms of type "DORBEFEN_ItemGrpGrp". It holds back matrix
 * loads while a "Load" counter on the form is positive, and it round-trips the item group group
 * document through the form when a listed item is validated. It also sizes the "Rect" item from
 * default dimensions read at form load. A flag set at construction and at form load makes the
 * first resize event afterwards skip resizing.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Attributes;
using SAPbouiCOM;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemGroupGroup
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_ItemGrpGrp")]
    class ItemGroupGroupEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        public ItemGroupGroupEventHandler()
        {
            // Starts true so the first resize event is skipped. ItemsToValidate starts empty, so
            // validation does nothing until UIDs are added.
            isFormResizedForInitialization = true;
            ItemsToValidate = new List<string>();
        }


        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            int loadValue = 0;
            try
            {
                // A missing or non-numeric "Load" value throws, is swallowed, and lets the load
                // proceed. With "2", two loads are stopped (the counter goes 2→1→0) and the third
                // runs.
                loadValue = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                if (loadValue > 0)
                {
                    SetBubbleEvent(false);
                    form.DataSources.UserDataSources.Item("Load").Value = (loadValue - 1).ToString();
                }
            }
            catch
            {
            }
        }

        public override void OnItemPressedAfter(String FormUID, ref PItemEvent itemEvent)
        {
            SwitchPanel(ref itemEvent);
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Acts only on changed items whose UID is in ItemsToValidate.
            if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
            {
                Form form = itemEvent.CurrentForm;
                try
                {
                    // Freezing stops the form redrawing during the round trip; the finally block
                    // unfreezes it even when loading fails.
                    form.Freeze(true);
                    // Creates an empty document, fills it from the form and writes it back to the
                    // same form. Errors go to the status bar as short messages.
                    API.Documents.ItemGroupGroup.IItemGroupGroup bo = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ItemGroupGroup) as API.Documents.ItemGroupGroup.IItemGroupGroup;
                    (bo as API.Core.UIUDOBean).LoadFromForm(form);
                    (bo as API.Core.UIUDOBean).LoadToForm(form);

                }
                catch (Exception ex)
                {
                    ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
        }

        public override void OnFormLoadAfter(String FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                int height = Helpers.RectangleResizer.GetDefaultHeight(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ItemGroupGroup\\DORBEFEN_ItemGroupGroupForm.xml", "DORBEFEN_ItemGrpGrp_");
                int width = Helpers.RectangleResizer.GetDefaultWidth(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ItemGroupGroup\\DORBEFEN_ItemGroupGroupForm.xml", "DORBEFEN_ItemGrpGrp_");

                // If either default dimension is 0, both fall back to 330 high by 520 wide. The
                // catch uses the same fallback.
                if (height == 0 || width == 0)
                    rectangleResizer = new Helpers.RectangleResizer(330, 520);
                else
                    rectangleResizer = new Helpers.RectangleResizer(height, width);
            }
            catch (Exception)
            {
                rectangleResizer = new Helpers.RectangleResizer(330, 520);
            }

            isFormResizedForInitialization = true;
        }

        public override void OnFormResizeAfter(String FormUID, ref PItemEvent itemEvent)
        {
            // Only after-action events resize, and only once the initialization flag is clear.
            if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
            {
                Form form = itemEvent.CurrentForm;
                rectangleResizer.Resize(form, new string[] { "Rect"});
            }

            // Cleared on every resize event, before or after action. The first one after load or
            // construction therefore only clears the flag.
            isFormResizedForInitialization = false;
        }

        public override void OnFormKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        private void SwitchPanel(ref PItemEvent itemEvent)
        {

        }

        #region Initialize
        /// <summary>
        /// Only events whose FormTypeEx is "DORBEFEN_ItemGrpGrp" are handled here.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return (itemEvent.FormTypeEx == "DORBEFEN_ItemGrpGrp");
        }

        public override void OnEveryEvent(String FormUID, ref PItemEvent itemEvent)
        {
        }
        #endregion

    }
}
