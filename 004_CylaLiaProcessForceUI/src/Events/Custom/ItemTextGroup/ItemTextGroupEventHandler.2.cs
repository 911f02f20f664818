/*
 * Manages item events for one custom form type. A counter kept in the form's "Load" user data
 * source suppresses that many matrix-load events. Validation of a changed item rebuilds the
 * document from the form and writes it back. Resizing scales the form against default dimensions
 * read from the form's XML definition. The isFormResizedForInitialization flag, set in the
 * constructor and on form load and cleared by the resize handler, makes the resize handler skip
 * the first resize after initialization.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemTextGroup
{
    [EnableEvent(FormTypes.ItemTextGroup)]
    class ItemTextGroupEventHandler : ApplicationItemEvent
    {
        public ItemTextGroupEventHandler() : base()
        {
            isFormResizedForInitialization = true;
            ItemsToValidate = new List<string>();
        }
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {

            SAPbouiCOM.Form form = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                // Any exception here is swallowed, such as a non-numeric "Load" value, and the
                // event is then left to proceed.
                int Load = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                if (Load > 0)
                {
                    // Stops the matrix load from going on; with "Load" at 2, the next two loads
                    // are suppressed and the counter ends at 0.
                    this.SetBubbleEvent(false);

                    form.DataSources.UserDataSources.Item("Load").Value = (Load - 1).ToString();

                }


            }
            catch
            { }
        }
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SwitchPanel(ref itemEvent);
        }
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Only changed items named in ItemsToValidate trigger a reload.
            if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
            {
                SAPbouiCOM.Form form = itemEvent.CurrentForm;
                try
                {
                    // Freezing hides the intermediate redraws, and the finally block unfreezes the
                    // form even when the load fails.
                    form.Freeze(true);
                    // The document is created with an empty key and filled from the current form
                    // contents, then written back so the form shows the document's view of the
                    // data.
                    var doc = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.ItemTextGroup) as CylaLia.ProcessForce.API.Documents.ItemTextGroup.IItemTextGroup;
                    (doc as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                    (doc as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);

                }
                catch (Exception e)
                {
                    ConnectionHolder.Application.StatusBar.SetText(e.Message, SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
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
                var height = RectangleResizer.GetDefaultHeight(Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemTextGroup\DORBEFEN_ItemTextGroupForm.xml", FormTypes.ItemTextGroup + "_");
                var width = RectangleResizer.GetDefaultWidth(Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemTextGroup\DORBEFEN_ItemTextGroupForm.xml", FormTypes.ItemTextGroup + "_");

                // A zero in either dimension counts as missing and falls back to the 330 by 520
                // default, as does any read failure below.
                if (height == 0 || width == 0)
                {
                    rectangleResizer = new RectangleResizer(330, 520);
                }
                else
                {
                    rectangleResizer = new RectangleResizer(height, width);
                }
            }
            catch (Exception)
            {

                rectangleResizer = new RectangleResizer(330, 520);
            }
            // Makes the next after-action resize skip scaling.
            isFormResizedForInitialization = true;
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
            {
                var form = itemEvent.CurrentForm;

                rectangleResizer.Resize(form);

            }

            // Cleared on every call, so every later after-action resize is scaled.
            isFormResizedForInitialization = false;
        }
        private void SwitchPanel(ref PItemEvent itemEvent)
        {
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Returns true only for the ItemTextGroup form type.
            return itemEvent.FormTypeEx == FormTypes.ItemTextGroup;
        }
    }
}
