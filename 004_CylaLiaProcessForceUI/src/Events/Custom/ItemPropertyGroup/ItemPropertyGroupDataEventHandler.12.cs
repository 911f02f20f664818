/*
 * Handles data events for forms of type "DORBEFEN_ItemPrpGrp": before add, update and delete, and
 * after update and load. Each handler creates a new item property group document from the factory
 * and fills it from the current form with LoadFromForm. It then either lets the document check the
 * operation or writes the document back to the form. Before-handlers report their outcome through
 * SetBubbleEvent, and pass false after showing a status-bar error keyed by the operation whenever
 * a step throws. No state is kept between calls.
 */
using System;
using CylaLia.ProcessForce.API.Documents.ItemPropertyGroup;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPropertyGroup
{
    [EnableEvent("DORBEFEN_ItemPrpGrp")]
    class ItemPropertyGroupDataEventHandler:ApplicationDataEvent
    {

        public ItemPropertyGroupDataEventHandler():base()
        {

        }

        #region REGION EVENTS
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;
            // The document is created with an empty key, so its contents come only from the
            // LoadFromForm call that follows.
            IItemPropertyGroup tempUdo = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ItemPropertyGroup) as IItemPropertyGroup;
            (tempUdo as API.Core.UIUDOBean).LoadFromForm(tempForm);
            try
            {
                // The boolean returned by LoadToFormBeforeAdd becomes the bubble flag, so that
                // result decides whether the add goes on.
                SetBubbleEvent((tempUdo as API.Core.UIUDOBean).LoadToFormBeforeAdd(tempForm));
            }
            catch (Exception error)
            {
                // The exception text is the single format argument for the add error message.
                Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemPropertyGroup_AddError", new object[] { error.Message });
                SetBubbleEvent(false);
            }

        }
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;
            IItemPropertyGroup tempUdo = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ItemPropertyGroup) as IItemPropertyGroup;
            (tempUdo as API.Core.UIUDOBean).LoadFromForm(tempForm);
            try
            {
                // Same pattern as add: the update proceeds only if LoadToFormBeforeUpdate returns
                // true.
                SetBubbleEvent((tempUdo as API.Core.UIUDOBean).LoadToFormBeforeUpdate(tempForm));
            }
            catch (Exception error)
            {
                Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemPropertyGroup_UpdateError", new object[] { error.Message });
                SetBubbleEvent(false);
            }
        }
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;
            IItemPropertyGroup tempUdo = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ItemPropertyGroup) as IItemPropertyGroup;
            (tempUdo as API.Core.UIUDOBean).LoadFromForm(tempForm);
            try
            {
                // Adding a user data source with an id the form already has throws, so the empty
                // catch lets a later update of the same form reuse the existing "Load" source.
                tempForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch (Exception)
            {
            }
            (tempUdo as API.Core.UIUDOBean).LoadToForm(tempForm);
            // "Load" is set to "1" only after LoadToForm has returned.
            tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
        }
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;
            IItemPropertyGroup tempUdo = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ItemPropertyGroup) as IItemPropertyGroup;
            try
            {
                // Redraw is suspended while the document is read, and the finally block unfreezes
                // the form even when loading or CanDelete throws.
                tempForm.Freeze(true);
                (tempUdo as API.Core.UIUDOBean).LoadFromForm(tempForm);
                // When CanDelete returns false, the document's ErrorDescription is passed along
                // with the false flag.
                if (!tempUdo.CanDelete())
                    SetBubbleEvent(false, tempUdo.ErrorDescription);
            }
            catch (Exception ex)
            {
                Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemPropertyGroup_DeleteError", new object[] { ex.Message });
                SetBubbleEvent(false);
            }
            finally
            {
                tempForm.Freeze(false);
            }
        }
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                IItemPropertyGroup tempUdo = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ItemPropertyGroup) as IItemPropertyGroup;
                (tempUdo as API.Core.UIUDOBean).LoadFromForm(tempForm);
                (tempUdo as API.Core.UIUDOBean).LoadToForm(tempForm);
                // A form in view mode keeps that mode; any other mode is reset to OK after the
                // reload.
                if (tempForm.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                    tempForm.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception ex)
            {
                Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemPropertyGroup_LoadError", new object[] { ex.Message });
                SetBubbleEvent(false);
            }
            finally
            {
                tempForm.Freeze(false);
            }
        }
        #endregion
        /// <summary>
        /// Only events whose FormTypeEx equals the id in the EnableEvent attribute reach these
        /// handlers.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
            => businessObjectInfo.FormTypeEx == "DORBEFEN_ItemPrpGrp";
    }
}
