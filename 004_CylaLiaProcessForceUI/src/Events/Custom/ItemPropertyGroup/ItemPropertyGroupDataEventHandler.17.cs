/*
 * Handles SAP Business One data events for the item property group form. Each handler creates a
 * new item property group document through the factory and fills it from the form with
 * LoadFromForm. The before-add, before-update and before-delete handlers then validate it and
 * cancel the operation with SetBubbleEvent(false) when validation fails or throws, showing a
 * translated error in the status bar. The after-update and after-load handlers instead write the
 * document back into the form with LoadToForm. No state is kept between events, since every call
 * builds its own document.
 */
using System;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Documents.ItemPropertyGroup;
using CylaLia.Core;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPropertyGroup
{
    [EnableEvent("DORBEFEN_ItemPrpGrp")]
    class ItemPropertyGroupDataEventHandler:ApplicationDataEvent
    {
        public ItemPropertyGroupDataEventHandler()
            : base()
        {

        }
        /// <summary>
        /// The bubble result is whatever LoadToFormBeforeAdd returns, so a false return cancels the
        /// add without a message from this handler. LoadFromForm runs before the try block, so an
        /// exception there is not caught here.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm;
            IItemPropertyGroup tempUdo;

            tempForm = businessObjectInfo.CurrentForm;
            tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemPropertyGroup) as CylaLia.ProcessForce.API.Documents.ItemPropertyGroup.IItemPropertyGroup;
            (tempUdo as UIUDOBean).LoadFromForm(tempForm);

            try
            {
                SetBubbleEvent((tempUdo as UIUDOBean).LoadToFormBeforeAdd(tempForm));
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage(I18N._T("DORBEFEN_ItemPropertyGroup_AddError", Core.Utils.Tools._Tcs(ex.Message)));
                SetBubbleEvent(false);
            }
        }
        /// <summary>
        /// Mirrors the add handler but calls LoadToFormBeforeUpdate, so a false return from it
        /// cancels the update.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm;
            IItemPropertyGroup tempUdo;

            tempForm = businessObjectInfo.CurrentForm;
            tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemPropertyGroup) as CylaLia.ProcessForce.API.Documents.ItemPropertyGroup.IItemPropertyGroup;
            (tempUdo as UIUDOBean).LoadFromForm(tempForm);

            try
            {
                SetBubbleEvent((tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm));
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage(I18N._T("DORBEFEN_ItemPropertyGroup_UpdateError", Core.Utils.Tools._Tcs(ex.Message)));
                SetBubbleEvent(false);
            }
        }
        /// <summary>
        /// Refreshes the form from the stored document after an update and marks the refresh in the
        /// "Load" user data source.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm;
            IItemPropertyGroup tempUdo;

            tempForm = businessObjectInfo.CurrentForm;
            tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemPropertyGroup) as CylaLia.ProcessForce.API.Documents.ItemPropertyGroup.IItemPropertyGroup;
            try
            {
                // Adding a user data source that already exists throws, so the empty catch lets
                // later updates on the same form reuse the existing "Load" source.
                tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch (Exception)
            {
            }
            (tempUdo as UIUDOBean).LoadFromForm(tempForm);
            (tempUdo as UIUDOBean).LoadToForm(tempForm);
            // Set only after LoadToForm has finished. An exception from LoadFromForm or LoadToForm
            // leaves it unchanged.
            tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
        }
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm;
            IItemPropertyGroup tempUdo;

            tempForm = businessObjectInfo.CurrentForm;
            tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemPropertyGroup) as CylaLia.ProcessForce.API.Documents.ItemPropertyGroup.IItemPropertyGroup;
            try
            {
                // Freezing suspends redrawing while the document reads the form. The finally block
                // unfreezes it even when an exception occurs.
                tempForm.Freeze(true);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);

                // When CanDelete returns false, the delete is cancelled and the document's
                // ErrorDescription is passed along as the reason.
                if (!tempUdo.CanDelete())
                    SetBubbleEvent(false, tempUdo.ErrorDescription);
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage(I18N._T("DORBEFEN_ItemPropertyGroup_DeleteError", Core.Utils.Tools._Tcs(ex.Message)));
                SetBubbleEvent(false);
            }
            finally
            {
                tempForm.Freeze(false);
            }
        }
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm;            

            tempForm = businessObjectInfo.CurrentForm;
            try
            {
                // Keeps the form from redrawing while LoadToForm writes values. The finally block
                // always unfreezes it.
                tempForm.Freeze(true);
                IItemPropertyGroup tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemPropertyGroup) as CylaLia.ProcessForce.API.Documents.ItemPropertyGroup.IItemPropertyGroup;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                // Writing values into the form can change its mode. Resetting it to OK mode,
                // except in view mode, keeps the freshly loaded record from appearing modified.
                if (tempForm.Mode != BoFormMode.fm_VIEW_MODE)
                    tempForm.Mode = BoFormMode.fm_OK_MODE;

            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage(I18N._T("DORBEFEN_ItemPropertyGroup_LoadError", Core.Utils.Tools._Tcs(ex.Message)));
                SetBubbleEvent(false);
            }
            finally
            {
                tempForm.Freeze(false);
            }    
        }
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms of type "DORBEFEN_ItemPrpGrp" are handled; this matches the EnableEvent
            // attribute.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_ItemPrpGrp";
        }
    }
}
