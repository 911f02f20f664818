/*
 * Handles item events for forms of type "DORBEFEN_ItemPrpGrp". While the "Load" user data source
 * holds a positive count, matrix loads are held back. When a watched control changes, the form is
 * refreshed through a new item property group document. On form load, a resizer is built from the
 * form XML's default size, falling back to 330 by 500. The isFormResizedForInitialization flag,
 * set by the constructor and by form load, makes the first resize after load skip resizing.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ItemPropertyGroup;
using CylaLia.ProcessForce.UI.Events.FormInitializers;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.UI.Events.Helpers;
using Xml.FormParser.SAP;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPropertyGroup
{
    [EnableEvent("DORBEFEN_ItemPrpGrp")]
    internal class ItemPropertyGroupEventHandler : ApplicationItemEvent
    {
        public ItemPropertyGroupEventHandler()
        {
            // Set here so the resize event that comes with opening the form does not resize the
            // rectangle.
            isFormResizedForInitialization = true;
            controlsToValidate = new List<string>();
            controlsToValidate.Add("grpCodTbx");
            controlsToValidate.Add("ipgSubMtx");
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form oForm = itemEvent.CurrentForm;
            try
            {
                // Counts down one cancelled load per event, e.g. "2" becomes "1" and this load
                // stops, while "0" lets it run. If the value cannot be converted, the exception is
                // swallowed and the load goes ahead.
                int beber = Convert.ToInt32(oForm.DataSources.UserDataSources.Item("Load").Value);
                if(beber > 0)
                {
                    oForm.DataSources.UserDataSources.Item("Load").Value = (beber - 1).ToString();
                    SetBubbleEvent(false);
                }
            } catch(Exception ex) 
            {
            }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Runs only when the item's value changed and the item is one of the two listed in the
            // constructor.
            if (itemEvent.ItemChanged && controlsToValidate.Contains(itemEvent.ItemUID))
            {
                Form form = itemEvent.CurrentForm;
                var itemPropertyGroup = (Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OItemPropertyGroup)) as IItemPropertyGroup;
                try
                {
                    // Freezing keeps the form from redrawing between reading and writing back, and
                    // the finally block unfreezes it even when the load fails.
                    form.Freeze(true);
                    (itemPropertyGroup as UIUDOBean).LoadFromForm(form);
                    (itemPropertyGroup as UIUDOBean).LoadToForm(form);
                }
                catch (System.Exception ex)
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemPropertyGroup_FormRefreshError", ex.Message);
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
                int height = RectangleResizer.GetDefaultHeight(Environment.CurrentDirectory + "/UI/Forms/Custom/ItemPropertyGroup/DORBEFEN_ItemPropertyGroupForm.xml", "DORBEFEN_ItemPrpGrp_");
                int width = RectangleResizer.GetDefaultWidth(Environment.CurrentDirectory + "/UI/Forms/Custom/ItemPropertyGroup/DORBEFEN_ItemPropertyGroupForm.xml", "DORBEFEN_ItemPrpGrp_");
                // A zero height or width from the XML is treated like a failed read and gets the
                // 330 by 500 fallback.
                if (height == 0 || width == 0)
                    rectangleResizer = new RectangleResizer(330, 500);
                else
                    rectangleResizer = new RectangleResizer(height, width);
            }
            catch (Exception ex)
            {
                rectangleResizer = new RectangleResizer(330, 500);
            }
            isFormResizedForInitialization = true;
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Resizes only after the action and only when the flag is clear; every call then
            // clears the flag, so just one resize is skipped.
            if (!(itemEvent.BeforeAction || isFormResizedForInitialization))
                rectangleResizer.Resize(itemEvent.CurrentForm, "ipgSubRct");
            isFormResizedForInitialization = false;
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return (itemEvent.FormTypeEx == "DORBEFEN_ItemPrpGrp");
        }

    }
}
