/*
 * Handles UI events for the "DORBEFEN_ItemPrpGrp" form, which HandleEvent restricts it to. A
 * "Load" counter in the form's user data sources makes matrix loads be skipped while it is
 * positive. When a watched control changes, the form is refreshed through a new item property
 * group document. OnFormLoadAfter builds the resizer from the form XML's default size, and the
 * isFormResizedForInitialization flag makes the first resize event after construction or load pass
 * without resizing.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemPropertyGroup;
using CylaLia.ProcessForce.UI.Events.Helpers;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPropertyGroup
{
    [EnableEvent("DORBEFEN_ItemPrpGrp")]
    internal class ItemPropertyGroupEventHandler : ApplicationItemEvent
    {
        public ItemPropertyGroupEventHandler()
        {
            // Set here so that a resize event arriving before OnFormLoadAfter, while
            // rectangleResizer is not yet built, is skipped.
            this.isFormResizedForInitialization = true;
            this.controlsToValidate = new List<string>();
            this.controlsToValidate.Add("grpCodTbx");
            this.controlsToValidate.Add("ipgSubMtx");
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            try
            {
                // A non-numeric value makes Convert throw; the empty catch then lets the load
                // proceed.
                int load = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                if (load > 0)
                {
                    // Counts down one skipped load per event: a value of "2" becomes "1" and this
                    // load is cancelled, while at "0" the load goes through.
                    form.DataSources.UserDataSources.Item("Load").Value = (load - 1).ToString();
                    this.SetBubbleEvent(false);
                }
            }
            catch (Exception)
            {
            }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Only a real change in "grpCodTbx" or "ipgSubMtx" triggers the refresh.
                if (itemEvent.ItemChanged && controlsToValidate.Contains(itemEvent.ItemUID))
                {
                    var form = itemEvent.CurrentForm;
                    var ItemPropertyGroup = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemPropertyGroup) as IItemPropertyGroup;
                    try
                    {
                        // The document reads the form's current values and writes them back, and
                        // freezing avoids redraws between the two steps. The finally block
                        // unfreezes even on failure.
                        form.Freeze(true);
                        (ItemPropertyGroup as UIUDOBean).LoadFromForm(form);
                        (ItemPropertyGroup as UIUDOBean).LoadToForm(form);
                    }
                    catch (Exception e)
                    {
                        // Refresh errors go to the status bar and are not rethrown.
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemPropertyGroup_FormRefreshError", e.Message);
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                int defaultFormHeight = RectangleResizer.GetDefaultHeight(Environment.CurrentDirectory + "/UI/Forms/Custom/ItemPropertyGroup/DORBEFEN_ItemPropertyGroupForm.xml", "DORBEFEN_ItemPrpGrp_");
                int defaultFormWidth = RectangleResizer.GetDefaultWidth(Environment.CurrentDirectory + "/UI/Forms/Custom/ItemPropertyGroup/DORBEFEN_ItemPropertyGroupForm.xml", "DORBEFEN_ItemPrpGrp_");
                // A zero for either dimension falls back to 330 by 500, the same size used when
                // reading the XML throws.
                if (defaultFormHeight == 0 || defaultFormWidth == 0)
                    rectangleResizer = new RectangleResizer(330, 500);
                else
                    rectangleResizer = new RectangleResizer(defaultFormHeight, defaultFormWidth);
            }
            catch (Exception)
            {
                rectangleResizer = new RectangleResizer(330, 500);
            }
            this.isFormResizedForInitialization = true;
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (!itemEvent.BeforeAction && !this.isFormResizedForInitialization)
            {
                var form = itemEvent.CurrentForm;
                // Only the "ipgSubRct" rectangle is resized.
                rectangleResizer.Resize(form, new string[] { "ipgSubRct" });
            }
            // Cleared on every call, including before-action events, so only the first resize
            // after a load is skipped.
            this.isFormResizedForInitialization = false;
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_ItemPrpGrp";
        }
    }
}
