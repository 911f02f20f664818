/*
 * Handles the SAP Business One form-data events (add, update, delete and load) for forms of type
 * "DORBEFEN_ItemDetails". Each Before handler builds a new IItemDetails through UdoFactoryClass
 * and fills it from the form. It then validates or checks that object and calls SetBubbleEvent to
 * let the action proceed or stop it. The object is kept in tempUdo so the matching After handler
 * calls AfterAdd, AfterUpdate or AfterDelete on the same instance; update also keeps the form in
 * tempForm. Load builds its own local object and uses it to set controls, traceability bindings,
 * matrix cells and combo values, releasing the COM objects it takes from the form in finally
 * blocks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Documents.ItemDetails;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.API.Exceptions.UDOExceptions;
using CylaLia.ProcessForce.API.UI.BatchTreacebility;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Tools;

namespace CylaLia.ProcessForce.UI.Events
{
    /// <summary>
    /// The form type named here is the same one that HandleEvent compares against.
    /// </summary>
    [EnableEvent("DORBEFEN_ItemDetails")]
    internal class ItemDetailsDataEventHandler : ApplicationDataEvent
    {
        public ItemDetailsDataEventHandler()
        {
        }

        #region Add

        /// <summary>
        /// Runs before an add is committed. It loads tempUdo from the form (LoadFromForm with
        /// true), validates its Origins and lets the boolean from LoadToFormBeforeAdd decide
        /// whether the add goes ahead. Any exception in those steps shows the AddError status
        /// message and cancels the add. The form is frozen for the whole step and always unfrozen
        /// in the finally block.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            #region Validations
            try
            {
                var form = businessObjectInfo.CurrentForm;
                form.Freeze(true);
                try
                {
                    // tempUdo is replaced on every add attempt, so OnFormDataAddAfter works on the
                    // object prepared here. This handler must run before that one.
                    tempUdo =
                        API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty,
                            API.Core.ObjectTypes.ItemDetails) as IItemDetails;
                    (tempUdo as API.Core.UIUDOBean).LoadFromForm(form, true);
                    (tempUdo.Origins as ItemDetailsOrigins).Validate();
                    // The result of LoadToFormBeforeAdd passes straight through: false stops the
                    // add without a status message from this handler.
                    SetBubbleEvent((tempUdo as API.Core.UIUDOBean).LoadToFormBeforeAdd(form));
                }
                catch (Exception exception)
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage(
                        "DORBEFEN_ItemDetails_AddError", exception.Message);
                    // Cancels the add after the message is shown, so a validation exception never
                    // reaches the caller.
                    SetBubbleEvent(false);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception)
            {
                // The outer catch only rethrows, so failures in reading CurrentForm or in Freeze
                // reach the caller unchanged.
                throw;
            }

            #endregion
        }

        /// <summary>
        /// Calls AfterAdd on the tempUdo built in OnFormDataAddBefore, passing whether the add
        /// succeeded. Errors there are registered and shown but not rethrown, so the two user data
        /// sources ItmNamDs and ItmUoMDs are still cleared. That clearing happens after every add,
        /// whether ActionSuccess is true or false.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            #region Search and Display

            try
            {
                #region After Add

                try
                {
                    (tempUdo as API.Core.UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
                }
                catch (Exception e)
                {
                    // Both the error register and the status bar receive the message; the handler
                    // then carries on to the form cleanup below.
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage(e.Message);
                }

                #endregion

                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    // ValueEx is set rather than Value; both fields end up empty strings.
                    form.DataSources.UserDataSources.Item("ItmNamDs").ValueEx = String.Empty;
                    form.DataSources.UserDataSources.Item("ItmUoMDs").ValueEx = String.Empty;
                }
                catch (Exception exception)
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage(
                        "DORBEFEN_ItemDetails_AddError", exception.Message);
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

            #endregion
        }

        #endregion

        #region Update

        /// <summary>
        /// Same build-and-validate path as add, with FillAllUserDataSource called between
        /// validation and LoadToFormBeforeUpdate. The form is kept in tempForm and frozen here. On
        /// success it stays frozen, and OnFormDataUpdateAfter unfreezes it in its finally block.
        /// When LoadToFormBeforeUpdate returns false or any step throws, the form is unfrozen here
        /// instead and the update is cancelled.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            #region Validations

            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempForm.Freeze(true);
                try
                {
                    tempUdo =
                        API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty,
                            API.Core.ObjectTypes.ItemDetails) as IItemDetails;
                    (tempUdo as API.Core.UIUDOBean).LoadFromForm(tempForm, true);
                    (tempUdo.Origins as ItemDetailsOrigins).Validate();
                    (tempUdo as API.Core.UDOBean).FillAllUserDataSource(tempForm);
                    // The same boolean both sets the bubble flag and decides whether the freeze is
                    // lifted right away.
                    var success = (tempUdo as API.Core.UIUDOBean).LoadToFormBeforeUpdate(tempForm);
                    SetBubbleEvent(success);

                    if (!success)
                    {
                        tempForm.Freeze(false);
                    }
                }
                catch (Exception exception)
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage(
                        "DORBEFEN_ItemDetails_UpdateError", exception.Message);
                    // Uses the SetBubbleEvent overload that also takes the exception message.
                    SetBubbleEvent(false, exception.Message);
                    tempForm.Freeze(false);
                }
            }
            catch (Exception)
            {
                throw;
            }

            #endregion
        }

        /// <summary>
        /// Calls AfterUpdate on tempUdo with ActionSuccess, then redraws tempForm from tempUdo. It
        /// makes sure a "Load" user data source exists, refills the user data sources, reloads the
        /// form and sets "Load" before refreshing revision codes. The finally block lifts the
        /// freeze set in OnFormDataUpdateBefore, whether or not the redraw failed.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            #region Search and Display

            try
            {
                #region After Update

                try
                {
                    (tempUdo as API.Core.UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                }
                catch (Exception e)
                {
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage(e.Message);
                }

                #endregion

                try
                {
                    // The empty catch lets a failing Add pass, for example when an earlier update
                    // on the same form already created "Load". Either way Item("Load") below finds
                    // the data source.
                    tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
                }
                catch
                {
                }

                // User data sources are filled before LoadToForm, matching the order used in
                // OnFormDataUpdateBefore.
                try
                {
                    (tempUdo as API.Core.UDOBean).FillAllUserDataSource(tempForm);
                    (tempUdo as API.Core.UIUDOBean).LoadToForm(tempForm);
                    tempForm.DataSources.UserDataSources.Item("Load").Value = "9";
                    // Revision codes are refreshed last, from the tempUdo that was just written to
                    // the form.
                    ItemDetaisGUITools.GetRevisionsCodes(businessObjectInfo.CurrentForm, tempUdo);
                }
                catch (Exception exception)
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage(
                        "DORBEFEN_ItemDetails_UpdateError", exception.Message);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(exception.Message, true, exception);
                }
                finally
                {
                    // This is the unfreeze that pairs with tempForm.Freeze(true) in
                    // OnFormDataUpdateBefore.
                    tempForm.Freeze(false);
                }
            }
            catch (Exception)
            {
                throw;
            }

            #endregion
        }

        #endregion

        #region Delete

        /// <summary>
        /// Decides whether a delete may proceed. tempUdo is created before the inner try, so a
        /// factory failure goes to the outer rethrow rather than cancelling the delete. Once the
        /// object is loaded from the form, CanDelete returning false cancels the delete with the
        /// object's ErrorDescription. When it returns true, the bubble flag is left untouched. Any
        /// exception while loading cancels with its message, and no status-bar call is made here.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            #region Validations

            try
            {
                var form = businessObjectInfo.CurrentForm;
                tempUdo = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ItemDetails) as IItemDetails;
                try
                {
                    form.Freeze(true);
                    (tempUdo as API.Core.UIUDOBean).LoadFromForm(form, true);
                    // ErrorDescription is read only on this path, after CanDelete has had the
                    // chance to set it.
                    if (!tempUdo.CanDelete())
                    {
                        SetBubbleEvent(false, tempUdo.ErrorDescription);
                    }
                }
                catch (Exception exception)
                {
                    SetBubbleEvent(false, exception.Message);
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

            #endregion
        }

        /// <summary>
        /// Calls AfterDelete on the tempUdo loaded in OnFormDataDeleteBefore, passing whether the
        /// delete succeeded. Errors are registered and shown but not rethrown.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            #region Search and Display

            try
            {
                #region After Delete

                try
                {
                    (tempUdo as API.Core.UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess);
                }
                catch (Exception e)
                {
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage(e.Message);
                }

                #endregion
            }
            catch (Exception)
            {
                throw;
            }

            #endregion
        }

        #endregion

        #region OnFormDataLoad

        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            #region Search and Display

            try
            {
            }
            catch (Exception)
            {
                throw;
            }

            #endregion
        }

        /// <summary>
        /// Runs after a record is shown on the form. It builds a local IItemDetails from the form,
        /// writes derived values back with LoadToFormAfterLoad, and then configures controls in a
        /// fixed order. The order is matrix checkboxes, form mode, item-managed controls,
        /// traceability bindings, revision codes, planning and inventory data, batch checkboxes,
        /// costing controls and planning values. Any exception is registered and shown. The finally
        /// block moves update mode back to OK mode and unfreezes the form.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            #region Search and Display

            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    // This local tempUdo hides the shared one, so loading a record never replaces
                    // the object that the add, update and delete After handlers use.
                    var tempUdo =
                        API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty,
                            API.Core.ObjectTypes.ItemDetails) as IItemDetails;
                    (tempUdo as API.Core.UIUDOBean).LoadFromForm(form, true);
                    (tempUdo as API.Core.UIUDOBean).LoadToFormAfterLoad(form);
                    // Runs before the mode change below, using the revisions just loaded from the
                    // form.
                    SetIsMrpAndIsCostingDefaultCheckBoxes(form, tempUdo);

                    // Any mode other than view becomes OK mode. Together with the finally block,
                    // this keeps a freshly loaded record out of update mode even if the control
                    // changes below switch it there.
                    if (form.Mode != BoFormMode.fm_VIEW_MODE)
                        form.Mode = BoFormMode.fm_OK_MODE;

                    // Every ID listed here must exist on the form; form.Items.Item fails on an
                    // unknown ID, and the handler's catch then reports it.
                    var itemsToDisable = new string[]
                    {
                        "ExpDateCbx", "ConDateCbx",
                        "ShelfEdt", "InsEdt", "wpexEdt", "wpcoEdt", "HierCbx",
                        "ExpEval", "ExpETmp"
                    };
                    // When the manage type is "N", the listed controls are disabled and HierCbx
                    // loses its auto-managed editable flag. These changes are skipped in view
                    // mode. Other types re-enable HierCbx and set the inherit binding. That
                    // inherit binding is applied only in this else branch, while the serial,
                    // batch, queue and status bindings below run for every item.
                    if (CylaLia.Core.DI.Tools.ItemUtils.GetItemManageType(string.Empty, tempUdo.U_ItemCode) == "N")
                    {
                        if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                        {
                            foreach (var itemName in itemsToDisable)
                            {
                                var item = form.Items.Item(itemName);
                                item.Enabled = false;
                            }

                            form.Items.Item("HierCbx")
                                .SetAutoManagedAttribute(
                                    SAPbouiCOM.BoAutoManagedAttr.ama_Editable, 1,
                                    SAPbouiCOM.BoModeVisualBehavior.mvb_False);
                        }
                    }
                    else
                    {
                        if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                        {
                            form.Items.Item("HierCbx")
                                .SetAutoManagedAttribute(
                                    SAPbouiCOM.BoAutoManagedAttr.ama_Editable, 1,
                                    SAPbouiCOM.BoModeVisualBehavior.mvb_True);
                            form.Items.Item("HierCbx").Enabled = true;
                        }

                        // Each inherit flag binds or unbinds its traceability fields against
                        // "@DORBEFEN_OIDT". Both branches are always taken care of, so the bindings
                        // always match the loaded record.
                        if (tempUdo.U_Inherit == YesNoType.Yes)
                        {
                            BatchTreacebilityBindingHelper.Bind(
                                BatchTreacebilityBindingHelper.BindingType.Bind, "@DORBEFEN_OIDT",
                                form);
                        }
                        else
                        {
                            BatchTreacebilityBindingHelper.Bind(BatchTreacebilityBindingHelper.BindingType.Unbind,
                                "@DORBEFEN_OIDT", form);
                        }
                    }

                    // Each of the next four flags picks Bind or Unbind for its own set of fields
                    // on "@DORBEFEN_OIDT". Because both branches are always covered, a record
                    // loaded after one with different flags does not keep stale bindings.
                    if (tempUdo.U_InheritSerial == YesNoType.Yes)
                    {
                        BatchTreacebilityBindingHelper.BindSerial(
                            BatchTreacebilityBindingHelper.BindingType.Bind, "@DORBEFEN_OIDT",
                            form);
                    }
                    else
                    {
                        BatchTreacebilityBindingHelper.BindSerial(
                            BatchTreacebilityBindingHelper.BindingType.Unbind, "@DORBEFEN_OIDT",
                            form);
                    }

                    if (tempUdo.U_InheritBatch == YesNoType.Yes)
                    {
                        BatchTreacebilityBindingHelper.BindBatch(
                            BatchTreacebilityBindingHelper.BindingType.Bind, "@DORBEFEN_OIDT",
                            form);
                    }
                    else
                    {
                        BatchTreacebilityBindingHelper.BindBatch(
                            BatchTreacebilityBindingHelper.BindingType.Unbind, "@DORBEFEN_OIDT",
                            form);
                    }
                    
                    if (tempUdo.U_InheritQueue == YesNoType.Yes)
                    {
                        BatchTreacebilityBindingHelper.BindBatchQueue(
                            BatchTreacebilityBindingHelper.BindingType.Bind, "@DORBEFEN_OIDT",
                            form);
                    }
                    else
                    {
                        BatchTreacebilityBindingHelper.BindBatchQueue(
                            BatchTreacebilityBindingHelper.BindingType.Unbind, "@DORBEFEN_OIDT",
                            form);
                    }
                    
                    if (tempUdo.U_InheritStatus == YesNoType.Yes)
                    {
                        BatchTreacebilityBindingHelper.BindBatchStatus(
                            BatchTreacebilityBindingHelper.BindingType.Bind, "@DORBEFEN_OIDT",
                            form);
                    }
                    else
                    {
                        BatchTreacebilityBindingHelper.BindBatchStatus(
                            BatchTreacebilityBindingHelper.BindingType.Unbind, "@DORBEFEN_OIDT",
                            form);
                    }

                    // Unlike the calls above, this one takes the flag as a bool instead of a
                    // BindingType.
                    BatchTreacebilityBindingHelper.BindBatchCreationByMORStatus(tempUdo.U_InheritFromItmGrp == YesNoType.Yes, "@DORBEFEN_OIDT", form);
                    
                    ItemDetaisGUITools.GetRevisionsCodes(businessObjectInfo.CurrentForm, tempUdo);
                    ItemDetaisGUITools.SetPlannigData(form);
                    ItemDetaisGUITools.SetInventoryData(form, true);
                    // This call freezes and unfreezes the form itself while the outer freeze is
                    // still in place.
                    SetInheritGenerateBatchesEditable(form, tempUdo);
                    SetCostingControls(form, tempUdo);
                    SetPlanningDataValues(form, tempUdo);
                }
                catch (Exception exception)
                {
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(exception.Message, true, exception);
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage(exception.Message);
                }
                finally
                {
                    // Runs even after a failure, so a partly configured form is still returned to
                    // OK mode and unfrozen.
                    if (form.Mode == SAPbouiCOM.BoFormMode.fm_UPDATE_MODE)
                        form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                    form.Freeze(false);
                }
            }
            catch (Exception)
            {
                throw;
            }

            #endregion
        }

        /// <summary>
        /// Enables the costing controls from three values. DCDTypeCmb is enabled when the cost type
        /// is not inherited from the item group. PrLstGL and PrLstCT also need U_DfltCostType to be
        /// "PL" or "PN". DCDPLIdCmb also needs U_DfltPrMod to be "GL". For example, not inherited
        /// with "PL" and "GL" enables all four, while "PL" with another price mode leaves
        /// DCDPLIdCmb disabled. The item, combo and collection COM objects are released in the
        /// finally block.
        /// </summary>
        private void SetCostingControls(Form form, IItemDetails udo)
        {
            var items = form.Items;
            var dcdTypeCmb = items.Item("DCDTypeCmb");
            ComboBox dcdTypeCmbSpecific = dcdTypeCmb.Specific as ComboBox;
            var dcdPlIdCmb = items.Item("DCDPLIdCmb");
            ComboBox dcdPlIdCmbSpecific = dcdPlIdCmb.Specific as ComboBox;
            var prLstGlEdt = items.Item("PrLstGL");
            var prLstCtEdt = items.Item("PrLstCT");
            try
            {
                dcdTypeCmb.Enabled = udo.U_InhCstTpFromItmGrp == YesNoType.No;
                prLstGlEdt.Enabled = udo.U_InhCstTpFromItmGrp == YesNoType.No &&
                                     (udo.U_DfltCostType == "PL" || udo.U_DfltCostType == "PN");
                prLstCtEdt.Enabled = udo.U_InhCstTpFromItmGrp == YesNoType.No &&
                                     (udo.U_DfltCostType == "PL" || udo.U_DfltCostType == "PN");
                dcdPlIdCmb.Enabled = udo.U_InhCstTpFromItmGrp == YesNoType.No &&
                                     (udo.U_DfltCostType == "PL" || udo.U_DfltCostType == "PN") &&
                                     udo.U_DfltPrMod == "GL";
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(prLstCtEdt);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(prLstGlEdt);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dcdPlIdCmbSpecific);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dcdPlIdCmb);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dcdTypeCmbSpecific);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dcdTypeCmb);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(items);
            }
        }

        /// <summary>
        /// Sets the auto-managed editable attribute of both batch-creation checkboxes. When
        /// U_InheritFromItmGrp is Yes, both are non-editable. Otherwise btchCrCbx is editable, and
        /// BCrtecom is editable only when U_BatchCreate is Yes. The form is frozen around these
        /// changes and unfrozen, and the COM objects released, in the finally block.
        /// </summary>
        private void SetInheritGenerateBatchesEditable(Form form, IItemDetails udo)
        {
            form.Freeze(true);
            var items = form.Items;
            var checkbox = items.Item("btchCrCbx");
            var checkbox2 = items.Item("BCrtecom");
            try
            {
                if (udo.U_InheritFromItmGrp == YesNoType.Yes)
                {
                    checkbox.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1,
                        BoModeVisualBehavior.mvb_False);
                    checkbox2.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1,
                        BoModeVisualBehavior.mvb_False);
                }
                else
                {
                    checkbox.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1,
                        BoModeVisualBehavior.mvb_True);
                    checkbox2.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1,
                        (udo.U_BatchCreate == YesNoType.Yes) ? BoModeVisualBehavior.mvb_True : BoModeVisualBehavior.mvb_False);
                }
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(checkbox2, checkbox, items);
            }
        }

        /// <summary>
        /// Rebuilds the valid values of pldorIcbx. It first adds a "0" entry with an empty
        /// description, then one entry per OCYC row (Code, Name). After that it copies the order
        /// interval of the first revision marked default into ordIntUds. When no revision is marked
        /// default, ordIntUds keeps its current value.
        /// </summary>
        private void SetPlanningDataValues(Form form, IItemDetails udo)
        {
            var items = form.Items;
            var item = items.Item("pldorIcbx");
            ComboBox coboxSpecific = item.Specific;
            var dataSource = form.DataSources;
            var uds = dataSource.UserDataSources;
            try
            {
                // Removal runs from the last index down, so the earlier indices stay valid. With
                // three values, i=3 removes index 2, i=2 removes 1 and i=1 removes 0.
                for (var i = coboxSpecific.ValidValues.Count; i > 0; i--)
                {
                    coboxSpecific.ValidValues.Remove(i - 1, BoSearchKey.psk_Index);
                }

                coboxSpecific.ValidValues.Add("0", string.Empty);

                var qm = new QueryManager();
                qm.SimpleTableName = "OCYC";
                qm.SetSimpleResultFields("Code", "Name");
                using (var rs = qm.ExecuteSimpleParameters(string.Empty))
                {
                    // RecordCount bounds the loop, and MoveNext advances the record set after each
                    // row is added.
                    for (var i = 0; i < rs.RecordCount; i++)
                    {
                        coboxSpecific.ValidValues.Add(rs.Fields.Item("Code").Value, rs.Fields.Item("Name").Value);
                        rs.MoveNext();
                    }
                }

                // FirstOrDefault takes the first default revision when several are marked; null
                // means none is.
                var rev = udo.Revisions.Where(r => r.U_Default == YesNoType.Yes).FirstOrDefault();
                if (rev != null)
                {
                    uds.Item("ordIntUds").Value = rev.U_OrderInterval.ToString();
                }
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(uds, dataSource);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(coboxSpecific, item, items);
            }
        }
        #endregion

        /// <summary>
        /// Returning false keeps events from other form types away from the handlers above.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            #region EnableEvent

            try
            {
                // Only events from the DORBEFEN_ItemDetails form type are handled.
                var enableEvent = businessObjectInfo.FormTypeEx == "DORBEFEN_ItemDetails";
                return enableEvent;
            }
            catch (Exception)
            {
                throw;
            }

            #endregion
        }

        private void DisableCellsForUsingRevisionCodes(IItemDetails udo, SAPbouiCOM.Matrix matrix)
        {
            try
            {
                CommonSetting cs = matrix.CommonSetting;
                for (int i = 0; i < udo.Revisions.Count; i++)
                {
                    udo.Revisions.SetCurrentLine(i);
                    if (!String.IsNullOrEmpty(udo.Revisions.U_Code) &&
                        API.Tools.ItemUtils.CheckRevisionUsability(string.Empty, udo.U_ItemCode, udo.Revisions.U_Code))
                    {
                        cs.SetCellEditable(i + 1, 3, false);
                    }
                }
            }
            catch (Exception e)
            {
                udo.Revisions.SetCurrentLine(0);
                throw new Exception($"Revision code cell could not be disabled: {e.Message}", e);
            }
        }

        private List<string> GetExistingBillOfMaterials(string itemCode, out bool isBomAtAll)
        {
            List<string> resultList = new List<string>();
            QueryManager qm = new QueryManager();
            qm.SimpleTableName = "@DORBEFEN_OBOM";
            qm.SetSimpleResultFields("U_Revision");
            qm.SetSimpleWhereFields("U_ItemCode");
            using (var rs = qm.ExecuteSimpleParameters(string.Empty, itemCode))
            {
                int rowCount = rs.RecordCount;
                if (rowCount == 0)
                {
                    isBomAtAll = false;
                    return resultList;
                }

                for (int i = 0; i < rowCount; i++)
                {
                    resultList.Add(rs.Fields.Item("U_Revision").Value);
                    rs.MoveNext();
                }

                isBomAtAll = true;
                return resultList;
            }
        }

        /// <summary>
        /// Sets which revision-matrix cells are editable from the item's BOM revisions and its OITM
        /// EvalSystem. When a BOM exists, only rows with a non-empty code are changed. Codes found
        /// in the BOM list get column 9 editable and column 10 editable only if EvalSystem is "S",
        /// while codes not in the list get both locked. For example, with revisions A and B, a BOM
        /// for A only and "S", row 1 keeps both cells editable and row 2 locks both. With no BOM,
        /// revMrpCol becomes editable and iscDefCol follows the "S" check.
        /// </summary>
        private void SetIsMrpAndIsCostingDefaultCheckBoxes(SAPbouiCOM.Form form, IItemDetails udo)
        {
            var bomRevisions = this.GetExistingBillOfMaterials(udo.U_ItemCode, out bool isBomAtAll);
            var mItem = API.Tools.SqlQueryManager.GetValue(string.Empty, "OITM", "EvalSystem", "ItemCode", udo.U_ItemCode);
            int revCount = udo.Revisions.Count;

            var items = form.Items;
            var gridItem = items.Item("idtRevMtx");
            var grid = gridItem.Specific as SAPbouiCOM.Matrix;
            var cellsSetting = grid.CommonSetting;
            
            try
            {

                if (isBomAtAll)
                {
                    for (int i = 0; i < revCount; i++)
                    {
                        udo.Revisions.SetCurrentLine(i);
                        if (!String.IsNullOrEmpty(udo.Revisions.U_Code))
                        {
                            if (bomRevisions.Contains(udo.Revisions.U_Code))
                            {
                                // i + 1 converts the 0-based revision line into the matrix's
                                // 1-based row number.
                                cellsSetting.SetCellEditable(i + 1, 9, true);
                                cellsSetting.SetCellEditable(i + 1, 10, mItem == "S");
                            }
                            else
                            {
                                cellsSetting.SetCellEditable(i + 1, 9, false);
                                cellsSetting.SetCellEditable(i + 1, 10, false);
                            }
                        }
                    }
                }
                else
                {
                    // This branch sets whole columns instead of single cells, because without any
                    // BOM no row needs different treatment.
                    grid.Columns.Item("revMrpCol").Editable = true;
                    grid.Columns.Item("iscDefCol").Editable = mItem == "S";
                }
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(cellsSetting);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(grid);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(gridItem);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(items);
            }
        }
    }
}
