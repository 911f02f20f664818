/*
 * Runs business-data events for the item property form and checks or refreshes an item property
 * document built from the form's contents. Before add, update and delete, a fresh document from
 * UdoFactoryClass reads the form and is checked. A failed check, or any exception, shows a status
 * bar message and cancels the operation with SetBubbleEvent(false). The update pair shares the
 * tempForm and tempUdo members, so OnFormDataUpdateAfter relies on OnFormDataUpdateBefore having
 * run first for the same form.
 */
using CylaLia.ProcessForce.API.Documents.ItemProperty;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemProperty
{
    [EnableEvent("DORBEFEN_ItemPrp")]
    partial class ItemPropertyDataEventHandler : ApplicationDataEvent
    {
        public ItemPropertyDataEventHandler()
        {

        }

        /// <summary>
        /// Freezing the form keeps it from redrawing while the document reads from it and writes
        /// back to it.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                var tempUdo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ItemProperty) as IItemProperty;
                tempUdo.LoadFromForm(tempForm);
                // LoadToFormBeforeAdd returns false when the add must not go on, and
                // ErrorDescription then holds the text shown to the user.
                if (!tempUdo.LoadToFormBeforeAdd(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_AddError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_AddError", e.Message);
                SetBubbleEvent(false);
            }
            finally
            {
                // This runs in finally so the form is unfrozen even when the check throws.
                tempForm.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var subLNoCmb = businessObjectInfo.CurrentForm.Items.Item("subLNoCmb").Specific as SAPbouiCOM.ComboBox;

                // Removing from the end keeps the remaining indexes valid; with 3 values it
                // removes index 2, then 1, then 0.
                for (int i = subLNoCmb.ValidValues.Count; i > 0; i--)
                {
                    subLNoCmb.ValidValues.Remove((i - 1), BoSearchKey.psk_Index);
                }
            }
            catch (System.Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_AddError", e.Message);
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // These assign the shared members rather than locals so that OnFormDataUpdateAfter
                // can reuse the same form and document.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ItemProperty) as IItemProperty;
                tempUdo.LoadFromForm(tempForm);
                if (!tempUdo.LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_UpdateError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_UpdateError", e.Message);
                SetBubbleEvent(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Any failure to add the "Load" source is ignored, so the Item lookup below
                // depends on the source existing from this call or an earlier one.
                tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch (System.Exception) { }

            (tempUdo as UIUDOBean).LoadToForm(tempForm);
            // This sets the "Load" flag to "1" only after the document has been written back to
            // the form.
            tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                var tempUdo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ItemProperty) as IItemProperty;
                tempUdo.LoadFromForm(tempForm);
                // CanDelete decides whether removal is allowed, and the message shown does not
                // depend on ErrorDescription.
                if (!tempUdo.CanDelete())
                {
                    StatusBarTools.DisplayMessage("DORBEFEN_ItemDetails_ItIsNotPossibleToRemoveChildObjectWhenItIsUsedInItemDetailsError");
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_DeleteError", e.Message);
                SetBubbleEvent(false);
            }
            finally
            {
                tempForm.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                var tempUdo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ItemProperty) as IItemProperty;
                tempUdo.LoadFromForm(tempForm);
                (tempUdo as UIUDOBean).LoadToForm(tempForm);

                // The group combo is filled each time, but the subgroup combo is filled only when
                // the loaded document has a group code, because its values depend on that code.
                var grpCmb = tempForm.Items.Item("grpCodCmb").Specific as SAPbouiCOM.ComboBox;
                ItemPropertyTools.SetGroupValidValues(grpCmb);
                if (!string.IsNullOrEmpty(tempUdo.U_GrpCode))
                {
                    var subLNoCmb = tempForm.Items.Item("subLNoCmb").Specific as SAPbouiCOM.ComboBox;
                    ItemPropertyTools.SetSubgroupValidValues(tempUdo.U_GrpCode, subLNoCmb);
                }

                // A form in view mode keeps that mode, and any other mode becomes OK mode.
                if (tempForm.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    tempForm.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (System.Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_LoadError", e.Message);
            }
            finally
            {
                tempForm.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms whose FormTypeEx matches the type in the EnableEvent attribute are
            // handled here.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_ItemPrp";
        }
    }
}
