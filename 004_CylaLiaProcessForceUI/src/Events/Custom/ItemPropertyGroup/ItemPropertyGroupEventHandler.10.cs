/*
 * Handles UI events for "DORBEFEN_ItemPrpGrp" forms: it blocks matrix loads while the form's
 * "Load" counter is positive, refreshes the form from an item property group document when a
 * watched control changes, and resizes a rectangle when the form is resized. OnFormLoadAfter
 * builds the resizer and sets a flag that makes OnFormResizeAfter skip the next resize, and
 * OnFormResizeAfter then clears it.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPropertyGroup
{
    [EnableEvent("DORBEFEN_ItemPrpGrp")]
    internal class ItemPropertyGroupEventHandler : ApplicationItemEvent
    {
        public ItemPropertyGroupEventHandler()
        {
            // Set here as well, so a resize that arrives before OnFormLoadAfter runs is skipped.
            isFormResizedForInitialization = true;
            controlsToValidate = new List<string>();
            controlsToValidate.Add("grpCodTbx");
            controlsToValidate.Add("ipgSubMtx");
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form oForm = itemEvent.CurrentForm;

            try
            {
                // The counter blocks that many loads: a value of 2 blocks the next two, writing
                // back 1 and then 0. If the data source is missing or not numeric, the exception
                // is swallowed and the load goes ahead.
                int iLoad = Convert.ToInt32(oForm.DataSources.UserDataSources.Item("Load").Value);
                if (iLoad > 0)
                {
                    oForm.DataSources.UserDataSources.Item("Load").Value = (iLoad - 1).ToString();
                    SetBubbleEvent(false);
                    return;
                }
            }
            catch (Exception) { }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Only reacts when the value actually changed in one of the two controls listed in the
            // constructor.
            if (itemEvent.ItemChanged && controlsToValidate.Contains(itemEvent.ItemUID))
            {
                SAPbouiCOM.Form oForm = itemEvent.CurrentForm;
                var itemPropertyGroup = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.ItemPropertyGroup) as CylaLia.ProcessForce.API.Documents.ItemPropertyGroup.IItemPropertyGroup;
                try
                {
                    // The document reads the form and writes itself back, so the form is refreshed
                    // from the document's view of the data. Freezing hides the redraw, and the
                    // finally block unfreezes even on error.
                    oForm.Freeze(true);
                    ((object)itemPropertyGroup as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(oForm);
                    ((object)itemPropertyGroup as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(oForm);
                }
                catch (Exception Exc)
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemPropertyGroup_FormRefreshError", Exc.Message);
                }
                finally { oForm.Freeze(false); }
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // The size is read from the form XML under the current directory. If either
                // dimension is 0 or reading throws, the fallback is 330 by 500.
                int Height = Events.Helpers.RectangleResizer.GetDefaultHeight(System.Environment.CurrentDirectory + @"/UI/Forms/Custom/ItemPropertyGroup/DORBEFEN_ItemPropertyGroupForm.xml", "DORBEFEN_ItemPrpGrp_");
                int Width = Events.Helpers.RectangleResizer.GetDefaultWidth(System.Environment.CurrentDirectory + @"/UI/Forms/Custom/ItemPropertyGroup/DORBEFEN_ItemPropertyGroupForm.xml", "DORBEFEN_ItemPrpGrp_");
                if (Height == 0 || Width == 0)
                    rectangleResizer = new Events.Helpers.RectangleResizer(330, 500);
                else
                    rectangleResizer = new Events.Helpers.RectangleResizer(Height, Width);
            }
            catch (Exception)
            {
                rectangleResizer = new Events.Helpers.RectangleResizer(330, 500);
            }
            isFormResizedForInitialization = true;
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Only after the action, and never for the first resize after load.
            if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
            {
                SAPbouiCOM.Form oForm = itemEvent.CurrentForm;
                rectangleResizer.Resize(oForm, new string[] { "ipgSubRct" });
            }
            isFormResizedForInitialization = false;
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_ItemPrpGrp";
        }
    }
}
