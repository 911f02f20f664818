/*
 * Handles UI events for the item phrase group form, accepted by matching the form type. Matrix
 * loads are throttled through a counter held in the "Load" user data source. When a listed item
 * changes, the form's data is passed through a phrase group document and back. Loading the form
 * sets up a resizer and sets a flag so the next resize event is skipped; each resize event clears
 * that flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.API.Documents.ItemPhraseGroup;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.Connection;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPhrasesGroup
{
    [EnableEvent("DORBEFEN_ItemPhGrp")]
    class ItemPhrasesGroupEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// The flag starts true so the first resize event during initialization doesn't move items.
        /// </summary>
        public ItemPhrasesGroupEventHandler() : base() { this.isFormResizedForInitialization = true; ItemsToValidate = new List<string>(); }

        public override void OnMatrixLoadBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            try
            {
                // "Load" counts matrix loads still to suppress: a value of 2 blocks this load and
                // stores 1, so one more load is blocked. A missing or non-numeric value throws,
                // the exception is swallowed, and the load goes on.
                int loadSize = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                if (loadSize > 0)
                {
                    // Turns off bubbling so this load is blocked before the counter is lowered.
                    SetBubbleEvent(false);
                    form.DataSources.UserDataSources.Item("Load").Value = (loadSize - 1).ToString();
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
            // Only items whose value changed and whose UID is listed in ItemsToValidate are
            // handled.
            if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
            {
                var form = itemEvent.CurrentForm;
                try
                {
                    // The finally block unfreezes the form even when loading fails.
                    form.Freeze(true);
                   
                    // A new document is filled from the form's current values and then written
                    // back to the same form.
                    IItemPhraseGroup Document = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.ItemPhraseGroup) as IItemPhraseGroup;
                    (Document as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                    (Document as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);
                }
                catch (Exception exc)
                {
                    // Failures show as a short error on the status bar instead of propagating.
                    CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(exc.Message, SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                }
                finally
                { form.Freeze(false); }
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Height and width come from the form's XML definition under the working
                // directory. A zero in either, or any exception, falls back to 330 by 520.
                var DefaultHeight = RectangleResizer.GetDefaultHeight(System.Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ItemPhrasesGroup\\DORBEFEN_ItemPhrasesForm.xml", "DORBEFEN_ItemPhGrp_");
                var DefaultWidth = RectangleResizer.GetDefaultWidth(System.Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ItemPhrasesGroup\\DORBEFEN_ItemPhrasesForm.xml", "DORBEFEN_ItemPhGrp_");
                if (DefaultHeight == 0 || DefaultWidth == 0)
                {
                    rectangleResizer = new RectangleResizer(330, 520);
                }
                else
                {
                    rectangleResizer = new RectangleResizer(DefaultHeight, DefaultWidth);
                }
            }
            catch (Exception)
            {
                rectangleResizer = new RectangleResizer(330, 520);
            }

            // Set again so the resize right after loading is skipped.
            isFormResizedForInitialization = true;
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Only after-action events resize, and "oprRect" is the only item passed.
            if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
            {
                var form = itemEvent.CurrentForm;

                // define items to resize ...
                rectangleResizer.Resize(form, new string[] { "oprRect" });
            }
            // Cleared on every call, before-action ones included.
            isFormResizedForInitialization = false;
        }

        private void SwitchPanel( ref PItemEvent itemEvent)
        {
            
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Accepts only the form type named in the EnableEvent attribute.
            return itemEvent.FormTypeEx == "DORBEFEN_ItemPhGrp";
        }
        

        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {
            
        }
    }
}
