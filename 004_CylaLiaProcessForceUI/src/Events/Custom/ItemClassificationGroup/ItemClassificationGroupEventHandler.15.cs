/*
 * Handles SAP Business One UI events for the "DORBEFEN_ItemClasGrp" form. It suppresses matrix
 * loads while a "Load" counter is positive. After a watched item changes, it passes the form's
 * values through an item classification group document. It resizes the form with dimensions read
 * from its XML definition. OnFormLoadAfter creates the resizer and sets the initialization flag,
 * so the next resize event is skipped and later ones call Resize.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.UI.Events.Helpers;
using System;
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.Core.Helpers;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemClassificationGroup
{
    [EnableEvent("DORBEFEN_ItemClasGrp")]
    class ItemClassificationGroupEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
   {
        public ItemClassificationGroupEventHandler()
        {
            // Item UIDs whose change triggers the form round trip in OnValidateAfter; the list
            // starts empty.
            this.ItemsToValidate = new List<string>();
            this.isFormResizedForInitialization = true;
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var oForm = itemEvent.CurrentForm;
            try
            {
                // "Load" holds how many matrix loads to suppress, counted down by one per load;
                // for example, 2 suppresses two loads and lets the third through. A missing or
                // non-numeric value throws, the exception is swallowed and the load proceeds.
                int loadCounter = Convert.ToInt32(oForm.DataSources.UserDataSources.Item("Load").Value);
                if (loadCounter > 0)
                {
                    this.SetBubbleEvent(false);
                    oForm.DataSources.UserDataSources.Item("Load").Value = (loadCounter - 1).ToString();
                }
            }
            catch { }
        }

        public override void OnItemPressedAfter(string FormUID,ref PItemEvent itemEvent)
        {
            this.SwitchPanel(ref itemEvent);
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemChanged && this.ItemsToValidate.Contains(itemEvent.ItemUID))
            {
                SAPbouiCOM.Form oForm = itemEvent.CurrentForm;
                try
                {
                    // Freezing keeps the form from repainting between reading and writing, and the
                    // finally block unfreezes it even when either step throws.
                    oForm.Freeze(true);
                    // Creates an empty document object, fills it from the form, then writes it
                    // back to the same form.
                    var ItmGroup = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ItemClassificationGroup) as API.Documents.ItemClassificationGroup.IItemClassificationGroup;
                    ((ItmGroup as CylaLia.ProcessForce.API.Core.UIUDOBean)).LoadFromForm(oForm);
                    (ItmGroup as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(oForm);
                }
                catch (Exception ex)
                {
                    // Failures are shown as a short status bar error instead of propagating.
                    ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                }
                finally
                {
                    oForm.Freeze(false);
                }
            }

        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                int configHeight = Helpers.RectangleResizer.GetDefaultHeight(System.Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemClassificationGroup\DORBEFEN_ItemClassificationGroupForm.xml", "DORBEFEN_ItemClasGrp_");
                int configWidth = Helpers.RectangleResizer.GetDefaultWidth(System.Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemClassificationGroup\DORBEFEN_ItemClassificationGroupForm.xml","DORBEFEN_ItemClasGrp_");
                // A zero height or width from the XML falls back to 330 by 520, as does any
                // exception while reading it.
                if (configHeight == 0 || configWidth == 0)
                {
                    this.rectangleResizer = new Helpers.RectangleResizer(330, 520);
                }
                else
                {
                    this.rectangleResizer = new Helpers.RectangleResizer(configHeight, configWidth);
                }
            }
            catch (Exception)
            {
                this.rectangleResizer = new Helpers.RectangleResizer(330, 520);
            }
            // Set after the resizer exists, so the resize caused by loading does not call Resize.
            this.isFormResizedForInitialization = true;
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Before-action events and the first event after initialization are skipped, and the
            // flag is cleared on every call.
            if (!itemEvent.BeforeAction && !this.isFormResizedForInitialization)
            {
                SAPbouiCOM.Form oForm = itemEvent.CurrentForm;
                this.rectangleResizer.Resize(oForm);
            }
            this.isFormResizedForInitialization = false;
        }

        private void SwitchPanel(ref PItemEvent itemEvent)
        {

        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Only events whose FormTypeEx exactly equals the form type reach this handler.
            return itemEvent.FormTypeEx == "DORBEFEN_ItemClasGrp";
        }

    }
}
