/*
 * Handles SAP Business One item events for the form type "DORBEFEN_ItemPrpGrp", which HandleEvent
 * uses as its filter. A user data source named "Load" works as a countdown that cancels
 * matrix-load events while it is positive. Form load builds a rectangle resizer from the form
 * XML's default size, and later resizes use it. Changes to listed controls refresh the form by
 * reading the document from it and writing it back.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemPropertyGroup;
using CylaLia.ProcessForce.UI.Events.Helpers;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPropertyGroup
{
    [EnableEvent("DORBEFEN_ItemPrpGrp")]
    internal class ItemPropertyGroupEventHandler : ApplicationItemEvent
    {
        public ItemPropertyGroupEventHandler()
        {
            // Starting true makes OnFormResizeAfter skip the first resize after construction.
            isFormResizedForInitialization = true;
            // Only changes to these item UIDs trigger the refresh in OnValidateAfter.
            controlsToValidate = new List<string>();
            controlsToValidate.Add("grpCodTbx");
            controlsToValidate.Add("ipgSubMtx");
        }

        [Log]
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            try
            {
                // With "Load" at "2" it becomes "1" and this load is cancelled. At "0" the load
                // proceeds. A missing or non-numeric value throws and is ignored, so the load goes
                // ahead.
                int currentLoadLevel = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                if (currentLoadLevel > 0)
                {
                    form.DataSources.UserDataSources.Item("Load").Value = (currentLoadLevel - 1).ToString();
                    this.SetBubbleEvent(false);
                }
            }
            catch (Exception)
            {
            }
        }

        [Log]
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // check if item that invoked the event is on the controls list
            if (itemEvent.ItemChanged && controlsToValidate.Contains(itemEvent.ItemUID))
            {
                Form form = itemEvent.CurrentForm;
                IItemPropertyGroup document = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ItemPropertyGroup) as IItemPropertyGroup;
                try
                {
                    // Freezing hides the redraw between loading from the form and back into it;
                    // the finally block unfreezes even when the refresh fails.
                    form.Freeze(true);
                    (document as API.Core.UIUDOBean).LoadFromForm(form);
                    (document as API.Core.UIUDOBean).LoadToForm(form);
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemPropertyGroup_FormRefreshError", new object[] { ex.Message });
                }
                finally
                {
                    form.Freeze(false);
                }
            }
        }

        [Log]
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // The default size comes from the form definition under the working directory.
                // Either value being 0, or a read error, falls back to 330 by 500.
                int defaultHeight = RectangleResizer.GetDefaultHeight(Environment.CurrentDirectory + "/UI/Forms/Custom/ItemPropertyGroup/DORBEFEN_ItemPropertyGroupForm.xml", "DORBEFEN_ItemPrpGrp_");
                int defaultWidth = RectangleResizer.GetDefaultWidth(Environment.CurrentDirectory + "/UI/Forms/Custom/ItemPropertyGroup/DORBEFEN_ItemPropertyGroupForm.xml", "DORBEFEN_ItemPrpGrp_");
                if (defaultHeight == 0 || defaultWidth == 0)
                {
                    this.rectangleResizer = new RectangleResizer(330, 500);
                }
                else
                {
                    this.rectangleResizer = new RectangleResizer(defaultHeight, defaultWidth);
                }
            }
            catch (Exception)
            {
                this.rectangleResizer = new RectangleResizer(330, 500);
            }
            // Setting the flag again means the resize that follows loading does not re-lay out the
            // rectangle.
            this.isFormResizedForInitialization = true;
        }

        [Log]
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Only after-action resizes, other than the first one after initialization, resize
            // "ipgSubRct". The flag is cleared on every call.
            if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
            {
                Form form = itemEvent.CurrentForm;
                rectangleResizer.Resize(form, new string[] { "ipgSubRct" });
            }
            isFormResizedForInitialization = false;
        }

        [Log]
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return (itemEvent.FormTypeEx == "DORBEFEN_ItemPrpGrp");
        }
    }
}
