/*
 * Handles SAP Business One item events for forms of type "DORBEFEN_ItemPhGrp". It suppresses
 * matrix loads while a "Load" counter on the form is positive. When a listed item changes, it
 * passes the form's data through an item phrase group document and back. It also resizes the
 * "oprRect" item using sizes read from the form's XML definition. The
 * isFormResizedForInitialization flag is set at construction and after form load, so the next
 * resize event is skipped and then the flag is cleared.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemPhraseGroup;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;
using System;
using System.Collections.Generic;

using CylaLia.Core.Connection;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPhrasesGroup
{
    [EnableEvent("DORBEFEN_ItemPhGrp")]
    class ItemPhrasesGroupEventHandler : ApplicationItemEvent
    {
        public ItemPhrasesGroupEventHandler() : base()
        {
            isFormResizedForInitialization = true;
            ItemsToValidate = new List<string>();
        }
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form form = itemEvent.CurrentForm;
            try
            {
                int ProcessedLine;
                // The "Load" user data source is a countdown of matrix loads to block; a
                // non-numeric value throws, is swallowed, and the event passes through.
                ProcessedLine = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);

                // With "Load" at 2, this load is cancelled and the counter becomes 1; the next
                // load is cancelled and it becomes 0; after that, loads proceed.
                if (ProcessedLine > 0)
                {
                    SetBubbleEvent(false);
                    form.DataSources.UserDataSources.Item("Load").Value = (ProcessedLine - 1).ToString();
                }
            }
            catch
            {

            }
        }
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            switch (itemEvent.EventType)
            {
                case BoEventTypes.et_ITEM_PRESSED:
                    SwitchPanel(ref itemEvent);
                    break;

            }
        }
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Runs only for items registered in ItemsToValidate, and only when their value
            // actually changed.
            if (itemEvent.ItemChanged && (ItemsToValidate.Contains(itemEvent.ItemUID)))
            {
                SAPbouiCOM.Form form = itemEvent.CurrentForm;
                try
                {
                    // Freezing stops the form from repainting while fields are rewritten; the
                    // finally block unfreezes it even if loading fails.
                    form.Freeze(true);
                    // The document is created with an empty key, filled from the form's current
                    // values, then written back, so the form shows whatever the document derives
                    // from those values.
                    IItemPhraseGroup oPhrase = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PF_ItemPhraseGroup) as IItemPhraseGroup;
                    (oPhrase as UIUDOBean).LoadFromForm(form);
                    (oPhrase as UIUDOBean).LoadToForm(form);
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
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                int height = RectangleResizer.GetDefaultHeight(System.Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemPhrasesGroup\DORBEFEN_ItemPhrasesForm.xml", "DORBEFEN_ItemPhGrp_");
                int width = RectangleResizer.GetDefaultWidth(System.Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemPhrasesGroup\DORBEFEN_ItemPhrasesForm.xml", "DORBEFEN_ItemPhGrp_");
                // A zero from either read, or any exception below, falls back to 330 and 520 in
                // the same (height, width) argument order.
                if (height == 0 || width == 0)
                    rectangleResizer = new RectangleResizer(330, 520);
                else
                    rectangleResizer = new RectangleResizer(height, width);
            }
            catch (Exception)
            {
                rectangleResizer = new RectangleResizer(330, 520);
            }

            isFormResizedForInitialization = true;
        }
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (!itemEvent.BeforeAction)
            {
                // Skips resizing while the flag is set, so the first resize after load keeps the
                // default layout.
                if (!isFormResizedForInitialization)
                {
                    var oForm = itemEvent.CurrentForm;
                    rectangleResizer.Resize(oForm, new string[] { "oprRect" });
                }
            }
            // Cleared on every call, including before-action ones, so only one resize is ever
            // skipped.
            isFormResizedForInitialization = false;
        }
        private void SwitchPanel(ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {

        }
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Only forms of type "DORBEFEN_ItemPhGrp" are handled by this class.
            System.Boolean BubbleEvent = (itemEvent.FormTypeEx == "DORBEFEN_ItemPhGrp");
            // Returns true only for the matching form type.
            return BubbleEvent;
        }
        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
