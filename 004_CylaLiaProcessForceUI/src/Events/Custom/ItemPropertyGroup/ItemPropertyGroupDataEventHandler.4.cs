/*
 * Handles add, update, delete and load data events for forms whose type is "DORBEFEN_ItemPrpGrp".
 * Each handler creates an item property group document through UdoFactoryClass and fills it from
 * the form. The before-handlers then validate it and decide whether the event goes on, while the
 * after-handlers write it back to the form. The update-before handler keeps its form and document
 * in tempForm and tempUdo, and the update-after handler reuses them, so an update needs the before
 * step to run first. Any exception shows a status bar error and cancels the event.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Business;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemPropertyGroup;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPropertyGroup
{
    [Core.UI.Attributes.EnableEvent("DORBEFEN_ItemPrpGrp")]
    partial class ItemPropertyGroupDataEventHandler : ApplicationDataEvent
    {
        public ItemPropertyGroupDataEventHandler()
            : base()
        {

        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            IItemPropertyGroup udo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_OItemPropertyGroup) as IItemPropertyGroup;
            (udo as API.Core.UIUDOBean).LoadFromForm(form);
            try
            {
                // The boolean returned by LoadToFormBeforeAdd decides the add: false cancels it,
                // true lets it proceed.
                SetBubbleEvent((udo as API.Core.UIUDOBean).LoadToFormBeforeAdd(form));
            }
            catch (Exception e)
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemPropertyGroup_AddError", e.Message);
                SetBubbleEvent(false);
                return;
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Kept in fields rather than locals because OnFormDataUpdateAfter writes this same
            // document back to this same form once the update is saved.
            tempForm = businessObjectInfo.CurrentForm;
            tempUdo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_OItemPropertyGroup) as IItemPropertyGroup;
            (tempUdo as API.Core.UIUDOBean).LoadFromForm(tempForm);

            try
            {
                SetBubbleEvent((tempUdo as API.Core.UIUDOBean).LoadToFormBeforeUpdate(tempForm));
            }
            catch (Exception e)
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemPropertyGroup_UpdateError", e.Message);
                SetBubbleEvent(false);
                return;
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Adding a user data source whose name already exists throws, so after the first
                // update on a form the empty catch keeps the existing "Load" source and carries
                // on.
                tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch
            {
            }
            (tempUdo as API.Core.UIUDOBean).LoadToForm(tempForm);
            // Set only after LoadToForm has finished writing the saved document back to the form.
            tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            IItemPropertyGroup udo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_OItemPropertyGroup) as IItemPropertyGroup;
            try
            {
                // Freezing stops redraws while the form is read; the finally block unfreezes it
                // even when the catch returns early.
                form.Freeze(true);
                (udo as API.Core.UIUDOBean).LoadFromForm(form);
                // A false result from CanDelete cancels the delete and shows the document's
                // ErrorDescription as the reason.
                if (!udo.CanDelete())
                    SetBubbleEvent(false, udo.ErrorDescription);
            }
            catch (Exception e)
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemPropertyGroup_DeleteError", e.Message);
                SetBubbleEvent(false);
                return;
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
                IItemPropertyGroup udo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_OItemPropertyGroup) as IItemPropertyGroup;
                (udo as API.Core.UIUDOBean).LoadFromForm(form);
                (udo as API.Core.UIUDOBean).LoadToForm(form);
                // After LoadToForm writes values, a form not in view mode is set to OK mode; a
                // form in view mode keeps its mode.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    form.Mode = BoFormMode.fm_OK_MODE;
                 
            }
            catch (Exception e)
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemPropertyGroup_LoadError", e.Message);
                SetBubbleEvent(false);
                return;
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Events from forms of any other type return false here.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_ItemPrpGrp";
        }
    }
}
