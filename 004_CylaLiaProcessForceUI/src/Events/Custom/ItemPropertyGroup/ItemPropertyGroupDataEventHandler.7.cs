/*
 * Handles data events of the item property group form: before add, update and delete it validates
 * the form content, and after update and load it writes data back to the form. Each handler asks
 * UdoFactoryClass for an IItemPropertyGroup document, fills it from the current form with
 * LoadFromForm, and then validates it or writes it back. A before-event is cancelled with
 * SetBubbleEvent(false), and a status bar message is shown when validation throws. Update uses the
 * tempForm and tempUdo fields: OnFormDataUpdateBefore sets them and OnFormDataUpdateAfter reads
 * them, so the after handler relies on the before handler having run for the same update.
 */
using SAPbouiCOM;
using CylaLia.Core.DI.Database.Settings;

using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemPropertyGroup;

using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPropertyGroup
{
    /// <summary>
    /// Ties this handler to the form type "DORBEFEN_ItemPrpGrp"; HandleEvent checks the same string,
    /// so the two must change together.
    /// </summary>
    [EnableEvent("DORBEFEN_ItemPrpGrp")]
    partial class ItemPropertyGroupDataEventHandler : ApplicationDataEvent
    {
        public ItemPropertyGroupDataEventHandler()
        { }

        /// <summary>
        /// LoadToFormBeforeAdd returns a bool that becomes the bubble flag, so a false result stops
        /// the add.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            
            Form form;
            IItemPropertyGroup doc;

            try
            {
                form = businessObjectInfo.CurrentForm;
                // Failures here or in LoadFromForm happen outside the inner try, so they reach the
                // outer catch and are rethrown to the caller with no status message.
                doc = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ItemPropertyGroup) as IItemPropertyGroup;
                (doc as API.Core.UIUDOBean).LoadFromForm(form);
                try
                {
                    SetBubbleEvent((doc as API.Core.UIUDOBean).LoadToFormBeforeAdd(form));
                }
                catch (System.Exception anEx)
                {
                    Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemPropertyGroup_AddError", anEx.Message);
                    SetBubbleEvent(false);
                }
                finally { }
            }
            catch (System.Exception) { throw; }

        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            
            try
            {
                // These fields are kept beyond this call so that OnFormDataUpdateAfter can write
                // the same document back to the same form.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ItemPropertyGroup) as IItemPropertyGroup;
                (tempUdo as API.Core.UIUDOBean).LoadFromForm(tempForm);
                try
                {
                    SetBubbleEvent((tempUdo as API.Core.UIUDOBean).LoadToFormBeforeUpdate(tempForm));
                }
                catch (System.Exception anEx)
                {
                    Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemPropertyGroup_UpdateError", anEx.Message);
                    SetBubbleEvent(false);
                }
                finally { }
            }
            catch (System.Exception) { throw; }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            
            try
            {
                // Add throws if it fails, for example when "Load" already exists from an earlier
                // update of this form. The empty catch ignores that so the value can still be set
                // below.
                try { tempForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 1); }
                catch (System.Exception) { }
                (tempUdo as API.Core.UIUDOBean).LoadToForm(tempForm);
                // This is set only after LoadToForm completes. If LoadToForm throws, the exception
                // is rethrown and "Load" keeps its earlier value.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
            }

            catch (System.Exception) { throw; }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form;
            IItemPropertyGroup doc;

            try
            {
                form = businessObjectInfo.CurrentForm;
                doc = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ItemPropertyGroup) as IItemPropertyGroup;
                try
                {
                    // The form is frozen while it is read, and the finally block always unfreezes
                    // it, even after an error.
                    form.Freeze(true);
                    (doc as API.Core.UIUDOBean).LoadFromForm(form);
                    // When CanDelete is false, the delete is cancelled and the document's
                    // ErrorDescription is passed along as the reason.
                    if (!doc.CanDelete()) SetBubbleEvent(false, doc.ErrorDescription);
                }
                catch (System.Exception anEx)
                {
                    Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemPropertyGroup_DeleteError", anEx.Message);
                    SetBubbleEvent(false);
                }
                finally { form.Freeze(false); }
            }
            catch (System.Exception)
            {

                throw;
            }
        }
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form;
            try
            {
                form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    IItemPropertyGroup doc;
                    doc = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ItemPropertyGroup) as IItemPropertyGroup;
                    (doc as API.Core.UIUDOBean).LoadFromForm(form);
                    (doc as API.Core.UIUDOBean).LoadToForm(form);
                    // A form in view mode keeps that mode. Any other mode is set to OK mode after
                    // the reload.
                    if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                        form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                }
                catch (System.Exception anEx)
                {
                    Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemPropertyGroup_LoadError", anEx.Message);
                    SetBubbleEvent(false);
                }
                finally { form.Freeze(false); }
            }
            catch (System.Exception) { throw; }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from this form type are handled. The string must match the EnableEvent
            // attribute.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_ItemPrpGrp";
        }

    }



}
