/*
 * Validates and refreshes the SAP Business One item property form around its data events. Before
 * an add, update or delete, each handler builds an item property object from the form through the
 * factory and checks it. When a check fails or throws, the handler shows a status bar error and
 * calls SetBubbleEvent(false) to cancel the operation. After a load, the form is refilled from the
 * object and its group and subgroup combos are populated. The update handlers share the tempForm
 * and tempUdo fields, so OnFormDataUpdateAfter relies on OnFormDataUpdateBefore having run first
 * for the same form.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemProperty;
using PostSharp.Patterns.Diagnostics;
using System;
using System.Collections.Generic;
using SAPbouiCOM;
namespace CylaLia.ProcessForce.UI.Events.Custom.ItemProperty
{
    [EnableEvent("DORBEFEN_ItemPrp")]
    partial class ItemPropertyDataEventHandler: ApplicationDataEvent
    {
        public ItemPropertyDataEventHandler()
        {
        }

        /// <summary>
        /// Runs before a new record is saved and cancels the add unless the object loaded from the
        /// form passes LoadToFormBeforeAdd.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {

            try
            {
                var topLevelForm = businessObjectInfo.CurrentForm;
                try
                {
                    // Freezing stops the form redrawing while values are read and written back,
                    // and the finally block unfreezes it on every path.
                    topLevelForm.Freeze(true);
                    var udo = (UdoFactoryClass.CreateDocument(string.Empty,CylaLia.ProcessForce.API.Core.ObjectTypes.OitmProperty)) as CylaLia.ProcessForce.API.Documents.ItemProperty.IItemProperty;                    
                    (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(topLevelForm);
                    // A false result means the object rejected the data, so its ErrorDescription
                    // is shown and bubbling is turned off, which stops the add.
                    if (!(udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeAdd(topLevelForm))
                    {                     
                        CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_AddError", new object[] { udo.ErrorDescription });
                        this.SetBubbleEvent(false);
                    }
                }
                catch (System.Exception ex)
                {
                    // Any exception while building or checking the object also cancels the add, so
                    // the record is not saved after a failure.
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_AddError", new object[] { ex.Message });
                    this.SetBubbleEvent(false);

                }
                finally
                {
                    topLevelForm.Freeze(false);
                }
            }
            catch (System.Exception)
            {
                // Only exceptions thrown outside the inner handler reach this point, for example
                // from reading CurrentForm or from Freeze(false) in the finally block.
                throw;
            }
        }
        /// <summary>
        /// Clears the subgroup combo after a successful add, so the next record starts with no
        /// subgroup choices left over.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    var combo = (businessObjectInfo.CurrentForm.Items.Item("subLNoCmb").Specific as SAPbouiCOM.ComboBox);
                    // Removes by index from the last entry down to the first so that no removal
                    // shifts an entry that is still waiting to be removed; with a count of 3,
                    // indexes 2, 1 and 0 are removed in that order.
                    for (int index = combo.ValidValues.Count; index > 0; index--)
                    {                       
                            combo.ValidValues.Remove(index - 1, BoSearchKey.psk_Index);
                    }
                }
                catch(System.Exception ex)
                {
                    // The add has already happened, so this only reports the error and does not
                    // cancel anything.
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_AddError", new object[] { ex.Message });

                }
               
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Works like OnFormDataAddBefore, but stores the form and object in fields so that
        /// OnFormDataUpdateAfter can write them back.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // The fields are overwritten on every update and are not cleared afterwards.
                    tempForm = businessObjectInfo.CurrentForm;
                    tempUdo = (UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.OitmProperty)) as CylaLia.ProcessForce.API.Documents.ItemProperty.IItemProperty;
                    (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(tempForm);
                    if (!(tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                    {
                        CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_UpdateError", new object[] { tempUdo.ErrorDescription });
                        this.SetBubbleEvent(false);
                    }
                  
                }
                catch (System.Exception ex)
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_UpdateError", new object[] { ex.Message });
                    this.SetBubbleEvent(false);

                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // Any exception from adding the "Load" data source is ignored, so a form that
                    // already has this source can still be updated again.
                    try { tempForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 1); } catch (System.Exception) { }                  
                    (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(tempForm);
                    // "Load" is set to "1" only after LoadToForm has finished; if LoadToForm
                    // throws, the value is not set.
                    tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
                }
                catch(System.Exception)
                {
                    // Unlike the before handlers, failures here are not reported on the status bar
                    // and are passed on to the caller.
                    throw;
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var topLevelForm = businessObjectInfo.CurrentForm;
                try
                {

                    topLevelForm.Freeze(true);
                    var udo = (UdoFactoryClass.CreateDocument(string.Empty,CylaLia.ProcessForce.API.Core.ObjectTypes.OitmProperty)) as CylaLia.ProcessForce.API.Documents.ItemProperty.IItemProperty;                    
                    (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(topLevelForm);
                    // When CanDelete returns false, a plain message is shown and bubbling is
                    // turned off, so the record stays.
                    if (!udo.CanDelete())
                    {
                        CylaLia.Core.UI.Tools.StatusBarTools.DisplayMessage("DORBEFEN_ItemDetails_ItIsNotPossibleToRemoveChildObjectWhenItIsUsedInItemDetailsError");
                        this.SetBubbleEvent(false);
                    }
                }
                catch (System.Exception ex)
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_DeleteError", new object[] { ex.Message });
                    this.SetBubbleEvent(false);

                }
                finally
                {
                    topLevelForm.Freeze(false);
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Rebuilds the form display from the loaded record and fills the combo lists.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var topLevelForm = businessObjectInfo.CurrentForm;
                try
                {

                    topLevelForm.Freeze(true);
                    var udo = (UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.OitmProperty)) as CylaLia.ProcessForce.API.Documents.ItemProperty.IItemProperty;
                    (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(topLevelForm);
                    (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(topLevelForm);
                    // The group list is filled on every load, but the subgroup list is filled only
                    // when U_GrpCode is neither null nor empty.
                    ItemPropertyTools.SetGroupValidValues(topLevelForm.Items.Item("grpCodCmb").Specific as SAPbouiCOM.ComboBox);

                    if (!System.String.IsNullOrEmpty(udo.U_GrpCode))
                    {
                        var subgroup = topLevelForm.Items.Item("subLNoCmb").Specific as SAPbouiCOM.ComboBox;
                        ItemPropertyTools.SetSubgroupValidValues(udo.U_GrpCode, subgroup);
                    }
                    // Switches the form to OK mode after it has been refilled, unless it is in
                    // view mode, which is left as it is.
                    if(topLevelForm.Mode!= SAPbouiCOM.BoFormMode.fm_VIEW_MODE) topLevelForm.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                }
                catch (System.Exception ex)
                {
                    // Load errors are reported but not rethrown, so the form stays open with
                    // whatever was filled before the failure.
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_LoadError", new object[] { ex.Message });

                }
                finally
                {
                    topLevelForm.Freeze(false);
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The handler acts only on forms whose FormTypeEx matches the type named in the
                // EnableEvent attribute.
                return businessObjectInfo.FormTypeEx == "DORBEFEN_ItemPrp";
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
