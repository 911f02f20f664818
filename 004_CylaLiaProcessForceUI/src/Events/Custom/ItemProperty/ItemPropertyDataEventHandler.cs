/*
 * Runs validation and form refresh for the item property form around its add, update, delete and
 * load data events. Each handler builds an item property object from the current form through the
 * factory alias and copies its values back into the form. The before-events cancel the operation
 * with SetBubbleEvent(false) when a check fails or throws. The update pair shares state:
 * OnFormDataUpdateBefore stores the form and object in tempForm and tempUdo, and
 * OnFormDataUpdateAfter reads them back. HandleEvent limits all of this to one form type.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Documents.ItemProperty;
using SAPbouiCOM;
using SysBO = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemProperty
{
    [EnableEvent("DORBEFEN_ItemPrp")]
    internal partial class ItemPropertyDataEventHandler : ApplicationDataEvent
    {
        public ItemPropertyDataEventHandler()
        {
        }

        /// <summary>
        /// Freezes the form, then reads it into a new item property object. If LoadToFormBeforeAdd
        /// returns false, the add is cancelled and the object's ErrorDescription is shown.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                var udo = SysBO.CreateDocument(string.Empty, API.Core.ObjectTypes.ItemProperty) as IItemProperty;
                (udo as API.Core.UIUDOBean).LoadFromForm(form);

                if (!(udo as API.Core.UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_AddError", udo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception ex)
            {
                // An exception also cancels the add, so a partly built object is never saved.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_AddError", ex.Message);
                SetBubbleEvent(false);
            }
            finally
            {
                // Unfreezing sits in finally so the form is not left frozen after a failure or a
                // cancelled add.
                form.Freeze(false);
            }
        }

        /// <summary>
        /// After a successful add, empties the subgroup combo box. Errors here are only shown,
        /// because the add has already happened.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var comboBox = businessObjectInfo.CurrentForm.Items.Item("subLNoCmb").Specific as ComboBox;

                // Removes entries by index from the end so the remaining indices stay valid. With
                // 3 entries, indices 2, 1 and then 0 are removed.
                for (var i = comboBox.ValidValues.Count; i > 0; i--)
                {
                    comboBox.ValidValues.Remove(i - 1, BoSearchKey.psk_Index);
                }
            }
            catch (System.Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_AddError", ex.Message);
            }
        }

        /// <summary>
        /// Unlike the add handler, keeps the form and object in fields. OnFormDataUpdateAfter uses
        /// them, so it depends on this handler running first for the same update.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = SysBO.CreateDocument(string.Empty, API.Core.ObjectTypes.ItemProperty) as IItemProperty;
                (tempUdo as API.Core.UIUDOBean).LoadFromForm(tempForm);

                if (!(tempUdo as API.Core.UIUDOBean).LoadToFormBeforeUpdate(tempForm))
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

        /// <summary>
        /// Makes sure a "Load" user data source exists, writes the object kept by the before-update
        /// handler back into the form, then sets "Load" to "1". Only the Add call is guarded, so
        /// errors from LoadToForm or the final assignment reach the caller.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch (System.Exception)
            {
                // Load may already exist
            }
            (tempUdo as API.Core.UIUDOBean).LoadToForm(tempForm);
            tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
        }

        /// <summary>
        /// Cancels the delete with a message when CanDelete reports that the property is still in
        /// use. Unlike the other before-events, this path calls DisplayMessage rather than
        /// DisplayErrorMessage.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;

            try
            {
                form.Freeze(true);
                var udo = SysBO.CreateDocument(string.Empty, API.Core.ObjectTypes.ItemProperty) as IItemProperty;
                (udo as API.Core.UIUDOBean).LoadFromForm(form);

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

        /// <summary>
        /// After a record loads, fills the group combo box. The subgroup combo box is filled only
        /// when U_GrpCode is non-empty, because its values depend on the group.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;

            try
            {
                form.Freeze(true);
                var udo = SysBO.CreateDocument(string.Empty, API.Core.ObjectTypes.ItemProperty) as IItemProperty;
                (udo as API.Core.UIUDOBean).LoadFromForm(form);
                (udo as API.Core.UIUDOBean).LoadToForm(form);
                ItemPropertyTools.SetGroupValidValues(form.Items.Item("grpCodCmb").Specific as ComboBox);

                if (!string.IsNullOrEmpty(udo.U_GrpCode))
                {
                    var comboBox = form.Items.Item("subLNoCmb").Specific as ComboBox;
                    ItemPropertyTools.SetSubgroupValidValues(udo.U_GrpCode, comboBox);
                }

                // Changing the form during load can alter its mode, so it is reset to OK mode,
                // except in view mode, which stays unchanged.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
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

        /// <summary>
        /// Returns true only for the "DORBEFEN_ItemPrp" form type, so events from other forms skip
        /// these handlers.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_ItemPrp";
        }
    }
}
