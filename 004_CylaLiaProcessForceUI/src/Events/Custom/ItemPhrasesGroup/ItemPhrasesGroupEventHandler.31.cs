/*
 * Manages item events on the DORBEFEN_ItemPhGrp form. While the Load user data source holds a
 * positive number, each matrix load is cancelled and the number is reduced by one.
 * ItemPhrasesGroupDataEventHandler sets Load to 4 after an update. Changed items listed in
 * ItemsToValidate are passed through a new item phrase group object, and errors are shown on the
 * status bar. After load, a RectangleResizer is built from the form XML's default size and then
 * resizes oprRect on every after-action resize except the first one after load.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemPhraseGroup;
using SAPbouiCOM;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPhrasesGroup
{
    [EnableEvent("DORBEFEN_ItemPhGrp")]
    class ItemPhrasesGroupEventHandler : ApplicationItemEvent
    {
        public ItemPhrasesGroupEventHandler()
            : base()
        {
            // Starts true so the first resize is skipped. The list starts empty, so validation
            // only runs for UIDs added to it later.
            isFormResizedForInitialization = true;
            this.ItemsToValidate = new List<string>();
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form fm = itemEvent.CurrentForm;
            try
            {
                // For example, the value 4 written after an update cancels four loads in a row. If
                // the source is missing or its value is not numeric, the exception is swallowed
                // and the load continues.
                int load = Convert.ToInt32(fm.DataSources.UserDataSources.Item("Load").Value);
                if (load > 0)
                {
                    this.SetBubbleEvent(false);
                    fm.DataSources.UserDataSources.Item("Load").Value = (load - 1).ToString();
                }
            }
            catch
            {
            }
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            this.SwitchPanel(ref itemEvent);
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // The object only reads and writes the form back when the value changed and the item
            // is in ItemsToValidate.
            if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
            {
                Form form = itemEvent.CurrentForm;
                try
                {
                    form.Freeze(true);
                    var group = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ItemPhrasesGroup) as IItemPhraseGroup;
                    ((group as API.Core.UIUDOBean)).LoadFromForm(form);
                    ((group as API.Core.UIUDOBean)).LoadToForm(form);
                }
                catch (Exception exc)
                {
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
                // Height and width come from the phrases form XML with the DORBEFEN_ItemPhGrp_
                // prefix. A zero in either value, or any exception, falls back to 330 and 520.
                int h = Helpers.RectangleResizer.GetDefaultHeight(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ItemPhrasesGroup\\DORBEFEN_ItemPhrasesForm.xml", "DORBEFEN_ItemPhGrp_");
                int w = Helpers.RectangleResizer.GetDefaultWidth(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ItemPhrasesGroup\\DORBEFEN_ItemPhrasesForm.xml", "DORBEFEN_ItemPhGrp_");
                if ((h == 0) || (w == 0))
                    this.rectangleResizer = new Helpers.RectangleResizer(330, 520);
                else
                    this.rectangleResizer = new Helpers.RectangleResizer(h, w);
            }
            catch (Exception)
            {
                this.rectangleResizer = new Helpers.RectangleResizer(330, 520);
            }

            isFormResizedForInitialization = true;
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // The first after-action resize following load only clears the flag. Resizes after
            // that one call rectangleResizer, which OnFormLoadAfter has already set.
            if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
            {
                Form fm = itemEvent.CurrentForm;
                rectangleResizer.Resize(fm, new string[] { "oprRect" });
            }
            isFormResizedForInitialization = false;
        }

        private void SwitchPanel(ref PItemEvent itemEvent)
        {
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Compared with ==, so a null FormTypeEx returns false instead of throwing.
            return itemEvent.FormTypeEx == "DORBEFEN_ItemPhGrp";
        }

        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
