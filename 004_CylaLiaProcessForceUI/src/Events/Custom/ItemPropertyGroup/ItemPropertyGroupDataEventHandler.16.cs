/*
 * Validates and refreshes item property group forms of type DORBEFEN_ItemPrpGrp around SAP
 * Business One add, update, delete and load data events. Each handler builds an item property
 * group document from the factory, fills it from the current form with LoadFromForm, then writes
 * back or checks it. A before-event cancels the form action through SetBubbleEvent(false), with a
 * status bar error when an exception occurs. Update-before stores the form and document in the
 * tempForm and tempUdo fields, which update-after reads, so the after-event relies on the
 * before-event having run first on the same handler.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPropertyGroup
{
    using System;

    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.UI.Tools;
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.API.Core.Factory;
    using CylaLia.ProcessForce.API.Documents.ItemPropertyGroup;
    using CylaLia.ProcessForce.API.Documents.ItemPropertyGroup.Items;

    using SAPbouiCOM;

    [EnableEvent("DORBEFEN_ItemPrpGrp")]

    internal partial class ItemPropertyGroupDataEventHandler : ApplicationDataEvent
    {
        public ItemPropertyGroupDataEventHandler()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            var udoIpg = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IPG) as IItemPropertyGroup;
            (udoIpg as UIUDOBean).LoadFromForm(form);
            try
            {
                // The boolean returned by LoadToFormBeforeAdd decides whether the add goes ahead.
                SetBubbleEvent( (udoIpg as UIUDOBean).LoadToFormBeforeAdd(form));
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemPropertyGroup_AddError", e.Message);
                SetBubbleEvent(false);
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Kept in fields, not locals, because OnFormDataUpdateAfter writes this same document
            // back to this same form.
            tempForm = businessObjectInfo.CurrentForm;

            tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IPG) as IItemPropertyGroup;
            (tempUdo as UIUDOBean).LoadFromForm(tempForm);

            try
            {
                // The update is allowed only when LoadToFormBeforeUpdate returns true.
                SetBubbleEvent((tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm));
            }
          
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemPropertyGroup_UpdateError", e.Message);
                SetBubbleEvent(false);
            }
        }


        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Any exception from Add is ignored, so a later update on the same form, where
                // this source may already exist, still reaches the assignment below.
                this.tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch (Exception)
            {
            }
            (tempUdo as UIUDOBean).LoadToForm(tempForm);

            // Set only after LoadToForm has written the stored values back to the form.
            tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;

            var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IPG) as IItemPropertyGroup;

            try
            {
                // Freezing is undone in the finally block, so the form is released even when
                // loading or the check throws.
                form.Freeze(true);
                (udo as UIUDOBean).LoadFromForm(form);

                if (!udo.CanDelete())
                {
                    // Cancels the delete and passes the document's own error text as the reason.
                    SetBubbleEvent(false,udo.ErrorDescription);
                }
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemPropertyGroup_DeleteError", e.Message);
                SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;

            try
            {
                form.Freeze(true);
                var temp = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IPG) as IItemPropertyGroup;

                (temp as UIUDOBean).LoadFromForm(form);

                (temp as UIUDOBean).LoadToForm(form);
                // A form in view mode keeps that mode, and any other mode is set to OK after the
                // values are written back.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    form.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemPropertyGroup_LoadError", e.Message);
                SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from this form type are handled, and all others are skipped.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_ItemPrpGrp";
        }
    }
}
