/*
 * Runs the item property group rules when a form of type "DORBEFEN_ItemPrpGrp" adds, updates,
 * deletes or loads its data. Each handler builds a fresh item property group object from the UDO
 * factory, fills it from the form with LoadFromForm, and then checks it or writes it back. Any
 * failure is shown on the status bar and, through SetBubbleEvent(false), cancels the event. The
 * update pair shares tempForm and tempUdo, so OnFormDataUpdateBefore must run before
 * OnFormDataUpdateAfter for the same form.
 */
using System;

using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;

using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.VirtualMachine;
using CylaLia.ProcessForce.API.Documents.VirtualMachineGroup;
using CylaLia.ProcessForce.API.Documents.ItemPropertyGroup;
using CylaLia.ProcessForce.UI.Events.Interfaces;

using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPropertyGroup
{
    [EnableEvent("DORBEFEN_ItemPrpGrp")]
    partial class ItemPropertyGroupDataEventHandler : ApplicationDataEvent
    {
        #region Ctor
        public ItemPropertyGroupDataEventHandler()
        { }
        #endregion

        /// <summary>
        /// Before an add, the boolean returned by LoadToFormBeforeAdd decides whether the add goes
        /// ahead. If it throws, the add error is shown, the add is cancelled and the method
        /// returns.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                IItemPropertyGroup udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ProcessForce.API.Core.ObjectTypes.ItemPropertyGroup) as IItemPropertyGroup;
                (udo as UIUDOBean).LoadFromForm(form);
                try
                {
                    SetBubbleEvent((udo as UIUDOBean).LoadToFormBeforeAdd(form));
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemPropertyGroup_AddError", ex.Message);
                    SetBubbleEvent(false);
                    return;
                }
            }
            catch (Exception ex)
            {
                throw;
            }

        }

        /// <summary>
        /// Works like the add check, but keeps the form and the loaded object in tempForm and
        /// tempUdo so the after-update handler can reuse them.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;

                tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ProcessForce.API.Core.ObjectTypes.ItemPropertyGroup) as IItemPropertyGroup;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                try
                {
                    SetBubbleEvent((tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm));
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemPropertyGroup_UpdateError", ex.Message);
                    SetBubbleEvent(false);
                    return;
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// After an update, writes the object kept by the before-update handler back to the same
        /// form, then sets the form's "Load" user data source to "1".
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // Any exception from Add is ignored, so a later update on the same form, where
                    // "Load" already exists, still reaches the write-back and the value
                    // assignment.
                    tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
                }
                catch (Exception ex)
                {
                }
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Before a delete, the form's data is loaded into a new object, and the delete is
        /// cancelled with the object's ErrorDescription when CanDelete returns false.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                IItemPropertyGroup udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ProcessForce.API.Core.ObjectTypes.ItemPropertyGroup) as IItemPropertyGroup;
                try
                {
                    // Freezing stops the form from redrawing while it is read, and the finally
                    // block unfreezes it even when loading or the check throws.
                    form.Freeze(true);
                    (udo as UIUDOBean).LoadFromForm(form);
                    if (!udo.CanDelete())
                        SetBubbleEvent(false, udo.ErrorDescription);
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemPropertyGroup_DeleteError", ex.Message);
                    SetBubbleEvent(false);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// After data is loaded, the form's values are read into a new object and written straight
        /// back with LoadToForm.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    IItemPropertyGroup udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ProcessForce.API.Core.ObjectTypes.ItemPropertyGroup) as IItemPropertyGroup;
                    (udo as UIUDOBean).LoadFromForm(form);
                    (udo as UIUDOBean).LoadToForm(form);

                    // A form in view mode keeps that mode, and a form in any other mode is set to
                    // OK mode after the write-back.
                    if (form.Mode != BoFormMode.fm_VIEW_MODE)
                        form.Mode = BoFormMode.fm_OK_MODE;
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemPropertyGroup_LoadError", ex.Message);
                    SetBubbleEvent(false);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from forms of type "DORBEFEN_ItemPrpGrp" are handled, matching the
            // EnableEvent attribute.
            bool result = businessObjectInfo.FormTypeEx == "DORBEFEN_ItemPrpGrp";
            return result;
        }
    }
}
