/*
 * Validates and reloads item property group data on forms of type "DORBEFEN_ItemPrpGrp" around SAP
 * Business One add, update, delete and load events. Each handler builds an item property group
 * document from the factory, fills it from the form with LoadFromForm, and lets the document's
 * result decide through SetBubbleEvent whether the action goes on. OnFormDataUpdateBefore keeps
 * its form and document in tempForm and tempUdo, and OnFormDataUpdateAfter reuses them, so the
 * after-update handler relies on the before-update handler having run first. Exceptions show a
 * status bar error and set the bubble event to false.
 */
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemPropertyGroup;
using SAPbouiCOM;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;

using CylaLia.Core.UI.Tools;

using CylaLia.ProcessForce.API.Core;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPropertyGroup
{
    [EnableEvent("DORBEFEN_ItemPrpGrp")]
    partial class ItemPropertyGroupDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Do not remove (framework use)
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            // A new document is created on every event and filled from the current form, so
            // nothing carries over between adds.
            IItemPropertyGroup udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.outItemPropertyGroup) as IItemPropertyGroup;
            (udo as UIUDOBean).LoadFromForm(form);
            try
            {
                // The add goes ahead only if LoadToFormBeforeAdd returns true; false cancels it.
                SetBubbleEvent((udo as UIUDOBean).LoadToFormBeforeAdd(form));
            }
            catch (System.Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemPropertyGroup_AddError", e.Message);
                SetBubbleEvent(false);
            }
        }
        /// <summary>
        /// Do not remove (framework use)
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            tempForm = businessObjectInfo.CurrentForm;
            // Kept in tempForm and tempUdo so OnFormDataUpdateAfter can write this same document
            // back to this form once the update is saved.
            tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.outItemPropertyGroup) as IItemPropertyGroup;
            (tempUdo as UIUDOBean).LoadFromForm(tempForm);
            try
            {
                SetBubbleEvent((tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm));
            }
            catch (System.Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemPropertyGroup_UpdateError", e.Message);
                SetBubbleEvent(false);
            }
        }
        /// <summary>
        /// Do not remove (framework use)
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Adding "Load" throws if the form already has it from an earlier update; the
                // empty catch ignores that, so the data source is created once and reused.
                tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch (System.Exception)
            {
            }
            (tempUdo as UIUDOBean).LoadToForm(tempForm);
            // "Load" is set to "1" only after LoadToForm has finished writing the document to the
            // form.
            tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
        }
        /// <summary>
        /// Do not remove (framework use)
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            IItemPropertyGroup udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.outItemPropertyGroup) as IItemPropertyGroup;
            try
            {
                // Freezing stops redraws while the form is read; the finally block unfreezes it
                // even when an exception is thrown.
                form.Freeze(true);
                (udo as UIUDOBean).LoadFromForm(form);
                if (!udo.CanDelete())
                {
                    // The delete is cancelled and the document's ErrorDescription is shown as the
                    // reason.
                    SetBubbleEvent(false, udo.ErrorDescription);
                }
            }
            catch (System.Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemPropertyGroup_DeleteError", e.Message);
                SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }
        /// <summary>
        /// Do not remove (framework use)
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IItemPropertyGroup udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.outItemPropertyGroup) as IItemPropertyGroup;
                (udo as UIUDOBean).LoadFromForm(form);
                (udo as UIUDOBean).LoadToForm(form);
                // Forms in view mode are left as they are; any other mode is set to OK so the
                // values that LoadToForm just wrote do not leave the form marked as changed.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    form.Mode = BoFormMode.fm_OK_MODE;

            }
            catch (System.Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemPropertyGroup_LoadError", e.Message);
                SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }
        /// <summary>
        /// Do not remove (framework use)
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms of type "DORBEFEN_ItemPrpGrp" are handled here, the same type named in
            // EnableEvent.
            return (businessObjectInfo.FormTypeEx == "DORBEFEN_ItemPrpGrp");
        }
    }
}
