/*
 * Handles item events for one form type: it counts down a "Load" user data source to cancel matrix
 * loads while that counter is positive, and refreshes the whole form through an item property
 * group object whenever one of two watched controls changes. On form load it builds a resizer from
 * sizes read from the form definition file and sets a flag so that the next resize event is
 * skipped. Every later after-action resize then repositions the "ipgSubRct" rectangle.
 */
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Documents.ItemPropertyGroup;
using CylaLia.ProcessForce.UI.Events.Helpers;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPropertyGroup
{
    [EnableEvent("DORBEFEN_ItemPrpGrp")]
    class ItemPropertyGroupEventHandler : ApplicationItemEvent
    {
        public ItemPropertyGroupEventHandler()
        {
            this.isFormResizedForInitialization = true;
            // Only these two item IDs trigger the form refresh in OnValidateAfter.
            controlsToValidate = new List<string>();
            controlsToValidate.Add("grpCodTbx");
            controlsToValidate.Add("ipgSubMtx");
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;

            try
            {
                // If "Load" is missing or not numeric, the exception is swallowed and the matrix
                // load goes ahead.
                int currentLoadCounter = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);

                if ( currentLoadCounter > 0)
                {
                    form.DataSources.UserDataSources.Item("Load").Value = (currentLoadCounter - 1).ToString();
                    // Cancels this load, so a counter of 2 suppresses the next two matrix loads
                    // and ends at 0.
                    SetBubbleEvent(false);
                }
            }
            catch (Exception)
            {
            }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemChanged && controlsToValidate.Contains(itemEvent.ItemUID))
            {
                var form = itemEvent.CurrentForm;
                var itemPropertyGroup = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemPropertyGroup) as IItemPropertyGroup;
                try
                {
                    // Freezing avoids redraws while the object reads the form and writes it back;
                    // the finally block unfreezes even after an error.
                    form.Freeze(true);
                    (itemPropertyGroup as UIUDOBean).LoadFromForm(form);
                    (itemPropertyGroup as UIUDOBean).LoadToForm(form);
                }
                catch (Exception exc)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemPropertyGroup_FormRefreshError", exc.Message);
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
                int defaultHeight = RectangleResizer.GetDefaultHeight(System.Environment.CurrentDirectory + "/UI/Forms/Custom/ItemPropertyGroup/DORBEFEN_ItemPropertyGroupForm.xml", "DORBEFEN_ItemPrpGrp_");
                int defaultWidth = RectangleResizer.GetDefaultWidth(System.Environment.CurrentDirectory + "/UI/Forms/Custom/ItemPropertyGroup/DORBEFEN_ItemPropertyGroupForm.xml", "DORBEFEN_ItemPrpGrp_");
                // A zero from the file counts as missing, so the fallback of 330 high by 500 wide
                // is used; the constructor takes height first, as below.
                if (defaultHeight == 0 || defaultWidth == 0)
                {
                    rectangleResizer = new RectangleResizer(330, 500);
                }
                else
                {
                    rectangleResizer = new RectangleResizer(defaultHeight, defaultWidth);
                }
            }
            catch
            {
                rectangleResizer = new RectangleResizer(330, 500);
            }
            // Makes the next OnFormResizeAfter call skip resizing.
            isFormResizedForInitialization = true;
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
            {
                var form = itemEvent.CurrentForm;
                rectangleResizer.Resize(form, "ipgSubRct");
            }
            // Cleared on every call, before or after action, so only one resize event is skipped.
            isFormResizedForInitialization = false;
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Events from any other form type are left to other handlers.
            return (itemEvent.FormTypeEx == "DORBEFEN_ItemPrpGrp");
        }
    }
}
