/*
 * Handles item events for the form type "DORBEFEN_ItemPrpGrp": it blocks a counted number of
 * matrix loads, refreshes the form through an item property group document when a watched control
 * changes, and keeps the rectangle "ipgSubRct" sized to the form. OnFormLoadAfter builds the
 * resizer from default sizes read from the form's XML file, and OnFormResizeAfter uses it. A
 * shared flag makes OnFormResizeAfter skip the first resize after construction or load.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using System;
using System.Collections.Generic;
using System.Linq;
using SAP = SAPbouiCOM;

using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.UI.Events.Helpers;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPropertyGroup
{
    [PostSharp.Patterns.Diagnostics.Log]
    [EnableEvent("DORBEFEN_ItemPrpGrp")]
    internal class ItemPropertyGroupEventHandler : ApplicationItemEvent
    {
        public ItemPropertyGroupEventHandler() : base()
        {
            // Set here so the first resize event is skipped while no resizer exists yet.
            isFormResizedForInitialization = true;
            // Only changes to these two items trigger the refresh in OnValidateAfter.
            controlsToValidate = new List<string>();
            controlsToValidate.Add("grpCodTbx");
            controlsToValidate.Add("ipgSubMtx");
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            SAP.Form form = itemEvent.CurrentForm;
            try
            {
                // The "Load" user data source is a countdown: while it is positive, each matrix
                // load lowers it by one and cancels the event, so 2 becomes 1 and that load is
                // blocked. If the value can't be converted, the empty catch ignores it and the
                // load goes ahead.
                int toLoad = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                if (toLoad > 0) { form.DataSources.UserDataSources.Item("Load").Value = (toLoad - 1).ToString(); SetBubbleEvent(false); }
            }
            catch (Exception) { }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemChanged && controlsToValidate.Contains(itemEvent.ItemUID))
                {
                    SAP.Form form = itemEvent.CurrentForm;

                    // A new document reads the form and then writes back to it, which redraws the
                    // shown values from the form's own data.
                    var document = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.prpgrp) as API.Documents.ItemPropertyGroup.IItemPropertyGroup;
                    try
                    {
                        // Freezing stops redraws during the round-trip, and the finally block
                        // always unfreezes the form, even after an error.
                        form.Freeze(true);
                        (document as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                        (document as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);
                    }
                    catch (Exception e)
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemPropertyGroup_FormRefreshError", e.Message);
                    }
                    finally { form.Freeze(false); }
                }
                else { return; }
            }
            catch (Exception) { throw; }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                int defHeight = RectangleResizer.GetDefaultHeight(System.Environment.CurrentDirectory + "/UI/Forms/Custom/ItemPropertyGroup/DORBEFEN_ItemPropertyGroupForm.xml", "DORBEFEN_ItemPrpGrp_");
                int defWidth = RectangleResizer.GetDefaultWidth(System.Environment.CurrentDirectory + "/UI/Forms/Custom/ItemPropertyGroup/DORBEFEN_ItemPropertyGroupForm.xml", "DORBEFEN_ItemPrpGrp_");
                // A zero for either dimension counts as unreadable defaults, so 330 by 500 is
                // used, as it is on any exception.
                if (defHeight == 0 || defWidth == 0)
                {
                    this.rectangleResizer = new RectangleResizer(330, 500);
                }
                else
                {
                    this.rectangleResizer = new RectangleResizer(defHeight, defWidth);
                }
            }
            catch (Exception) { this.rectangleResizer = new RectangleResizer(330, 500); }

            // Makes the resize event that follows the load skip resizing.
            this.isFormResizedForInitialization = true;
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Resizes only in the after phase and only when no skip is pending. The flag is
            // cleared on every call, so exactly one resize is skipped.
            if (!itemEvent.BeforeAction && !this.isFormResizedForInitialization)
            {
                SAP.Form form = itemEvent.CurrentForm;
                this.rectangleResizer.Resize(form, "ipgSubRct");
            }
            this.isFormResizedForInitialization = false;
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_ItemPrpGrp";
        }
    }
}
