/*
 * Handles data events of the "DORBEFEN_ItemPrp" form by creating a fresh item-property object from
 * the factory, filling it from the form, and letting it validate or rewrite the form's data. The
 * add, update and delete before-events cancel the platform action with SetBubbleEvent(false) when
 * the object reports a failure or an exception is thrown. An update spans two events:
 * OnFormDataUpdateBefore stores the form and the object in the shared tempForm and tempUdo, and
 * OnFormDataUpdateAfter reuses them, so it relies on the before-event having run first. The load
 * and add-after events refresh the group and subgroup combo boxes.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ItemProperty;
using SAPbouiCOM;
using PFF = CylaLia.ProcessForce.API.Core.Factory;

using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Tools;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemProperty
{
    [EnableEvent("DORBEFEN_ItemPrp")]
    internal partial class ItemPropertyDataEventHandler : ApplicationDataEvent
    {
        public ItemPropertyDataEventHandler() : base()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops redraws while the object writes to the form, and the finally
                // block unfreezes it even when validation throws.
                form.Freeze(true);

                var tempUdo = PFF.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemProperty) as IItemProperty;

                (tempUdo as UIUDOBean).LoadFromForm(form);
                // A false result means the object rejected the data, so its ErrorDescription is
                // shown and the add is cancelled.
                var ret = (tempUdo as UIUDOBean).LoadToFormBeforeAdd(form);
                if (!ret)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_AddError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_AddError", ex.Message);
                SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var cmb = businessObjectInfo.CurrentForm.Items.Item("subLNoCmb").Specific as ComboBox;
                // Entries are removed from the last index down, so each removal leaves the
                // unvisited indices unchanged. For example, with 3 entries it removes index 2,
                // then 1, then 0, which leaves the subgroup combo empty after an add.
                for (int i = cmb.ValidValues.Count; i > 0; i--)
                {
                    cmb.ValidValues.Remove(i - 1, BoSearchKey.psk_Index);
                }
            }
            catch (Exception exception)
            {
                // This is an after-event and the add has already happened, so the error is only
                // shown and nothing is cancelled.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_AddError", exception.Message);
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // These are stored in fields rather than locals so that OnFormDataUpdateAfter can
                // reload this same object into this same form.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = PFF.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemProperty) as IItemProperty;

                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                var ret = (tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm);
                if (!ret)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_UpdateError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_UpdateError", ex.Message);
                SetBubbleEvent(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Adding the "Load" user data source throws once it already exists on the form, so
                // the empty catch lets it be created on the first update and reused on later ones.
                tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch (Exception)
            {
            }
            (tempUdo as UIUDOBean).LoadToForm(tempForm);
            // Set to "1" only after LoadToForm has written the object back into the form.
            tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                var tempUdo = PFF.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemProperty) as IItemProperty;

                (tempUdo as UIUDOBean).LoadFromForm(form);
                // A false CanDelete result shows a message and cancels the delete; the form's data
                // is left unchanged.
                if(!tempUdo.CanDelete())
                {
                    StatusBarTools.DisplayMessage("DORBEFEN_ItemDetails_ItIsNotPossibleToRemoveChildObjectWhenItIsUsedInItemDetailsError");
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_DeleteError", ex.Message);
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
                var tempUdo = PFF.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemProperty) as IItemProperty;

                (tempUdo as UIUDOBean).LoadFromForm(form);
                (tempUdo as UIUDOBean).LoadToForm(form);
                // Group values are rebuilt on every load, but subgroup values are refreshed only
                // when the object has a group code.
                ItemPropertyTools.SetGroupValidValues(form.Items.Item("grpCodCmb").Specific as ComboBox);
                if (!string.IsNullOrEmpty(tempUdo.U_GrpCode))
                {
                    var cmb = form.Items.Item("subLNoCmb").Specific as ComboBox;
                    ItemPropertyTools.SetSubgroupValidValues(tempUdo.U_GrpCode, cmb);
                }
                // After these programmatic writes, the form is put back into OK mode, except when
                // it is in view mode, which is left unchanged.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    form.Mode = BoFormMode.fm_OK_MODE;
                
            }
            catch(Exception ex)
            {
                // A load failure is only reported, because there is no before-action here to
                // cancel.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_LoadError", ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from forms of type "DORBEFEN_ItemPrp" are handled here.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_ItemPrp";
        }
    }
}
