/*
 * Handles SAP Business One item events for forms of type "DORBEFEN_ItemPhGrp", which HandleEvent
 * uses as its filter. A "Load" counter in the form's user data sources cancels matrix loads while
 * it is positive. After validation, each item listed in ItemsToValidate has its form values passed
 * through an item phrase group document and back. Form load builds a resizer from default sizes
 * read from an XML file, and a shared flag makes the next resize event after construction or load
 * skip resizing.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemPhraseGroup;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;
using Environment = System.Environment;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPhrasesGroup
{
    [EnableEvent("DORBEFEN_ItemPhGrp")]
    internal class ItemPhrasesGroupEventHandler : ApplicationItemEvent
    {
        public ItemPhrasesGroupEventHandler()
        {
            // Starts true so the first resize event is skipped, just as after OnFormLoadAfter.
            isFormResizedForInitialization = true;
            this.ItemsToValidate = new List<string>();
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;

            try
            {
                // A missing or non-numeric "Load" value throws, and the empty catch lets the load
                // go ahead. With "2", two loads are cancelled ("2"→"1"→"0") and the third runs.
                var load = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                if (load > 0)
                {
                    SetBubbleEvent(false);
                    form.DataSources.UserDataSources.Item("Load").Value = (load - 1).ToString();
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
            // Both checks must pass: the value changed, and the item is listed in ItemsToValidate.
            if (!itemEvent.ItemChanged) return;
            if (!this.ItemsToValidate.Contains(itemEvent.ItemUID)) return;
            var form = itemEvent.CurrentForm;
            try
            {
                // Freezing keeps the form from redrawing between the read and the write-back. The
                // finally block always unfreezes it, even on error.
                form.Freeze(true);
                // If the factory result is not a UIUDOBean, the cast gives null. The call then
                // throws, and the catch shows the error on the status bar.
                IItemPhraseGroup _document =
                    UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.pfMainMenu_ItemPhraseGroup) as IItemPhraseGroup;

                ((_document as API.Core.UIUDOBean)).LoadFromForm(form);

                ((_document as API.Core.UIUDOBean)).LoadToForm(form);
            }
            catch (Exception e)
            {
                ConnectionHolder.Application.StatusBar.SetText(e.Message,
                    BoMessageTime.bmt_Short,
                    BoStatusBarMessageType.smt_Error);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                int height = RectangleResizer.GetDefaultHeight(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ItemPhrasesGroup\\DORBEFEN_ItemPhrasesForm.xml",
                    string.Format("DORBEFEN_ItemPhGrp_", FormUID));
                int width = RectangleResizer.GetDefaultWidth(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ItemPhrasesGroup\\DORBEFEN_ItemPhrasesForm.xml",
                    string.Format("DORBEFEN_ItemPhGrp_", FormUID));
                // A zero in either dimension counts as "no default" and falls back to 330×520, the
                // same as when the XML read throws.
                if (height == 0 || width == 0)
                {
                    this.rectangleResizer =
                        new RectangleResizer(minHeight: 330,
                            minWidth: 520);
                }
                else
                {
                    this.rectangleResizer =
                        new RectangleResizer(minHeight: height,
                            minWidth: width);
                }
            }
            catch (Exception)
            {
                this.rectangleResizer =
                    new RectangleResizer(minHeight: 330,
                        minWidth: 520);
            }

            isFormResizedForInitialization = true;
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
            {
                var form = itemEvent.CurrentForm;
                this.rectangleResizer.Resize(form, "oprRect");
            }

            isFormResizedForInitialization = false;
        }

        private void SwitchPanel(ref PItemEvent itemEvent)
        {
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_ItemPhGrp";
        }

        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
