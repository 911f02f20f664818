/*
 * Handles SAP Business One item events for one form type. Matrix loads are cancelled while the
 * form's "Load" counter is positive. A change to a listed item pushes the form's values through
 * the item phrase group document and back onto the form. The "oprRect" rectangle is resized with
 * the form. OnFormLoadAfter builds the resizer and sets a flag, and OnFormResizeAfter uses that
 * flag to skip the first resize after load.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.SapEvents;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using CylaLia.Core.Connection;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPhrasesGroup
{
    [EnableEvent("DORBEFEN_ItemPhGrp")]
    internal class ItemPhrasesGroupEventHandler : ApplicationItemEvent
    {
        public ItemPhrasesGroupEventHandler()
        {
            isFormResizedForInitialization = true;
            ItemsToValidate = new List<string>();
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            try
            {
                // Each load cancelled here lowers the counter by one, so a value of 2 blocks the
                // next two matrix loads. A missing or non-numeric value is swallowed and the load
                // proceeds.
                var load = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                if ( load > 0 )
                {
                    SetBubbleEvent(false);
                    form.DataSources.UserDataSources.Item("Load").Value = (load - 1).ToString();
                }
            }
            catch ( Exception ) { }
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SwitchPanel(ref itemEvent);
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Only items named in ItemsToValidate whose value actually changed trigger the reload.
            if ( itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID) )
            {
                var form = itemEvent.CurrentForm;
                try
                {
                    // Freezing holds redraws while data is read and rewritten; the finally block
                    // unfreezes even when the document call fails.
                    form.Freeze(true);
                    var grp = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.otItemPhraseGroup) as API.Documents.ItemPhraseGroup.IItemPhraseGroup;
                    (grp as API.Core.UIUDOBean).LoadFromForm(form);
                    (grp as API.Core.UIUDOBean).LoadToForm(form);
                }
                catch (Exception exc)
                {
                    // Failures go to the status bar instead of propagating out of the event.
                    ConnectionHolder.Application.StatusBar.SetText(exc.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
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
                var defaultHeight = RectangleResizer.GetDefaultHeight(System.Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemPhrasesGroup\DORBEFEN_ItemPhrasesForm.xml", "DORBEFEN_ItemPhGrp_");
                var defaultWidth = RectangleResizer.GetDefaultWidth(System.Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemPhrasesGroup\DORBEFEN_ItemPhrasesForm.xml", "DORBEFEN_ItemPhGrp_");
                // Zero from either reader means no usable size was found in the XML, so the 330 by
                // 520 default is used.
                if ( defaultHeight == 0 || defaultWidth == 0 )
                    rectangleResizer = new RectangleResizer(330, 520);
                else
                    rectangleResizer = new RectangleResizer(defaultHeight, defaultWidth);
            }
            catch ( Exception )
            {
                rectangleResizer = new RectangleResizer(330, 520);
            }
            isFormResizedForInitialization = true;
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Before-action events and the first resize after initialization are skipped.
            if ( !itemEvent.BeforeAction && !isFormResizedForInitialization )
            {
                var form = itemEvent.CurrentForm;
                rectangleResizer.Resize(form, new string[] { "oprRect" });
            }
            // The flag is cleared on every call, so only one resize is ever skipped per load.
            isFormResizedForInitialization = false;
        }

        private void SwitchPanel(ref PItemEvent itemEvent)
        {
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Limits this handler to forms whose FormTypeEx matches exactly.
            return (itemEvent.FormTypeEx == "DORBEFEN_ItemPhGrp");
        }

        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
