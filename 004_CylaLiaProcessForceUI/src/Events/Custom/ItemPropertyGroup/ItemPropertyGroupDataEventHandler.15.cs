/*
 * Handles the data events of the form whose type is "DORBEFEN_ItemPrpGrp" for item property
 * groups. Each handler creates an item property group document through the factory, fills it from
 * the form with LoadFromForm, and then writes back to the form, checks a rule or lets the document
 * decide whether the event goes on. The update pair shares state: OnFormDataUpdateBefore stores
 * the form and document in tempForm and tempUdo, and OnFormDataUpdateAfter reuses them, so it
 * relies on the before handler having run first.
 */
using System;
using CylaLia.ProcessForce.API.Documents.ItemPropertyGroup;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPropertyGroup
{
    /// <summary>
    /// The form type given here is the same one that HandleEvent compares against.
    /// </summary>
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_ItemPrpGrp")]
    class ItemPropertyGroupDataEventHandler:CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form currentForm = businessObjectInfo.CurrentForm;
            IItemPropertyGroup udo = (CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty,CylaLia.ProcessForce.API.Core.ObjectTypes.ItemPropertyGroupType) as IItemPropertyGroup);
            ((CylaLia.ProcessForce.API.Core.UIUDOBean)udo).LoadFromForm(currentForm);
            try
            {
                // The result of LoadToFormBeforeAdd becomes the bubble flag, so a false value
                // stops the add.
                SetBubbleEvent(((CylaLia.ProcessForce.API.Core.UIUDOBean)udo).LoadToFormBeforeAdd(currentForm));
            }
            catch (Exception exc)
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemPropertyGroup_AddError", exc.Message);
                // Any exception shows a message in the status bar and also cancels the add.
                SetBubbleEvent(false);
            }
        }

        public override void OnFormDataUpdateBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // These are kept in fields rather than locals because OnFormDataUpdateAfter needs the
            // same form and document.
            tempForm = businessObjectInfo.CurrentForm;
            tempUdo = (CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.ItemPropertyGroupType) as IItemPropertyGroup);
            ((CylaLia.ProcessForce.API.Core.UIUDOBean)tempUdo).LoadFromForm(tempForm);
            try
            {
                SetBubbleEvent(((CylaLia.ProcessForce.API.Core.UIUDOBean)tempUdo).LoadToFormBeforeUpdate(tempForm));
            }
            catch (Exception exc)
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemPropertyGroup_UpdateError", exc.Message);
                SetBubbleEvent(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // The empty catch lets a repeated update go on when the "Load" user data source was
            // already added to this form by an earlier call.
            try { tempForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 1); } catch {; }
            ((CylaLia.ProcessForce.API.Core.UIUDOBean)tempUdo).LoadToForm(tempForm);
            // The value is set only after LoadToForm has finished.
            tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
        }

        public override void OnFormDataDeleteBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form currentForm = businessObjectInfo.CurrentForm;
            IItemPropertyGroup udo = (CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.ItemPropertyGroupType) as IItemPropertyGroup);
            try
            {
                // The form is frozen while it is read, and the finally block unfreezes it even
                // after an exception.
                currentForm.Freeze(true);
                ((CylaLia.ProcessForce.API.Core.UIUDOBean)udo).LoadFromForm(currentForm);

                // When CanDelete returns false, the delete is cancelled and the document's
                // ErrorDescription is shown.
                if (!udo.CanDelete())
                    SetBubbleEvent(false, udo.ErrorDescription);
            }
            catch (Exception exc)
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemPropertyGroup_DeleteError", exc.Message);
                SetBubbleEvent(false);
            }
            finally { currentForm.Freeze(false); }
        }

        public override void OnFormDataLoadAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form currentForm = businessObjectInfo.CurrentForm;
            try
            {
                currentForm.Freeze(true);
                IItemPropertyGroup udo = (CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty,CylaLia.ProcessForce.API.Core.ObjectTypes.ItemPropertyGroupType) as IItemPropertyGroup);
                ((CylaLia.ProcessForce.API.Core.UIUDOBean)udo).LoadFromForm(currentForm);
                ((CylaLia.ProcessForce.API.Core.UIUDOBean)udo).LoadToForm(currentForm);
                // After a load, a form that is not in view mode is set to OK mode, and view mode
                // is left as it is.
                if (currentForm.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                    currentForm.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;

            }
            catch (Exception exc)
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemPropertyGroup_LoadError", exc.Message);
                SetBubbleEvent(false);
            }
            finally { currentForm.Freeze(false); }
        }

        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // The handler takes part only when the event's form type matches exactly, and the
            // comparison is case-sensitive.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_ItemPrpGrp";
        }
    }
}
