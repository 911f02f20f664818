/*
 * Validates and refreshes the Item Property form around its data events: adding, updating,
 * deleting and loading records. Each handler builds a fresh item-property object from the factory,
 * fills it from the form with LoadFromForm, and then either checks it or writes it back. A failed
 * check or an exception shows a status-bar error and calls SetBubbleEvent(false), so the action
 * does not go ahead. The update pair shares tempForm and tempUdo, so OnFormDataUpdateAfter relies
 * on OnFormDataUpdateBefore having run first for the same form.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemProperty;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemProperty
{
    [EnableEvent("DORBEFEN_ItemPrp")]
    internal partial class ItemPropertyDataEventHandler : ApplicationDataEvent
    {
        public ItemPropertyDataEventHandler()
        {

        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops the form from redrawing during the load and check; the finally
                // block always unfreezes it, even when an exception is thrown.
                form.Freeze(true);
                IItemProperty udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OFGR_udoItemProperty) as IItemProperty;
                (udo as UIUDOBean).LoadFromForm(form);

                // LoadToFormBeforeAdd returns false when the check fails, and the object's
                // ErrorDescription then gives the reason.
                if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_AddError", udo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception ex)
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
                // After a successful add, the sub-line combo is emptied so that its old choices do
                // not carry over to the next record.
                SAPbouiCOM.ComboBox subItmGrpNoCmb = businessObjectInfo.CurrentForm.Items.Item("subLNoCmb").Specific as SAPbouiCOM.ComboBox;
                // The loop runs from the end so the remaining indexes stay valid: with three
                // values it removes index 2, then 1, then 0.
                for (int i = subItmGrpNoCmb.ValidValues.Count; i > 0; i--)
                {
                    subItmGrpNoCmb.ValidValues.Remove(i - 1, SAPbouiCOM.BoSearchKey.psk_Index);
                }
            }
            catch (System.Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_AddError", ex.Message);
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // These fields keep the form and the loaded object so the after-update handler can
                // write the same object back.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OFGR_udoItemProperty) as IItemProperty;

                (tempUdo as UIUDOBean).LoadFromForm(tempForm);

                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_UpdateError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_UpdateError", ex.Message);
                SetBubbleEvent(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The empty catch lets this Add fail without stopping the handler, for example
                // when the "Load" source already exists from an earlier update. The Item lookup
                // below then uses the source that is already there.
                tempForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch (System.Exception)
            {

            }

            (tempUdo as UIUDOBean).LoadToForm(tempForm);
            // The "Load" data source is set to "1" only after LoadToForm has written the object
            // back to the form.
            tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IItemProperty udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OFGR_udoItemProperty) as IItemProperty;
                (udo as UIUDOBean).LoadFromForm(form);

                // CanDelete decides whether this property may be removed. The message shown here
                // says the record cannot be removed while it is used in item details.
                if (!udo.CanDelete())
                {
                    StatusBarTools.DisplayMessage("DORBEFEN_ItemDetails_ItIsNotPossibleToRemoveChildObjectWhenItIsUsedInItemDetailsError");
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception ex)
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
                IItemProperty udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OFGR_udoItemProperty) as IItemProperty;
                (udo as UIUDOBean).LoadFromForm(form);
                (udo as UIUDOBean).LoadToForm(form);
                // The group combo is always refilled. The sub-line combo is filled only when the
                // loaded record has a group code, because its choices come from that code.
                ItemPropertyTools.SetGroupValidValues(form.Items.Item("grpCodCmb").Specific as SAPbouiCOM.ComboBox);
                if (!string.IsNullOrEmpty(udo.U_GrpCode))
                {
                    SAPbouiCOM.ComboBox subLineCombo = (form.Items.Item("subLNoCmb").Specific as SAPbouiCOM.ComboBox);
                    ItemPropertyTools.SetSubgroupValidValues(udo.U_GrpCode, subLineCombo);

                }
                // Writing the values back can change the form's mode. This resets it to OK mode
                // unless the form is in view mode.
                if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                }
            }
            catch (System.Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_LoadError", ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // This handler only applies to forms whose FormTypeEx is exactly this string.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_ItemPrp";
        }
    }
}
