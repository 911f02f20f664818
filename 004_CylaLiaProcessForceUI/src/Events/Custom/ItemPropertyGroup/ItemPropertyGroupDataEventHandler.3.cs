/*
 * Handles data events of the item property group form. Before an add, update or delete, it builds
 * a property group document from the form's contents and lets that document check or adjust the
 * form; SetBubbleEvent(false) cancels the event when the check fails or throws. After a load or an
 * update, the document is written back into the form. The update pair shares tempForm and tempUdo,
 * so OnFormDataUpdateAfter depends on OnFormDataUpdateBefore having run first for the same form.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemPropertyGroup;
using CylaLia.ProcessForce.UI.Events.Attributes;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPropertyGroup
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_ItemPrpGrp")]
    class ItemPropertyGroupDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        public ItemPropertyGroupDataEventHandler() : base()
        {
        }
        public override void OnFormDataAddBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            IItemPropertyGroup udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.pfPropertyGroup) as IItemPropertyGroup;
            (udo as UIUDOBean).LoadFromForm(form);
            try
            {
                // The boolean returned by LoadToFormBeforeAdd decides whether the add goes ahead,
                // and false cancels it.
                SetBubbleEvent((udo as UIUDOBean).LoadToFormBeforeAdd(form));
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemPropertyGroup_AddError", e.Message);
                SetBubbleEvent(false);
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // These are stored in fields, not locals, so that OnFormDataUpdateAfter can reuse the
            // same form and document once the update finishes.
            tempForm = businessObjectInfo.CurrentForm;
            tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.pfPropertyGroup) as IItemPropertyGroup;
            (tempUdo as UIUDOBean).LoadFromForm(tempForm);
            try
            {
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
                // Adding the Load data source throws once it already exists on the form. The empty
                // catch makes this step do nothing on the second and later updates.
                tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch (Exception)
            {
            }
            (tempUdo as UIUDOBean).LoadToForm(tempForm);
            // Load is set to 1 only after LoadToForm has refilled the form.
            tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            IItemPropertyGroup udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.pfPropertyGroup) as IItemPropertyGroup;
            try
            {
                // Freezing stops the form from redrawing while it is read. The finally block
                // unfreezes it even when an exception is thrown.
                form.Freeze(true);
                (udo as UIUDOBean).LoadFromForm(form);
                if (!udo.CanDelete())
                {
                    // The document's own error description becomes the message shown when deletion
                    // is refused.
                    SetBubbleEvent(false, udo.ErrorDescription);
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
            Form form = businessObjectInfo.CurrentForm;

            try
            {
                form.Freeze(true);
                IItemPropertyGroup udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.pfPropertyGroup) as IItemPropertyGroup;
                (udo as UIUDOBean).LoadFromForm(form);
                (udo as UIUDOBean).LoadToForm(form);
                // A form in view mode keeps its mode. Any other mode becomes OK mode once the
                // loaded record has been written back into the form.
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
            // The comparison is exact and case-sensitive, so other form types never reach these
            // handlers.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_ItemPrpGrp";
        }
    }
}
