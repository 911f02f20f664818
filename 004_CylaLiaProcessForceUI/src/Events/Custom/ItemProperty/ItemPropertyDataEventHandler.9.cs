/*
 * Checks and refreshes item property forms around data add, update, delete and load events. Each
 * handler builds an item property document, fills it from the form with LoadFromForm, then
 * validates it or writes it back to the form, and shows a status bar error on failure. The before
 * events call SetBubbleEvent(false) to stop the action when a check fails or throws. The update
 * pair keeps the form and document in the tempForm and tempUdo fields, so the after handler relies
 * on the before handler having run first.
 */
using System;
using CylaLia.ProcessForce.API.Core;
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Documents.ItemProperty;
using CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemProperty
{
    [EnableEvent("DORBEFEN_ItemPrp")]
    partial class ItemPropertyDataEventHandler : ApplicationDataEvent
    {
        public ItemPropertyDataEventHandler()
        {
        }

        /// <summary>
        /// Freezing the form stops redraws while the document reads and rewrites it, and the
        /// finally block unfreezes it even if creation or loading throws.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;

            try
            {

                form.Freeze(true);

                IItemProperty udo = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.UDO_T_ItemProperty) as IItemProperty;
                (udo as UIUDOBean).LoadFromForm(form);
                // A false result from LoadToFormBeforeAdd blocks the add, and the document's
                // ErrorDescription becomes the shown message.
                if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_AddError", udo.ErrorDescription);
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
                var subLookUp = businessObjectInfo.CurrentForm.Items.Item("subLNoCmb").Specific as ComboBox;
                // Values are removed from the last index down, so each index is still valid when
                // it is removed: with 3 values the loop removes indexes 2, 1 and then 0, which
                // leaves the subgroup combo empty after an add.
                for (int i = subLookUp.ValidValues.Count; i > 0; i--)
                {
                    subLookUp.ValidValues.Remove(i - 1, BoSearchKey.psk_Index);
                }

            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_AddError", ex.Message);
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form and document are kept in fields because OnFormDataUpdateAfter reuses
                // them instead of rebuilding the document.
                tempForm = businessObjectInfo.CurrentForm;


                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.UDO_T_ItemProperty) as IItemProperty;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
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
                // Adding a user data source that already exists throws, and the empty catch lets a
                // second update on the same form go on to reuse the existing "Load" source.
                tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch (Exception)
            {
            }
            (tempUdo as UIUDOBean).LoadToForm(tempForm);
            tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;

            try
            {
                form.Freeze(true);

                IItemProperty udo = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.UDO_T_ItemProperty) as IItemProperty;
                (udo as UIUDOBean).LoadFromForm(form);
                // A false result from CanDelete blocks the delete with the item details message
                // rather than the delete error key used for exceptions.
                if (!udo.CanDelete())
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

                // The data just loaded is read into the document and written back, so the form
                // shows the document's view of the record.
                var udo = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.UDO_T_ItemProperty) as IItemProperty;
                (udo as UIUDOBean).LoadFromForm(form);
                (udo as UIUDOBean).LoadToForm(form);
                
                ItemPropertyTools.SetGroupValidValues(form.Items.Item("grpCodCmb").Specific as ComboBox);

                // Subgroup values depend on the selected group, so the subgroup combo is filled
                // only when a group code is set.
                if (!string.IsNullOrEmpty(udo.U_GrpCode))
                {
                    ComboBox subGrp = form.Items.Item("subLNoCmb").Specific as ComboBox;
                    ItemPropertyTools.SetSubgroupValidValues(udo.U_GrpCode, subGrp);                         
                }
                // The form is moved to OK mode so that loading does not mark it as changed, but a
                // form in view mode stays read only.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    form.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception ex)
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
            // This limits every handler in the class to forms whose FormTypeEx is exactly
            // "DORBEFEN_ItemPrp".
            return businessObjectInfo.FormTypeEx == "DORBEFEN_ItemPrp";
        }
    }
}
