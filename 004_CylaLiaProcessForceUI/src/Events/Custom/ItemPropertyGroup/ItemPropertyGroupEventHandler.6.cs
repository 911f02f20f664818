/*
 * Handles item events for the form type "DORBEFEN_ItemPrpGrp". It cancels a counted number of
 * matrix-load events and rebuilds the form from a fresh item property group document when either
 * of two watched controls changes. It also resizes one rectangle item when the form is resized.
 * The form-load handler builds the resizer that the resize handler uses. A shared flag makes the
 * resize event that follows construction or form load skip resizing.
 */
using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Documents.ItemPropertyGroup;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPropertyGroup
{
    [EnableEvent("DORBEFEN_ItemPrpGrp")]
    class ItemPropertyGroupEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// The flag starts true, so the first resize event is skipped; only these two item UIDs
        /// trigger a refresh in OnValidateAfter.
        /// </summary>
        public ItemPropertyGroupEventHandler()
        {
            isFormResizedForInitialization = true;
            controlsToValidate = new List<string>();
            controlsToValidate.Add("grpCodTbx");
            controlsToValidate.Add("ipgSubMtx");
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            try
            {
                // The "Load" user data source works as a countdown: a value of 2 cancels two
                // matrix loads and leaves 0, after which loads proceed. A parse or lookup failure
                // is ignored, so the event proceeds.
                var load = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                if (load > 0)
                {
                    form.DataSources.UserDataSources.Item("Load").Value = (load - 1).ToString();
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex) { }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemChanged && controlsToValidate.Contains(itemEvent.ItemUID))
            {
                var form = itemEvent.CurrentForm;               
                // A new document reads the form and writes itself back, so the form shows the
                // document's recomputed values.
                var itemPropertyGroup = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ipgUDO) as IItemPropertyGroup;
                try
                {
                    // Freezing hides intermediate redraws, and the finally block unfreezes even
                    // when loading fails.
                    form.Freeze(true);
                    (itemPropertyGroup as UIUDOBean).LoadFromForm(form);
                    (itemPropertyGroup as UIUDOBean).LoadToForm(form);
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
                // The default size comes from the form XML under the working directory; a zero
                // height or width, or any exception, falls back to 330 by 500.
                var defHeight = Helpers.RectangleResizer.GetDefaultHeight(Environment.CurrentDirectory + "/UI/Forms/Custom/ItemPropertyGroup/DORBEFEN_ItemPropertyGroupForm.xml", "DORBEFEN_ItemPrpGrp_");
                var defWidth = Helpers.RectangleResizer.GetDefaultWidth(Environment.CurrentDirectory + "/UI/Forms/Custom/ItemPropertyGroup/DORBEFEN_ItemPropertyGroupForm.xml", "DORBEFEN_ItemPrpGrp_");
                if (defHeight == 0 || defWidth == 0)
                    rectangleResizer = new Helpers.RectangleResizer(330, 500); // predefined
                else
                    rectangleResizer = new Helpers.RectangleResizer(defHeight, defWidth);
            }
            catch (Exception ex)
            {
                rectangleResizer = new Helpers.RectangleResizer(330, 500); // predefined
            }
            // Marks the next resize event as part of initialization so it is skipped.
            this.isFormResizedForInitialization = true;            
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Only after-action events resize, and only once the flag is cleared. Every call
            // clears it, so exactly one event is skipped each time it is set.
            if (!itemEvent.BeforeAction && !this.isFormResizedForInitialization)
            {
                var form = itemEvent.CurrentForm;
                rectangleResizer.Resize(form, new string[] { "ipgSubRct" });
            }
            this.isFormResizedForInitialization = false;            
        }


        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_ItemPrpGrp";
        }
    }
}
