/*
 * Handles SAP Business One item events for forms of type "DORBEFEN_ItemPhGrp", which HandleEvent
 * uses to filter events. A "Load" user data source counts down to cancel matrix loads. A change to
 * a tracked item rebuilds the item phrase group document from the form and writes it back.
 * OnFormLoadAfter builds the resizer from the form's XML layout and raises a flag so that the next
 * resize event is skipped. Later resize events reposition "oprRect".
 */
using System;
using CylaLia.Core;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemPhraseGroup;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.Core.Connection;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPhrasesGroup
{
    [EnableEvent("DORBEFEN_ItemPhGrp")]
    class ItemPhrasesGroupEventHandler : ApplicationItemEvent
    {
        public ItemPhrasesGroupEventHandler()
        {
            isFormResizedForInitialization = true;
            ItemsToValidate = new System.Collections.Generic.List<string>();
        }



        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form currentForm = itemEvent.CurrentForm;
            try
            {
                // A value such as "2" cancels the next two matrix loads and then lets them
                // through. A non-numeric value throws, and the empty catch ignores it, so the load
                // goes ahead.
                int num = Convert.ToInt32(currentForm.DataSources.UserDataSources.Item("Load").Value);
                if (num > 0)
                {
                    this.SetBubbleEvent(false);
                    currentForm.DataSources.UserDataSources.Item("Load").Value =( num - 1).ToString();
                }
            }
            catch (Exception)
            {
            }
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            this.SwitchPanel(ref itemEvent);
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Only a changed value in an item listed in ItemsToValidate starts the reload.
            if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
            {
                Form form = itemEvent.CurrentForm;
                try
                {
                    // The finally block unfreezes the form on both the success and the error
                    // return.
                    form.Freeze(true);
                    // Creates an empty document, fills it from the form's current values, then
                    // loads it back into the form.
                    IItemPhraseGroup iItemPhraseGroup = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otItemPhraseMRFGroup) as IItemPhraseGroup;
                    ((object)iItemPhraseGroup as UIUDOBean).LoadFromForm(form);
                    ((object)iItemPhraseGroup as UIUDOBean).LoadToForm(form);
                    return;
                }
                catch (Exception ex)
                {
                    // Failures are shown briefly as an error on the status bar instead of being
                    // rethrown.
                    ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    return;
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
                // Reads the default size from the form's XML definition under the working
                // directory. A zero height or width, or any exception, falls back to 330 by 520.
                int height = RectangleResizer.GetDefaultHeight(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\" + "ItemPhrasesGroup\\DORBEFEN_ItemPhrasesForm.xml", "DORBEFEN_ItemPhGrp_");
                int width = RectangleResizer.GetDefaultWidth(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\" + "ItemPhrasesGroup\\DORBEFEN_ItemPhrasesForm.xml", "DORBEFEN_ItemPhGrp_");
                if (height == 0 || width == 0)
                {
                    this.rectangleResizer = new RectangleResizer(330, 520);
                }
                else
                {
                    this.rectangleResizer = new RectangleResizer(height, width);
                }
                
            }
            catch (Exception)
            {
                this.rectangleResizer = new RectangleResizer(330, 520);
            }
            this.isFormResizedForInitialization = true;
            
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Skips the before-action pass and the first resize after the form loads.
            if (!itemEvent.BeforeAction && this.isFormResizedForInitialization == false)
            {
                Form currentForm = itemEvent.CurrentForm;
                this.rectangleResizer.Resize(currentForm, new string[] { "oprRect" });
            }
            // Clears the flag on every call, so only one resize is skipped.
            this.isFormResizedForInitialization = false;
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
