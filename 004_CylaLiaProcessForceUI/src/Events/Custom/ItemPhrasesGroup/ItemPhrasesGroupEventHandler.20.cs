/*
 * Handles UI events for forms of type "DORBEFEN_ItemPhGrp". While a "Load" counter in the form's
 * user data sources is positive, matrix loads are stopped and the counter goes down by one. After
 * an edited field listed in ItemsToValidate is validated, an item phrase group document is built
 * from the form and written back to it. Form load reads a default size from the form's XML
 * definition, and later resizes use it to resize "oprRect". The isFormResizedForInitialization
 * flag skips the first resize after construction or load.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.UI.Events.Helpers;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPhrasesGroup
{
    [EnableEvent("DORBEFEN_ItemPhGrp")]
    class ItemPhrasesGroupEventHandler : ApplicationItemEvent
    {
        public ItemPhrasesGroupEventHandler()
        {
            // Starts true so the first resize event after construction is skipped.
            isFormResizedForInitialization = true;
            // Starts empty, so OnValidateAfter does nothing until item UIDs are added.
            ItemsToValidate = new List<string>();
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            try
            {
                // If "Load" is missing or not numeric, the empty catch swallows the error and the
                // event bubbles normally. With "2", two loads are stopped ("1", then "0") and the
                // third goes through.
                var currentLoad = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);

                if (currentLoad > 0)
                {
                    SetBubbleEvent(false);
                    form.DataSources.UserDataSources.Item("Load").Value = (currentLoad - 1).ToString();
                    return;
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
                    // Freezing stops redraws during the reload; the finally block unfreezes even
                    // when an error is shown on the status bar.
                    form.Freeze(true);
                    CylaLia.ProcessForce.API.Documents.ItemPhraseGroup.IItemPhraseGroup phrasesGroup = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.DORBEFEN_OITPG) as CylaLia.ProcessForce.API.Documents.ItemPhraseGroup.IItemPhraseGroup;
                    (phrasesGroup as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                    (phrasesGroup as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);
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
                int h = RectangleResizer.GetDefaultHeight(Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemPhrasesGroup\DORBEFEN_ItemPhrasesForm.xml", "DORBEFEN_ItemPhGrp_");
                int w = RectangleResizer.GetDefaultWidth(Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemPhrasesGroup\DORBEFEN_ItemPhrasesForm.xml", "DORBEFEN_ItemPhGrp_");
                // A zero height or width counts as not found and falls back to 330 by 520, the
                // same as when reading throws.
                if (h == 0 || w == 0)
                {
                    rectangleResizer = new RectangleResizer(330, 520);
                }
                else
                {
                    rectangleResizer = new RectangleResizer(h, w);
                }
            }
            catch (Exception)
            {
                rectangleResizer = new RectangleResizer(330, 520);
            }
            // Set again so the resize that follows loading is skipped.
            isFormResizedForInitialization = true;
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Resizes only on after-action events that are not the first after initialization; the
            // flag is cleared in every case, so the next resize applies.
            if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
            {
                var form = itemEvent.CurrentForm;
                rectangleResizer.Resize(form, "oprRect");
            }
            isFormResizedForInitialization = false;
        }
        private void SwitchPanel(ref PItemEvent itemEvent)
        {
        }
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Only forms of this type are passed to this handler.
            return itemEvent.FormTypeEx == "DORBEFEN_ItemPhGrp";
        }

        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {

        }
    }
}
