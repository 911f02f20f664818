/*
 * Handles SAP Business One item events for forms whose FormTypeEx is "DORBEFEN_ItemPhGrp". It
 * cancels matrix loads while a "Load" counter is positive, and after a listed item changes it
 * reloads the form through an item phrase group document. It also resizes "oprRect" using
 * dimensions read from the form XML. OnFormLoadAfter creates the resizer and sets a flag so the
 * next resize event is skipped; later resize events use that resizer.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.UI.Events.Helpers;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPhrasesGroup
{
    [EnableEvent("DORBEFEN_ItemPhGrp")]
    [LogAspect]
    internal class ItemPhrasesGroupEventHandler : ApplicationItemEvent
    {
        public ItemPhrasesGroupEventHandler()
        {
            // Starts true so the first resize event only clears the flag instead of resizing.
            isFormResizedForInitialization = true;
            // Starts empty; OnValidateAfter acts only on item UIDs in this list.
            ItemsToValidate = new List<string>();
        }
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;

            try
            {
                // Each matrix load is cancelled while the counter is above zero, and the counter
                // drops by one, so "2" cancels the next two loads. A missing data source or
                // non-numeric value is swallowed and the load proceeds.
                int load = System.Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                if (load > 0)
                {
                    this.SetBubbleEvent(false);
                    form.DataSources.UserDataSources.Item("Load").Value = (load - 1).ToString();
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
                    // Freezing suppresses redraw while the document reads the form and writes
                    // back; finally unfreezes even on error.
                    form.Freeze(true);
                    var o = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ItemPhraseGroup) as CylaLia.ProcessForce.API.Documents.ItemPhraseGroup.IItemPhraseGroup;
                    (o as API.Core.UIUDOBean).LoadFromForm(form);
                    (o as API.Core.UIUDOBean).LoadToForm(form);
                }
                catch (System.Exception e)
                {
                    // Errors become a short status bar message instead of propagating.
                    CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(e.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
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
                int height = RectangleResizer.GetDefaultHeight(System.Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ItemPhrasesGroup\\DORBEFEN_ItemPhrasesForm.xml",
                    "DORBEFEN_ItemPhGrp_");
                int width = RectangleResizer.GetDefaultWidth(System.Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ItemPhrasesGroup\\DORBEFEN_ItemPhrasesForm.xml",
                    "DORBEFEN_ItemPhGrp_");
                // A zero height or width from the XML, or any exception reading it, falls back to
                // 330 by 520.
                if (height == 0 || width == 0)
                {
                    this.rectangleResizer = new Events.Helpers.RectangleResizer(330, 520);
                }
                else
                {
                    this.rectangleResizer = new Events.Helpers.RectangleResizer(height, width);
                }
            }
            catch (System.Exception)
            {
                this.rectangleResizer = new Events.Helpers.RectangleResizer(330, 520);
            }
            // Re-armed so the resize event that follows the load does not resize.
            isFormResizedForInitialization = true;
        }
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Resizes only in the after phase and when not flagged; the flag clears on every call,
            // so only one resize is skipped.
            if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
            {
                var form = itemEvent.CurrentForm;
                this.rectangleResizer.Resize(form, new string[] { "oprRect" });
            }
            isFormResizedForInitialization = false;
        }

        private void SwitchPanel(ref PItemEvent itemEvent)
        {
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Only this form type reaches the handlers above.
            return (itemEvent.FormTypeEx == "DORBEFEN_ItemPhGrp");
        }

        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
