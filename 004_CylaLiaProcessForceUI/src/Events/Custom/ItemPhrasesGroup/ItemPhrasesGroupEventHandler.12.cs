/*
 * Handles item events for forms of type "DORBEFEN_ItemPhGrp". It holds back matrix loads while the
 * form's "Load" counter is above zero, and reloads the form through an item phrase group document
 * when a listed item changes. On form load it builds a resizer from the form XML's default size.
 * Later resizes use that resizer to lay out "oprRect". The isFormResizedForInitialization flag
 * makes the first resize after construction or load get skipped.
 */
using System;
using System.Collections.Generic;
using SAPbouiCOM;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ItemPhraseGroup;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Movement;
using CylaLia.Core.UI.Navigation;
using CylaLia.ProcessForce.UI.Forms;
using CylaLia.Core.UI.Events.Menu;
using CylaLia.ProcessForce.UI.Translations;
using CylaLia.Core.UI.Controls;
using CylaLia.Core.UI.SAP;
using CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPhrasesGroup
{
    [EnableEvent("DORBEFEN_ItemPhGrp")]
    class ItemPhrasesGroupEventHandler : ApplicationItemEvent
    {
        public ItemPhrasesGroupEventHandler()
        {
            // Starts true so the first resize event does not run the resizer.
            isFormResizedForInitialization = true;
            ItemsToValidate = new List<string>();
        }
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form oForm = itemEvent.CurrentForm;
            try
            {
                // Counter example: "2" blocks this load and stores "1", the next load stores "0",
                // and the third load goes through. If the value is not numeric or the data source
                // is missing, the exception is swallowed and the load proceeds.
                int load = Convert.ToInt32(oForm.DataSources.UserDataSources.Item("Load").Value);
                if (load > 0)
                {
                    SetBubbleEvent(false);
                    oForm.DataSources.UserDataSources.Item("Load").Value = (load - 1)
                        .ToString();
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
            // Only items whose UIDs are in ItemsToValidate are handled, and only when their value
            // actually changed.
            if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
            {
                Form oForm = itemEvent.CurrentForm;
                try
                {
                    // Freezing stops redraws during the reload, and the finally block always
                    // unfreezes, even after an error.
                    oForm.Freeze(true);
                    // The form is read into a new document, and the document is then written back,
                    // so the form shows the document's state. Errors appear on the status bar as
                    // short messages.
                    IItemPhraseGroup document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemPhraseGroup) as IItemPhraseGroup;
                    (document as UIUDOBean).LoadFromForm(oForm);
                    (document as UIUDOBean).LoadToForm(oForm);
                }
                catch (Exception Err)
                {
                    ConnectionHolder.Application.StatusBar.SetText(Err.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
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
                int minHeight = RectangleResizer.GetDefaultHeight(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ItemPhrasesGroup\\DORBEFEN_ItemPhrasesForm.xml", "DORBEFEN_ItemPhGrp_");
                int minWidth = RectangleResizer.GetDefaultWidth(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ItemPhrasesGroup\\DORBEFEN_ItemPhrasesForm.xml", "DORBEFEN_ItemPhGrp_");
                // If either default is zero, the fixed 330 height by 520 width is used instead,
                // which is also the fallback when reading the XML fails.
                if (minHeight == 0 || minWidth == 0)
                    rectangleResizer = new RectangleResizer(330, 520);
                else
                    rectangleResizer = new RectangleResizer(minHeight, minWidth);
            }
            catch (Exception)
            {
                rectangleResizer = new RectangleResizer(330, 520);
            }
            // Re-arms the skip so the resize that follows loading is ignored.
            isFormResizedForInitialization = true;
        }
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
            {
                Form oForm = itemEvent.CurrentForm;
                rectangleResizer.Resize(oForm, "oprRect");
            }
            // The flag is cleared on every resize event, so only one resize is ever skipped.
            isFormResizedForInitialization = false;
        }
        void SwitchPanel(ref PItemEvent itemEvent)
        {
        }
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Only an exact match on the form type routes the event here.
            return (itemEvent.FormTypeEx == "DORBEFEN_ItemPhGrp");
        }
        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {

        }
    }
}
