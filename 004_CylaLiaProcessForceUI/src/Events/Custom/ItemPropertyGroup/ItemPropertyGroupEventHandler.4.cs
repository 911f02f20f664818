/*
 * Handles SAP Business One item events for forms of type "DORBEFEN_ItemPrpGrp". A "Load" counter
 * in the form's user data sources can hold back matrix loads. After a watched field changes, the
 * form is rebuilt from an item property group document. Form load builds a RectangleResizer that
 * later resize events use. The isFormResizedForInitialization flag is set by the constructor and
 * form load and cleared by resize, so the resize right after initialization is skipped.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemPropertyGroup;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPropertyGroup
{
    [EnableEvent("DORBEFEN_ItemPrpGrp")]
    internal class ItemPropertyGroupEventHandler : ApplicationItemEvent
    {
        public ItemPropertyGroupEventHandler()
        {
            isFormResizedForInitialization = true;
            // Only changes in these item UIDs trigger the form refresh in OnValidateAfter.
            controlsToValidate = new List<string>();
            controlsToValidate.Add("grpCodTbx");
            controlsToValidate.Add("ipgSubMtx");
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;

            int num = 0;
            try
            {
                // A non-numeric or missing "Load" value throws here, and the empty catch leaves
                // the event untouched.
                num = System.Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                // With Load = 2, this call writes 1 and stops bubbling, the next writes 0, and
                // later calls do nothing.
                if (num > 0)
                {
                    form.DataSources.UserDataSources.Item("Load").Value = (num - 1).ToString();
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception)
            {
            }
        }


        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Both conditions must hold, so validation without a change, or on other items, does
            // nothing.
            if (itemEvent.ItemChanged && controlsToValidate.Contains(itemEvent.ItemUID))
            {
                Form form = itemEvent.CurrentForm;
                IItemPropertyGroup doc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.oItemPropertyGroup) as IItemPropertyGroup;
                try
                {
                    // The form is frozen for the read-then-write round trip, and finally unfreezes
                    // it even when loading fails.
                    form.Freeze(true);
                    (doc as UIUDOBean).LoadFromForm(form);
                    (doc as UIUDOBean).LoadToForm(form);
                }
                catch (System.Exception e)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemPropertyGroup_FormRefreshError", new object[] { e.Message });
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
                int defaultHeight = Events.Helpers.RectangleResizer.GetDefaultHeight(System.Environment.CurrentDirectory + "/UI/Forms/Custom/ItemPropertyGroup/DORBEFEN_ItemPropertyGroupForm.xml", "DORBEFEN_ItemPrpGrp_");
                int defaultWidth = Events.Helpers.RectangleResizer.GetDefaultWidth(System.Environment.CurrentDirectory + "/UI/Forms/Custom/ItemPropertyGroup/DORBEFEN_ItemPropertyGroupForm.xml", "DORBEFEN_ItemPrpGrp_");
                // A height or width of 0 counts as missing, and the 330 by 500 fallback is used,
                // as it is when reading throws.
                if (defaultHeight == 0 || defaultWidth == 0)
                {
                    rectangleResizer = new Events.Helpers.RectangleResizer(330, 500);
                }
                else
                {
                    rectangleResizer = new Events.Helpers.RectangleResizer(defaultHeight, defaultWidth);
                }
            }
            catch (System.Exception)
            {
                rectangleResizer = new Events.Helpers.RectangleResizer(330, 500);
            }
            // Re-armed so that the first resize after loading does not rescale the rectangle.
            isFormResizedForInitialization = true;
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Runs only after the action and never for the resize that follows initialization.
            if (itemEvent.BeforeAction == false && isFormResizedForInitialization == false)
            {
                Form form = itemEvent.CurrentForm;
                rectangleResizer.Resize(form, new string[] { "ipgSubRct" });
            }
            // Cleared on every call, so every later resize is applied.
            isFormResizedForInitialization = false;
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_ItemPrpGrp";
        }
    }
}
