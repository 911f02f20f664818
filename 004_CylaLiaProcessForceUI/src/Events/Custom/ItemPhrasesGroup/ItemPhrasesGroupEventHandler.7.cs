/*
 * Handles UI events for forms of type DORBEFEN_ItemPhGrp, as checked in HandleEvent. On form load
 * it builds a RectangleResizer from default dimensions read from the form's XML definition, and
 * later resize events use it to resize the "oprRect" item. Matrix loads are suppressed while a
 * "Load" user data source counter is positive. After a changed item listed in ItemsToValidate is
 * validated, the form's values are read into a new item phrase group document and written back
 * while the form is frozen.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using PostSharp.Patterns.Diagnostics;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPhrasesGroup
{
    [EnableEvent("DORBEFEN_ItemPhGrp")]
    class ItemPhrasesGroupEventHandler : ApplicationItemEvent
    {

        RectangleResizer rectangleResizer;
        /// <summary>
        /// Set true at load so that the first resize afterwards is skipped; every OnFormResizeAfter
        /// call clears it, before-action calls included.
        /// </summary>
        bool isFormResizedForInitialization = true;
        public ItemPhrasesGroupEventHandler()
        {
            // Starts empty; OnValidateAfter only reacts to item UIDs present in this list.
            this.ItemsToValidate = new List<string>();
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            try
            {
                // "Load" counts matrix loads to suppress: a value of 2 blocks the next two loads
                // (2 to 1, then 1 to 0), after which loads pass through. If reading or converting
                // it fails, the event is left as is.
                int actualLoad = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                if (actualLoad > 0)
                {
                    this.SetBubbleEvent(false);
                    form.DataSources.UserDataSources.Item("Load").Value = (actualLoad - 1).ToString();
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
                SAPbouiCOM.Form form = itemEvent.CurrentForm;
                try
                {
                    // Freezing stops repainting during the reload; the finally block unfreezes
                    // even when loading fails.
                    form.Freeze(true);
                    var group = (CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.ItemPhraseGroup) as CylaLia.ProcessForce.API.Documents.ItemPhraseGroup.IItemPhraseGroup);
                    (group as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                    (group as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);
                }
                catch (Exception exs)
                {
                    // Errors are shown as a short status bar message rather than rethrown.
                    CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(exs.Message, SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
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
                int defaultHeight = RectangleResizer.GetDefaultHeight(Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemPhrasesGroup\DORBEFEN_ItemPhrasesForm.xml", "DORBEFEN_ItemPhGrp_");
                int defaultWidth = RectangleResizer.GetDefaultWidth(Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemPhrasesGroup\DORBEFEN_ItemPhrasesForm.xml", "DORBEFEN_ItemPhGrp_");
                // A zero from either lookup means no usable default, so 330 high by 520 wide is
                // used, the same as when reading the XML throws.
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
            isFormResizedForInitialization = true;
        }
        public override void OnFormResizeAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            // Resizes only on after-events, and not on the first resize following load.
            if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
            {
                var form = itemEvent.CurrentForm;
                rectangleResizer.Resize(form, new string[] { "oprRect" });
            }
            isFormResizedForInitialization = false;
        }


        private void SwitchPanel(ref PItemEvent itemEvent)
        {
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Only this form type is handled.
            return itemEvent.FormTypeEx == "DORBEFEN_ItemPhGrp";
        }

        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {
        }
        
    }

}
