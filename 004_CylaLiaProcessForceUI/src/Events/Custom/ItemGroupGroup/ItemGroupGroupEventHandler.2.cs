/*
 * Handles SAP Business One UI events for forms of type "DORBEFEN_ItemGrpGrp", since HandleEvent
 * admits only that form type. A "Load" user data source acts as a counter that cancels that many
 * matrix loads. After a watched item is validated, the form is refreshed through an item group
 * group document. Form load sets up a resizer from the form XML's default size, and a shared flag
 * makes the next resize event skip resizing.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemGroupGroup;
using CylaLia.ProcessForce.UI.Events.Helpers;
using PostSharp.Patterns.Diagnostics;
using System;
using System.Collections.Generic;
using System.Linq;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemGroupGroup
{
    [EnableEvent("DORBEFEN_ItemGrpGrp")]
    class ItemGroupGroupEventHandler : ApplicationItemEvent
    {
        public ItemGroupGroupEventHandler()
        {
            // While true, the next OnFormResizeAfter skips resizing and just clears this flag.
            isFormResizedForInitialization = true;
            // OnValidateAfter acts only for item UIDs held in this list.
            ItemsToValidate = new List<string>();
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;

            try
            {
                // -1 stays if "Load" is missing or not numeric, so the matrix load then goes
                // ahead.
                int load = -1;
                try
                {
                    load = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                }
                catch { }
                // For example, "Load" = "2" cancels this load and stores "1", the next load is
                // cancelled and stores "0", and later loads proceed.
                if (load > 0)
                {
                    SetBubbleEvent(false);
                    form.DataSources.UserDataSources.Item("Load").Value = (load - 1).ToString();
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
                var form = itemEvent.CurrentForm;

                try
                {
                    // The form stays frozen during the reload, and the finally block unfreezes it
                    // even if the reload throws.
                    form.Freeze(true);

                    // An empty document is filled from the form and written straight back, so the
                    // form shows the document's own view of the values.
                    var doc = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ItemGroupGroup) as IItemGroupGroup;
                    (doc as API.Core.UIUDOBean).LoadFromForm(form);
                    (doc as API.Core.UIUDOBean).LoadToForm(form);
                }
                catch (Exception ex)
                {
                    // Failures appear as a short error on the status bar instead of being
                    // rethrown.
                    CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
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
                // If either size read from the form XML is 0, or reading throws, the resizer falls
                // back to height 330 and width 520.
                int initializationHeight = Helpers.RectangleResizer.GetDefaultHeight(Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemGroupGroup\DORBEFEN_ItemGroupGroupForm.xml", "DORBEFEN_ItemGrpGrp_");
                int initializationWidth = Helpers.RectangleResizer.GetDefaultWidth(Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemGroupGroup\DORBEFEN_ItemGroupGroupForm.xml", "DORBEFEN_ItemGrpGrp_");
                if (initializationHeight == 0 || initializationWidth == 0)
                {
                    rectangleResizer = new RectangleResizer(330, 520);
                }
                else
                {
                    rectangleResizer = new RectangleResizer(initializationHeight, initializationWidth);
                }
            }
            catch (Exception)
            {
                rectangleResizer = new RectangleResizer(330, 520);
            }
            // This makes the resize that comes with loading leave the "Rect" item as it is.
            this.isFormResizedForInitialization = true;
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Only after-action events resize, and only the "Rect" item.
                if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
                {
                    Form form = itemEvent.CurrentForm;
                    rectangleResizer.Resize(form, new string[] { "Rect" });
                }
                // Cleared on every call, so each later resize is applied.
                isFormResizedForInitialization = false;
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        private void SwitchPanel(ref PItemEvent itemEvent)
        {
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            bool handle = itemEvent.FormTypeEx == "DORBEFEN_ItemGrpGrp";

            return handle;
        }

        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
