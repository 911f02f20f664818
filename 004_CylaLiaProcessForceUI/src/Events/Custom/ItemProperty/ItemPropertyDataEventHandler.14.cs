/*
 * Handles data events of the DORBEFEN_ItemPrp form. Before add, update and delete, it builds an
 * item property document from the form's fields and lets that document validate; if the document
 * refuses or anything throws, it shows a status bar error and calls SetBubbleEvent(false) to
 * cancel the operation. Update runs in two steps that share the tempForm and tempUdo fields: the
 * before handler sets them and the after handler writes them back to the form. After load, the
 * form is refilled from a fresh document and its group and subgroup combo boxes are populated.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ItemProperty;
using CylaLia.ProcessForce.UI.Events.Custom.ItemProperty;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemProperty
{
    [EnableEvent("DORBEFEN_ItemPrp")]
    internal partial class ItemPropertyDataEventHandler: ApplicationDataEvent
    {
        public ItemPropertyDataEventHandler() : base()
        {
           
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form commonSAPForm = businessObjectInfo.CurrentForm;
            try
            {
                // The freeze is undone in the finally block, so the form is unfrozen again even
                // when validation throws.
                commonSAPForm.Freeze(true);
                IItemProperty commonUDO = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.ItemProperty) as IItemProperty;
                (commonUDO as UIUDOBean).LoadFromForm(commonSAPForm);
                // A false result cancels the add and shows the document's own ErrorDescription,
                // not an exception message.
                if (!(commonUDO as UIUDOBean).LoadToFormBeforeAdd(commonSAPForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_AddError", commonUDO.ErrorDescription);
                    SetBubbleEvent(false);

                }
                

            }
            catch (System.Exception ex)
            {
                // Any exception also cancels the add, so a half-built document is never saved.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_AddError", ex.Message);
                SetBubbleEvent(false);
                
                
            }
            finally
            {
                commonSAPForm.Freeze(false);
            }
            

        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.ComboBox subLNoCmb = businessObjectInfo.CurrentForm.Items.Item("subLNoCmb").Specific as SAPbouiCOM.ComboBox;
                // Removes entries by index from the last to the first, so removing one never
                // shifts the ones still to be removed. With 3 values it removes index 2, then 1,
                // then 0.
                for (int i = subLNoCmb.ValidValues.Count; i>0; i--)
                {
                    subLNoCmb.ValidValues.Remove(i - 1, SAPbouiCOM.BoSearchKey.psk_Index);
                }

            }
            catch (System.Exception ex)
            {
                // The add has already happened at this point, so a failure here is only reported
                // and nothing is cancelled.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_AddError", ex.Message);
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // OnFormDataUpdateAfter reads these two fields, so it relies on this handler
                // having run first for the same update.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.ItemProperty) as IItemProperty;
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
                // The empty catch ignores the exception raised when "Load" already exists from an
                // earlier update, so the source is created only once per form.
                tempForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch (System.Exception)
            {
            }
            (tempUdo as UIUDOBean).LoadToForm(tempForm);
            // The flag is set only after LoadToForm has written the stored document back to the
            // form.
            tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form commonSAPForm = businessObjectInfo.CurrentForm;
            try
            {
                commonSAPForm.Freeze(true);
                IItemProperty commonUDO = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.ItemProperty) as IItemProperty;
                (commonUDO as UIUDOBean).LoadFromForm(commonSAPForm);
                // When CanDelete returns false, the delete is cancelled with a plain status
                // message instead of an error.
                if (!commonUDO.CanDelete())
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
                commonSAPForm.Freeze(false);

            }
            
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form commonSAPForm = businessObjectInfo.CurrentForm;
            try
            {
                commonSAPForm.Freeze(true);
                IItemProperty commonUDO = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.ItemProperty) as IItemProperty;
                (commonUDO as UIUDOBean).LoadFromForm(commonSAPForm);
                (commonUDO as UIUDOBean).LoadToForm(commonSAPForm);
                // The group list is always refilled, but the subgroup list is filled only when the
                // loaded document has a non-empty U_GrpCode.
                ItemPropertyTools.SetGroupValidValues(commonSAPForm.Items.Item("grpCodCmb").Specific as ComboBox);
                if(!string.IsNullOrEmpty(commonUDO.U_GrpCode))
                {
                    ComboBox subGrpCmb = commonSAPForm.Items.Item("subLNoCmb").Specific as ComboBox;
                    ItemPropertyTools.SetSubgroupValidValues(commonUDO.U_GrpCode, subGrpCmb);

                }
                // After the values are written back, the form is set to OK mode, except when it is
                // in view mode, which is left as it is.
                if (commonSAPForm.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                {
                    commonSAPForm.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                }
                
            }
            catch (System.Exception ex)
            {
                // Load errors are only shown, because an after-load event has nothing to cancel.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_LoadError", ex.Message);
            }
            finally
            {
                commonSAPForm.Freeze(false);
            }
                                
        }

        /// <summary>
        /// This is an exact, case-sensitive string comparison, so any other FormTypeEx value,
        /// including one that differs only in case, is not handled.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from the DORBEFEN_ItemPrp form type are handled here.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_ItemPrp";
        }
    }
}
