/*
 * Handles item events for one form type and keeps form-wide state in the handler. Matrix loads are
 * cancelled while a "Load" counter is positive. When a listed item changes, the form data is
 * reloaded through an item phrase group document. A rectangle is resized as the form resizes.
 * OnFormLoadAfter builds the resizer and sets the initialization flag that OnFormResizeAfter reads
 * and clears, so the first resize after load is skipped. HandleEvent limits handling to forms
 * whose FormTypeEx equals FormType.
 */
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemPhraseGroup;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPhrasesGroup
{
    [EnableEvent("DORBEFEN_ItemPhGrp")]
    internal class ItemPhrasesGroupEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ItemPhrasesGroupEventHandler"/> class.
        /// </summary>
        public ItemPhrasesGroupEventHandler()
        {
            isFormResizedForInitialization = true;
            // The list starts empty, so OnValidateAfter does nothing until item UIDs are added to
            // it.
            ItemsToValidate = new List<string>();
        }
        
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            try
            {
                // A missing data source or non-numeric value throws and is swallowed, so the load
                // proceeds normally.
                var currLoad = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                if (currLoad > 0)
                {
                    // Each load is cancelled while the counter is positive and the counter drops
                    // by one. For example, "2" cancels the next two loads, then loads run again.
                    SetBubbleEvent(false);
                    form.DataSources.UserDataSources.Item("Load").Value = (currLoad - 1).ToString();
                }
            }
            catch (Exception)
            {
                //ignore
            }
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SwitchPanel(ref itemEvent);
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
            {
                var f = itemEvent.CurrentForm;
                try
                {
                    // The form stays frozen during the reload, and the finally block unfreezes it
                    // even when the reload fails.
                    f.Freeze(true);
                    // Reads the form into a new document and writes it straight back, so the form
                    // shows the values as the document holds them.
                    var pg = UdoFactoryClass.CreateDocument(string.Empty,
                        ObjectTypes.PF_ItemPhraseGroup) as IItemPhraseGroup;
                    
                    ((UIUDOBean)pg).LoadFromForm(f);
                    ((UIUDOBean)pg).LoadToForm(f);
                }
                catch (Exception e)
                {
                    // Failures are reported as a short error on the status bar instead of being
                    // rethrown.
                    ConnectionHolder.Application.StatusBar.SetText(e.Message, BoMessageTime.bmt_Short,
                        BoStatusBarMessageType.smt_Error);
                }
                finally
                {
                    f.Freeze(false);
                }
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var h = CylaLia.ProcessForce.UI.Events.Helpers.RectangleResizer.GetDefaultHeight(Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemPhrasesGroup\DORBEFEN_ItemPhrasesForm.xml", formUIDPrefix);
                var w = CylaLia.ProcessForce.UI.Events.Helpers.RectangleResizer.GetDefaultWidth(Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemPhrasesGroup\DORBEFEN_ItemPhrasesForm.xml", formUIDPrefix);

                // A zero height or width from the form file falls back to 330 by 520, as does any
                // exception below.
                if (h == 0 || w == 0)
                {
                    rectangleResizer = new CylaLia.ProcessForce.UI.Events.Helpers.RectangleResizer(330, 520);
                }
                else
                {
                    rectangleResizer = new CylaLia.ProcessForce.UI.Events.Helpers.RectangleResizer(h, w);
                }
               
            }
            catch (Exception)
            {
                rectangleResizer = new CylaLia.ProcessForce.UI.Events.Helpers.RectangleResizer(330, 520);
            }
            isFormResizedForInitialization = true;
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
            {
                var f = itemEvent.CurrentForm;
                rectangleResizer.Resize(f, "oprRect");
            }

            // The flag is cleared on every resize event, so only one event after load is skipped.
            isFormResizedForInitialization = false;
        }

        private void SwitchPanel(ref PItemEvent itemEvent)
        {
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)=> itemEvent.FormTypeEx == FormType;

        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
