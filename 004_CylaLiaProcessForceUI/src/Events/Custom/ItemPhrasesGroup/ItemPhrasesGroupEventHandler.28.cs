/*
 * Handles item events for the item phrases group form; HandleEvent limits it to that form type. A
 * counter in the form's "Load" user data source cancels matrix loads. A changed item that is in
 * ItemsToValidate is passed through the item phrase group document. After form load, a resizer is
 * built from default sizes read from the form XML, and a flag skips the next resize. Every resize
 * event clears that flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.ItemPhraseHandler;
using CylaLia.Core.UI;
using CylaLia.ProcessForce.API.Variables;
using CylaLia.Core.Helpers;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPhrasesGroup
{
    [EnableEvent("DORBEFEN_ItemPhGrp")]
    class ItemPhrasesGroupEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        public ItemPhrasesGroupEventHandler()
        {
            // Starting true makes the first resize after-event skip rescaling, the same as after a
            // form load.
            isFormResizedForInitialization = true;
            ItemsToValidate = new List<string>() { };

        }
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var Form = itemEvent.CurrentForm;
            try
            {
                // With Load at 2, the next two matrix loads are cancelled and the third proceeds.
                // A missing or non-numeric value is swallowed by the empty catch, so the load goes
                // ahead.
                var Load = Convert.ToInt32(Form.DataSources.UserDataSources.Item("Load").Value);

                if (Load > 0)
                {
                    this.SetBubbleEvent(false);
                    Form.DataSources.UserDataSources.Item("Load").Value = (Load - 1).ToString();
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
            if(itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID)){ 
            var  Form= itemEvent.CurrentForm;
                try
                {
                    Form.Freeze(true);
                    // A fresh document reads the form's current values and writes them back, so
                    // any values the document derives appear on screen. The form stays frozen
                    // meanwhile, and the finally block always unfreezes it, even after an error
                    // shown on the status bar.
                    var doc = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument
                             (string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.ProcessForce_Item_Phrases_Group)
                             as CylaLia.ProcessForce.API.Documents.ItemPhraseGroup.IItemPhraseGroup;
                    (doc as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(Form);

                    (doc as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(Form);
                    
                }
                catch (Exception exc)
                {
                    CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(exc.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                }
                finally
                {
                    Form.Freeze(false);
                }
            }

        }
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var defaultHeight = CylaLia.ProcessForce.UI.Events.Helpers.RectangleResizer.GetDefaultHeight(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ItemPhrasesGroup\\DORBEFEN_ItemPhrasesForm.xml", "DORBEFEN_ItemPhGrp_");
                var defaultWidth = CylaLia.ProcessForce.UI.Events.Helpers.RectangleResizer.GetDefaultWidth(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ItemPhrasesGroup\\DORBEFEN_ItemPhrasesForm.xml", "DORBEFEN_ItemPhGrp_");
                // A zero dimension or a read failure falls back to height 330 and width 520.
                if (defaultHeight == 0 || defaultWidth == 0)
                    rectangleResizer = new Helpers.RectangleResizer(330, 520);
                else
                    rectangleResizer = new Helpers.RectangleResizer(defaultHeight, defaultWidth);
            }
            catch (Exception)
            {
                rectangleResizer = new Helpers.RectangleResizer(330, 520);
            }
            isFormResizedForInitialization = true;

        }
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Rescales only "oprRect", and only on after-events once the flag is clear.
            if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
            {
                var Form = itemEvent.CurrentForm;
                rectangleResizer.Resize(Form, new[] { "oprRect" });
            }
            // The flag is reset on every call, so just one resize is skipped after initialization.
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
