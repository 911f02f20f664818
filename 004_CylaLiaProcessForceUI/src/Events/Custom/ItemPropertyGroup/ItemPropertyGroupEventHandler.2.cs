/*
 * Handles UI item events for forms of type "DORBEFEN_ItemPrpGrp". A "Load" counter held in a user
 * data source cancels matrix loads while it is positive. A changed value in the group code box or
 * the sub matrix makes the handler read an item property group from the form and write it back.
 * Form load sets up a resizer from the form XML's default size, and later resizes move
 * "ipgSubRct". The isFormResizedForInitialization flag makes the first resize after construction
 * or load skip resizing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Tools;
using SAPbouiCOM;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.API.Documents.ItemPropertyGroup;


namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPropertyGroup
{
    [EnableEvent("DORBEFEN_ItemPrpGrp")]
    class ItemPropertyGroupEventHandler : ApplicationItemEvent
    {
        public ItemPropertyGroupEventHandler()
        {
            this.isFormResizedForInitialization = true;
            this.controlsToValidate = new List<string>();
            controlsToValidate.Add("grpCodTbx");
            controlsToValidate.Add("ipgSubMtx");
        }
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form oForm = itemEvent.CurrentForm;
            try
            {

                // Each pass lowers the counter by one and cancels this load. With "2", two loads
                // are cancelled and the third runs. A missing or non-numeric value throws, is
                // swallowed, and the load goes ahead.
                int Load = Convert.ToInt32(oForm.DataSources.UserDataSources.Item("Load").Value);
                if (Load > 0)
                {
                    oForm.DataSources.UserDataSources.Item("Load").Value = (Load - 1).ToString();
                    base.SetBubbleEvent(false);
                }
            }
            catch (Exception )
            { }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemChanged && controlsToValidate.Contains(itemEvent.ItemUID))
            {
                Form oForm = itemEvent.CurrentForm;
                // The document is created with an empty key and only carries form data from
                // LoadFromForm into LoadToForm.
                IItemPropertyGroup oItemPropertyGroup = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.ItemPropertyGroup) as IItemPropertyGroup;
                try
                {
                    // The form is frozen so it does not redraw during the round trip. The finally
                    // block unfreezes it even when loading fails.
                    oForm.Freeze(true);
                    ((UIUDOBean)oItemPropertyGroup).LoadFromForm(oForm);
                    ((UIUDOBean)oItemPropertyGroup).LoadToForm(oForm);
                }
                catch (Exception e)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemPropertyGroup_FormRefreshError", e.Message);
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
                int defaultHeight = RectangleResizer.GetDefaultHeight(System.Environment.CurrentDirectory + @"/UI/Forms/Custom/ItemPropertyGroup/DORBEFEN_ItemPropertyGroupForm.xml", "DORBEFEN_ItemPrpGrp_");
                int defaultWidth = RectangleResizer.GetDefaultWidth(System.Environment.CurrentDirectory + @"/UI/Forms/Custom/ItemPropertyGroup/DORBEFEN_ItemPropertyGroupForm.xml", "DORBEFEN_ItemPrpGrp_");
                // A zero height or width, or any exception while reading the XML, falls back to
                // 330 by 500.
                if (defaultHeight == 0 || defaultWidth == 0)
                    rectangleResizer = new RectangleResizer(330, 500);
                else
                    rectangleResizer = new RectangleResizer(defaultHeight, defaultWidth);
            }
            catch (Exception)
            { rectangleResizer = new RectangleResizer(330, 500); }
            isFormResizedForInitialization = true;
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Only after-action resizes are applied, and never the first one following load. The
            // flag is cleared on every call, including before-action ones.
            if (!(itemEvent.BeforeAction) && !isFormResizedForInitialization)
            {
                Form oForm = itemEvent.CurrentForm;
                rectangleResizer.Resize(oForm, "ipgSubRct");
            }
            isFormResizedForInitialization = false;
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_ItemPrpGrp";
        }
    }
}
