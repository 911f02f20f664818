/*
 * Handles item events for one custom form type. It suppresses matrix-load events while a "Load"
 * counter in the form's user data sources is positive. When one of two registered controls
 * changes, it rereads the form into an item property group document and writes it back. Form load
 * builds a resizer from default dimensions read from the form's XML definition, falling back to
 * 330 by 500. Resize events then stretch the "ipgSubRct" item, except the first one after
 * construction or load, which the initialization flag skips.
 */
using CylaLia.ProcessForce.UI.Events.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbobsCOM;
using SAPbouiCOM;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Customization.Fields.EventArgs;
using CylaLia.ProcessForce.API.Customization.Fields.Interfaces;
using CylaLia.ProcessForce.API.Customization.Fields.Validators;
using CylaLia.ProcessForce.UI.Tools;
using CylaLia.ProcessForce.API.Customization.Fields;
using CylaLia.ProcessForce.API.Customization;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPropertyGroup
{
    [EnableEvent("DORBEFEN_ItemPrpGrp")]
    class ItemPropertyGroupEventHandler : ApplicationItemEvent
    {
        public ItemPropertyGroupEventHandler()
        {
            // Starts true so that the first resize event after construction is skipped.
            isFormResizedForInitialization = true;
            controlsToValidate = new List<string>();
            controlsToValidate.Add("grpCodTbx");
            controlsToValidate.Add("ipgSubMtx");
        }
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form form = itemEvent.CurrentForm;
            try
            {
                // Each suppressed load decrements the counter. For example, a value of 2 cancels
                // two loads and lets the third one through. A missing or non-numeric value throws,
                // and the empty catch lets the event bubble normally.
                int load = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                if (load > 0)
                {
                    form.DataSources.UserDataSources.Item("Load").Value = (load - 1).ToString();
                    SetBubbleEvent(false);
                }
            }
            catch (Exception)
            {
            }
        }


        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Reacts only when the value really changed, and only for the controls added in the
            // constructor.
            if (itemEvent.ItemChanged && controlsToValidate.Contains(itemEvent.ItemUID))
            {
                var form = itemEvent.CurrentForm;
                var itemPropertyGroup = API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.pfUDO_ItemPropertyGroup) as API.Documents.ItemPropertyGroup.IItemPropertyGroup;
                try
                {
                    // Freezing hides the intermediate redraws of the read-then-write round trip,
                    // and the finally block unfreezes the form even if loading fails.
                    form.Freeze(true);
                    ((itemPropertyGroup as CylaLia.ProcessForce.API.Core.UIUDOBean)).LoadFromForm(form);
                    ((itemPropertyGroup as CylaLia.ProcessForce.API.Core.UIUDOBean)).LoadToForm(form);
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemPropertyGroup_FormRefreshError", ex.Message);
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
                var defaultHeight = RectangleResizer.GetDefaultHeight(System.Environment.CurrentDirectory + "/UI/Forms/Custom/ItemPropertyGroup/DORBEFEN_ItemPropertyGroupForm.xml", "DORBEFEN_ItemPrpGrp_");
                var defaultWidth = RectangleResizer.GetDefaultWidth(System.Environment.CurrentDirectory + "/UI/Forms/Custom/ItemPropertyGroup/DORBEFEN_ItemPropertyGroupForm.xml", "DORBEFEN_ItemPrpGrp_");
                // If either dimension reads as zero, both fall back to the fixed 330 by 500 size.
                if (defaultHeight == 0 || defaultWidth == 0)
                    rectangleResizer = new RectangleResizer(330, 500);
                else
                    rectangleResizer = new RectangleResizer(defaultHeight, defaultWidth);
            }
            catch (Exception)
            {
                rectangleResizer = new RectangleResizer(330, 500);
            }
            // Reset so that the next resize event, which may follow loading, does not trigger
            // resizing.
            isFormResizedForInitialization = true;
        }
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // The flag is cleared on every resize event, before-action or after, so only the first
            // event after a reset is skipped.
            if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
            {
                var form = itemEvent.CurrentForm;
                rectangleResizer.Resize(form, "ipgSubRct");

            }
            isFormResizedForInitialization = false;
        }
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Restricts this handler to the form type named in the class attribute.
            return itemEvent.FormTypeEx == "DORBEFEN_ItemPrpGrp";
        }

    }
}
