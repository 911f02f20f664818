/*
 * Handles SAP Business One item events for forms of type DORBEFEN_ItemTxtGrp. It can cancel matrix
 * loads while a counter in the form's "Load" user data source is above zero. After a watched item
 * is validated, it refreshes the form through a fresh item text group document. It also sizes the
 * form from its XML layout defaults. A flag shared between construction, form load and resize
 * makes the first resize after either of them do nothing.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events.Custom;
using CylaLia.Core.UI.Validation;
using CylaLia.ProcessForce.API.Documents.ItemTextGroup;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.UI.Events.Helpers;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using ApplicationItemEvent = CylaLia.Core.UI.Events.ApplicationItemEvent;
using CylaLia.ProcessForce.API.Documents;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemTextGroup
{
    [EnableEvent("DORBEFEN_ItemTxtGrp")]
    internal class ItemTextGroupEventHandler : ApplicationItemEvent
    {
        public ItemTextGroupEventHandler()
        {
            // Starting true means the first resize event after construction is not applied.
            this.isFormResizedForInitialization = true;
            this.ItemsToValidate = new List<string>();
        }

        public override void OnMatrixLoadBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            Form form = ConnectionHolder.Application.Forms.ActiveForm;

            try
            {
                // Example: a stored "2" cancels this load and stores "1", the next load stores
                // "0", and the third goes ahead. A missing source or a non-numeric value throws,
                // the exception is ignored, and the event bubbles normally.
                var l_Load = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                if (l_Load > 0)
                {
                    this.SetBubbleEvent(false);
                    form.DataSources.UserDataSources.Item("Load").Value = (l_Load - 1).ToString(); ;
                }
            }
            catch
            {
            }
        }

        public override void OnItemPressedAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            SwitchPanel(ref itemEvent);
        }

        public override void OnValidateAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
            {
                Form _Form = itemEvent.CurrentForm;
                try
                {
                    // Freezing makes the reload redraw the form only once, and the finally block
                    // always unfreezes it, even when an error occurs.
                    _Form.Freeze(true);
                   // A blank document is filled from the form and then written straight back to
                   // it.
                   IItemTextGroup Doc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemTextGroup) as IItemTextGroup;
                    (Doc as UIUDOBean).LoadFromForm(_Form);
                    //  Reload the form fields
                    (Doc as UIUDOBean).LoadToForm(_Form);
                }
                catch (Exception ex)
                {
                    // Errors are shown briefly on the status bar and not rethrown.
                    ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                }
                finally
                {
                    _Form.Freeze(false);
                }
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                var tempHeight = RectangleResizer.GetDefaultHeight(Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemTextGroup\" + "DORBEFEN_ItemTextGroupForm.xml", "DORBEFEN_ItemTxtGrp_");
                var tempWidth = RectangleResizer.GetDefaultWidth(Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemTextGroup\" + "DORBEFEN_ItemTextGroupForm.xml", "DORBEFEN_ItemTxtGrp_");
                // If either stored dimension is zero, or reading the layout file fails, the form
                // falls back to 330 by 520.
                if (tempHeight == 0 || tempWidth == 0)
                    this.rectangleResizer = new RectangleResizer(330, 520);
                else
                    this.rectangleResizer = new RectangleResizer(tempHeight, tempWidth);
            }
            catch (Exception)
            {
                this.rectangleResizer = new RectangleResizer(330, 520);
            }

            // Marks the resize that follows loading as an initial one, so it is skipped.
            isFormResizedForInitialization = true;
        }

        public override void OnFormResizeAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            // After a load, the first resize is skipped and clears the flag, so only the second
            // and later after-action resizes reach Resize.
            if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
            {
                var tempForm = itemEvent.CurrentForm;
                this.rectangleResizer.Resize(tempForm, Array.Empty<string>());
            }

            isFormResizedForInitialization = false;
        }

        private void SwitchPanel(ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // The handler only claims events whose FormTypeEx matches exactly.
            return itemEvent.FormTypeEx == "DORBEFEN_ItemTxtGrp";
        }
    }
}
