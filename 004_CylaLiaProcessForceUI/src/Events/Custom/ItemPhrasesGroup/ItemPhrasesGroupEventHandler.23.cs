/*
 * Handles SAP Business One item events for forms whose FormTypeEx is "DORBEFEN_ItemPhGrp".
 * HandleEvent filters on that form type, and the overridden callbacks react to matrix loading,
 * validation, form load and resize. A "Load" user data source works as a countdown that cancels
 * matrix loads while it is positive. Form load builds a RectangleResizer from the form XML's
 * default size, and a shared flag makes the first resize after initialization skip the stretching
 * of "oprRect".
 */
using EnableEventAttribute = CylaLia.Core.UI.Attributes.EnableEventAttribute;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPhrasesGroup
{
    using CylaLia.Core.UI.Events;
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.API.Documents.ItemPhraseGroup;
    using CylaLia.ProcessForce.UI.Events.Helpers;
    using PostSharp.Patterns.Diagnostics;
    using System;
    using System.Collections.Generic;
    using SAPbouiCOM;

    [EnableEvent("DORBEFEN_ItemPhGrp")]
    [CustomEventsLogger]
    class ItemPhrasesGroupEventHandler : ApplicationItemEvent
    {
        public ItemPhrasesGroupEventHandler()
        {
            // Starts true so a resize arriving before OnFormLoadAfter skips the Resize call; this
            // class assigns rectangleResizer only in OnFormLoadAfter.
            isFormResizedForInitialization = true;
            // Starts empty; OnValidateAfter acts only on item UIDs contained in this list.
            ItemsToValidate = new List<string>();
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var currentForm = itemEvent.CurrentForm;
            try
            {
                try
                {
                    // Example: with "Load" at "2", the first load is cancelled and the value
                    // becomes "1", the second is cancelled and it becomes "0", and the third
                    // proceeds. A missing or non-numeric value lands in the empty catch, and the
                    // load goes ahead.
                    var debugHelper = Convert.ToInt32(currentForm.DataSources.UserDataSources.Item("Load").Value);
                    if (debugHelper > 0)
                    {
                        // Cancelling the bubble in this before-load handler stops the matrix load.
                        base.SetBubbleEvent(false);
                        currentForm.DataSources.UserDataSources.Item("Load").Value = (debugHelper - 1).ToString();
                    }
                }
                catch
                {
                }
            }
            catch (Exception exception)
            {
                throw;
            }
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                SwitchPanel(ref itemEvent);
            }
            catch (Exception exception)
            {
                throw;
            }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemChanged)
                {
                    if (ItemsToValidate.Contains(itemEvent.ItemUID))
                    {
                        Form Form = itemEvent.CurrentForm;
                        try
                        {
                            // Freezing stops redraws while the form is refilled; the finally block
                            // unfreezes it even when loading fails.
                            Form.Freeze(true);
                            // A new document is filled from the form's current values and then
                            // written back into the form. Any failure is shown on the status bar
                            // instead of being rethrown.
                            var ItemPhraseGroup = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otItemPhraseGroup) as IItemPhraseGroup;
                            (ItemPhraseGroup as UIUDOBean).LoadFromForm(Form);
                            (ItemPhraseGroup as UIUDOBean).LoadToForm(Form);
                        }
                        catch (Exception EX)
                        {
                            CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(EX.Message, SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                        }
                        finally
                        {
                            Form.Freeze(false);
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                throw;
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                try
                {
                    // Both sizes come from the same XML path, resolved against the process's
                    // current directory. A zero for either size, or any exception, falls back to
                    // height 330 and width 520.
                    var defaultHeight = RectangleResizer.GetDefaultHeight(System.Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemPhrasesGroup\DORBEFEN_ItemPhrasesForm.xml", "DORBEFEN_ItemPhGrp_");
                    var defaultWidth = RectangleResizer.GetDefaultWidth(System.Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemPhrasesGroup\DORBEFEN_ItemPhrasesForm.xml", "DORBEFEN_ItemPhGrp_");
                    if (defaultHeight == 0 || defaultWidth == 0)
                    {
                        rectangleResizer = new RectangleResizer(330, 520);
                    }
                    else
	                {
                        rectangleResizer = new RectangleResizer(defaultHeight, defaultWidth);
                    }
                }
                catch (Exception)
                {
                    rectangleResizer = new RectangleResizer(330, 520);
                }
                // Makes the resize that follows loading skip the stretching.
                isFormResizedForInitialization = true;
            }
            catch (Exception exception)
            {
                throw;
            }
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Only after-action events with the flag clear stretch "oprRect" to the new form
                // size.
                if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
                {
                    var form = itemEvent.CurrentForm;
                    rectangleResizer.Resize(form, "oprRect");
                }
                // Cleared on every call, so only one resize is skipped after construction or load.
                isFormResizedForInitialization = false;
            }
            catch (Exception exception)
            {
                throw;
            }
        }


        private void SwitchPanel(ref PItemEvent itemEvent)
        {
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // Exact, case-sensitive match; every other form type is left to other handlers.
                var HandleEvent = (itemEvent.FormTypeEx == "DORBEFEN_ItemPhGrp");
                return HandleEvent;
            }
            catch (Exception exception)
            {
                throw;
            }
        }

        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
            }
            catch (Exception exception)
            {
                throw;
            }
        }
    }
}
