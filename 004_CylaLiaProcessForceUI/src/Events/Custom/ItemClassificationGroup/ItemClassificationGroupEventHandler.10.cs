/*
 * Handles SAP Business One item events for forms of type "DORBEFEN_ItemClasGrp". On form load it
 * builds a RectangleResizer from the form XML's default size, and later resize events use it to
 * lay out the form. Changed fields listed in ItemsToValidate are read from the form into an item
 * classification group document and written back. Matrix loads are cancelled while the "Load" user
 * data source counts down.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Models;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemClassificationGroup;
using CylaLia.ProcessForce.UI.Events.Helpers;
using System;
using System.Collections.Generic;
using SAPbouiCOM;
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemClassificationGroup
{
    [EnableEvent("DORBEFEN_ItemClasGrp")]
    class ItemClassificationGroupEventHandler : ApplicationItemEvent
    {
        public ItemClassificationGroupEventHandler()
        {
            isFormResizedForInitialization = true;
            // ItemsToValidate starts empty, and OnValidateAfter acts only for item UIDs that have
            // been added to it.
            ItemsToValidate = new List<string>();
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form Form = itemEvent.CurrentForm;
            try
            {
                // "Load" counts matrix loads to cancel, each cancelled load lowering it by one: a
                // value of 2 cancels the next two loads and lets the third proceed. A missing or
                // non-numeric value falls into the empty catch, and the load goes ahead.
                int Load = Convert.ToInt32(Form.DataSources.UserDataSources.Item("Load").Value);
                if (Load > 0)
                {
                    SetBubbleEvent(false);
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
            if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
            {
                var Form = itemEvent.CurrentForm;
                try
                {
                    // Freezing avoids repaints during the round trip, and the finally block
                    // unfreezes the form even when loading fails.
                    Form.Freeze(true);
                    // The form's values are loaded into a new document and then written back to
                    // the form. Any exception is shown on the status bar rather than propagated.
                    var oItemClassificationGroup = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(String.Empty, ProcessForce.API.Core.ObjectTypes.frmItemClassificationGroup) as IItemClassificationGroup;
                    (oItemClassificationGroup as UIUDOBean).LoadFromForm(Form);
                    (oItemClassificationGroup as UIUDOBean).LoadToForm(Form);
                }
                catch (Exception e)
                {
                    ConnectionHolder.Application.StatusBar.SetText(e.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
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
                int defaultHeight = RectangleResizer.GetDefaultHeight($"{Environment.CurrentDirectory}\\UI\\Forms\\Custom\\ItemClassificationGroup\\DORBEFEN_ItemClassificationGroupForm.xml", "DORBEFEN_ItemClasGrp_");
                int defaultWidth = RectangleResizer.GetDefaultWidth($"{Environment.CurrentDirectory}\\UI\\Forms\\Custom\\ItemClassificationGroup\\DORBEFEN_ItemClassificationGroupForm.xml", "DORBEFEN_ItemClasGrp_");
                // A zero height or width from the XML, or any error reading it, falls back to 330
                // by 520.
                if (defaultHeight == 0 || defaultWidth == 0)
                    rectangleResizer = new RectangleResizer(330, 520);
                else
                    rectangleResizer = new RectangleResizer(defaultHeight, defaultWidth);
            }
            catch (Exception)
            {
                rectangleResizer = new RectangleResizer(330, 520);
            }
            // Set so that the resize event following the load is skipped.
            isFormResizedForInitialization = true;
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // The flag is cleared on every call, so only the first resize after load or
            // construction is skipped. Resize is passed an empty array of item UIDs.
            if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
            {
                var Form = itemEvent.CurrentForm;
                rectangleResizer.Resize(Form, new string[0]);
            }
            isFormResizedForInitialization = false;
        }

        private void SwitchPanel(ref PItemEvent itemEvent)
        {

        }

        #region Others

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Limits this handler to the same form type named in the EnableEvent attribute.
            return itemEvent.FormTypeEx == "DORBEFEN_ItemClasGrp";
        }
        #endregion
    }
}
