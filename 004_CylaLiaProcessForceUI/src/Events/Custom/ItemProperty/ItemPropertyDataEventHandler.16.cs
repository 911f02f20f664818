/*
 * Handles data events of the DORBEFEN_ItemPrp form by copying the form's values into an item
 * property object from the factory and letting that object check or fill the form. Before add,
 * update and delete, a failed check shows a status bar message and calls SetBubbleEvent(false) to
 * stop the action. After a load, the form is refilled and its group and subgroup combo boxes get
 * their valid values. Update is split over two events: OnFormDataUpdateBefore stores the form and
 * object in tempForm and tempUdo, and OnFormDataUpdateAfter reuses them, so it depends on the
 * before event having run first for the same form.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ItemProperty;
using CylaLia.ProcessForce.UI.Events.Custom.ItemProperty;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemProperty
{
    [EnableEvent("DORBEFEN_ItemPrp")]
    internal partial class ItemPropertyDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        public ItemPropertyDataEventHandler() : base() { }

        /// <summary>
        /// Builds an item property object from the form's current values and lets
        /// LoadToFormBeforeAdd check or adjust it. When that returns false, the object's
        /// ErrorDescription is shown and the add is cancelled.
        /// </summary>
        public override void OnFormDataAddBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            
            SAPbouiCOM.Form form;
            try
            {
                form = businessObjectInfo.CurrentForm;
                try
                {
                    // Freezing stops redraws while the object reads and writes the form. The
                    // finally block unfreezes it on every path, errors included.
                    form.Freeze(true);
                    IItemProperty udo = Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.otItemPrp) as IItemProperty;
                    (udo as UIUDOBean).LoadFromForm(form);
                    if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_AddError", new object[] { udo.ErrorDescription });
                        SetBubbleEvent(false);
                    }
                }
                catch (Exception ex)
                {

                    // An exception also cancels the add, with its message shown in the status bar.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_AddError", new object[] { ex.Message });
                    SetBubbleEvent(false);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// After an add, empties the subgroup combo box. Errors here are only reported and do not
        /// cancel anything.
        /// </summary>
        public override void OnFormDataAddAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {

            try
            {
                try
                {
                    ComboBox subgroupComboBox = businessObjectInfo.CurrentForm.Items.Item("subLNoCmb").Specific as ComboBox;
                    // Removes items by index from the last one down, so the indices still to be
                    // removed stay valid. For example, with a count of 3 it removes index 2, then
                    // 1, then 0.
                    for (int i = subgroupComboBox.ValidValues.Count; i > 0; i--)
                    {
                        subgroupComboBox.ValidValues.Remove(i - 1, BoSearchKey.psk_Index);
                    }
                }
                catch (Exception ex)
                {

                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_AddError", new object[] { ex.Message });
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Same check as before add, but through LoadToFormBeforeUpdate. The form and object are
        /// kept in tempForm and tempUdo for OnFormDataUpdateAfter.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            
            try
            {
                try
                {
                    tempForm = businessObjectInfo.CurrentForm;
                    tempUdo = Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.otItemPrp) as IItemProperty;
                    (tempUdo as UIUDOBean).LoadFromForm(tempForm);

                    if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_UpdateError", new object[] { tempUdo.ErrorDescription });
                        // A false result cancels the update. tempForm and tempUdo still keep the
                        // values set above.
                        SetBubbleEvent(false);
                    }
                }
                catch (Exception ex)
                {

                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_UpdateError", new object[] { ex.Message });
                    SetBubbleEvent(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Refills the form stored by OnFormDataUpdateBefore from the object built there, not from
        /// the form passed to this event.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            
            try
            {
                try
                {
                    // Any exception from adding the "Load" source is ignored, so the Item call
                    // below relies on the source existing, whether it was added now or earlier.
                    tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
                }
                catch(Exception)
                {}
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                // Sets the "Load" flag only after LoadToForm returns; an exception from LoadToForm
                // is rethrown and leaves the flag unset.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
            }
            catch (Exception)
            {

                throw;
            }
        }

        /// <summary>
        /// Blocks a delete when the object built from the form reports through CanDelete that it
        /// may not be removed.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            
            SAPbouiCOM.Form form;
            try
            {
                form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    IItemProperty udo = Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.otItemPrp) as IItemProperty;
                    (udo as UIUDOBean).LoadFromForm(form);
                    if (!udo.CanDelete())
                    {
                        // The refusal is shown as a plain message, and the delete is then
                        // cancelled.
                        StatusBarTools.DisplayMessage("DORBEFEN_ItemDetails_ItIsNotPossibleToRemoveChildObjectWhenItIsUsedInItemDetailsError");
                        SetBubbleEvent(false);
                    }
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_DeleteError", new object[] { ex.Message });
                    SetBubbleEvent(false);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Rebuilds the object from the loaded form and writes it back, then fills the group combo
        /// box. Subgroups are filled for the selected group.
        /// </summary>
        public override void OnFormDataLoadAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            
            SAPbouiCOM.Form form;
            try
            {
                form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    IItemProperty udo = Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.otItemPrp) as IItemProperty;
                    (udo as UIUDOBean).LoadFromForm(form);
                    (udo as UIUDOBean).LoadToForm(form);
                    ItemPropertyTools.SetGroupValidValues(form.Items.Item("grpCodCmb").Specific as ComboBox);
                    // With a null or empty group code, the subgroup combo box is left as it is.
                    if (!string.IsNullOrEmpty(udo.U_GrpCode))
                    {
                        ComboBox subGroupCmb = form.Items.Item("subLNoCmb").Specific as ComboBox;
                        ItemPropertyTools.SetSubgroupValidValues(udo.U_GrpCode, subGroupCmb);
                    }
                    // View mode is kept. Any other mode is set to OK mode, so the freshly loaded
                    // record shows as unchanged.
                    if (form.Mode != BoFormMode.fm_VIEW_MODE)
                        form.Mode = BoFormMode.fm_OK_MODE;
                }
                catch (Exception ex)
                {

                    // Load errors are only reported; the event is not cancelled.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_LoadError", new object[] { ex.Message });
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms of type DORBEFEN_ItemPrp are handled, which matches the EnableEvent
            // attribute.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_ItemPrp";
        }

    }
}
