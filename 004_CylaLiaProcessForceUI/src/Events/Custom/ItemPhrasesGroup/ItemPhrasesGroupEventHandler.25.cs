/*
 * Handles item events on forms whose type is "DORBEFEN_ItemPhGrp", as checked in HandleEvent. Form
 * load reads a default height and width from the form XML into a resizer, and later after-action
 * resizes use it to fit "oprRect". A shared flag makes the first resize after construction or form
 * load do nothing. Matrix loads are suppressed while a "Load" counter is positive, and changed
 * listed items are passed through a document and back to the form.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Documents.ItemPhraseGroup;
using CylaLia.ProcessForce.API.ItemPhraseGroup.Dao;
using CylaLia.ProcessForce.UI.Events.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Core.Factory;
using PostSharp.Patterns.Diagnostics;
using CylaLia.ProcessForce.API.Core;


namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPhrasesGroup
{
    [ExtreemeTrace(TraceLevel.Debug)]
    [EnableEvent("DORBEFEN_ItemPhGrp")]
    internal class ItemPhrasesGroupEventHandler : ApplicationItemEvent
    {
        public ItemPhrasesGroupEventHandler()
        {
            // Set so the resize that follows opening is not applied before OnFormLoadAfter has
            // created the resizer.
            isFormResizedForInitialization = true;
            // Starts empty, so OnValidateAfter acts only on item UIDs added to this list.
            ItemsToValidate = new List<string>();
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            try
            {
                // The "Load" user data source works as a countdown: a value of 2 cancels the next
                // two matrix loads, going 2, 1, 0. A missing source or a non-numeric value lands
                // in the catch, and the event is not cancelled.
                var value = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                if (value > 0)
                {
                    SetBubbleEvent(false);
                    form.DataSources.UserDataSources.Item("Load").Value = (value - 1).ToString();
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
            // Requires both a real change and membership in ItemsToValidate.
            if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
            {
                var form = itemEvent.CurrentForm;
                try
                {
                    // Freezing stops redraws while the form is rewritten, and the finally block
                    // unfreezes it even after an error.
                    form.Freeze(true);
                    // The form's values go into a new document and are written straight back, so
                    // the form shows the values as the document holds them.
                    var _processSequence = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemPhraseGroup) as IItemPhraseGroup;
                    (_processSequence as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                    (_processSequence as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);
                }
                catch (Exception e)
                {
                    // Errors are shown briefly on the status bar instead of being thrown.
                    CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(e.Message, SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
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
                var n = Helpers.RectangleResizer.GetDefaultHeight(Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemPhrasesGroup\DORBEFEN_ItemPhrasesForm.xml", "DORBEFEN_ItemPhGrp_");
                var m = Helpers.RectangleResizer.GetDefaultWidth(Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemPhrasesGroup\DORBEFEN_ItemPhrasesForm.xml", "DORBEFEN_ItemPhGrp_");
                // If either size from the XML is zero, or reading throws, the resizer falls back
                // to 330 by 520.
                if (n == 0 || m == 0)
                {
                    rectangleResizer = new Helpers.RectangleResizer(330, 520);
                }
                else
                {
                    rectangleResizer = new Helpers.RectangleResizer(n, m);//default height and width from xml forms
                }
            }
            catch (Exception)
            {
                rectangleResizer = new Helpers.RectangleResizer(330, 520);
            }
            isFormResizedForInitialization = true;
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (!itemEvent.BeforeAction)
            {
                // Only after-action resizes that are not the first one after initialization resize
                // "oprRect". The flag is cleared on every resize, including before-action ones.
                if (!isFormResizedForInitialization)
                {
                    var form = itemEvent.CurrentForm;
                    rectangleResizer.Resize(form, new string[] { "oprRect"});
                }
            }
            isFormResizedForInitialization = false;
        }

        private void SwitchPanel(ref PItemEvent itemEvent)
        {
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // An exact match on the form type string.
            return itemEvent.FormTypeEx == "DORBEFEN_ItemPhGrp";
        }
        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
