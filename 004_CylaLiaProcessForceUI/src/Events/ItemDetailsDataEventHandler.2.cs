/*
 * Handles the add, update, delete and load data events for forms of type DORBEFEN_ItemDetails.
 * Each "before" handler builds an item details document from the form through the factory and
 * checks it. SetBubbleEvent then decides whether the operation goes on. The matching "after"
 * handler calls AfterAdd, AfterUpdate or AfterDelete on the same object, which is kept in the
 * shared tempUdo field, so a before event must run ahead of its after event. The update path also
 * keeps the form in tempForm and leaves it frozen across both events. The load handler rebuilds
 * the document and sets up controls, bindings, revision combos, costing and planning data through
 * the private helpers, which release the COM objects they fetch in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events
{
    [EnableEvent("DORBEFEN_ItemDetails")]
    partial class ItemDetailsDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        public ItemDetailsDataEventHandler()
        {
        }

        /// <summary>
        /// Reads the form into a new item details document, validates its origins, and lets
        /// LoadToFormBeforeAdd decide whether the add goes on. Any exception cancels the add and
        /// shows the DORBEFEN_ItemDetails_AddError message with the exception text.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;

            // Freezing stops repainting while the form is read and written; the finally block
            // unfreezes it on every path.
            form.Freeze(true);
            try
            {
                var udo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.ItemDetails) as CylaLia.ProcessForce.API.Documents.ItemDetails.IItemDetails;

                (udo as API.Core.UIUDOBean).LoadFromForm(form, true);
                // Kept in tempUdo before validation so OnFormDataAddAfter works on this same
                // object. This happens even when Validate throws, because the assignment has
                // already run.
                tempUdo = udo;
                (udo.Origins as CylaLia.ProcessForce.API.Documents.ItemDetails.ItemDetailsOrigins).Validate();
                // The bool returned by LoadToFormBeforeAdd becomes the bubble flag, so false
                // cancels the add.
                this.SetBubbleEvent((udo as API.Core.UIUDOBean).LoadToFormBeforeAdd(form));
            }
            catch (Exception ex)
            {
                Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemDetails_AddError", ex.Message);
                SetBubbleEvent(false);

            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Passes the add's success flag to AfterAdd on the object stored by OnFormDataAddAfter's
        /// before event, then clears the ItmNamDs and ItmUoMDs user data sources. Each step has its
        /// own try, so a failing AfterAdd still lets the two sources be cleared.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {

                try
                {
                    (tempUdo as API.Core.UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
                }
                catch (Exception ex)
                {
                    // The error is registered and shown but not rethrown, so the clearing below
                    // still runs.
                    Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                    Core.UI.Tools.StatusBarTools.DisplayErrorMessage(ex.Message);
                }
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    // ValueEx is set to an empty string on both user data sources while the form
                    // is frozen.
                    form.DataSources.UserDataSources.Item("ItmNamDs").ValueEx = string.Empty;
                    form.DataSources.UserDataSources.Item("ItmUoMDs").ValueEx = string.Empty;
                }
                catch (Exception ex)
                {
                    Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemDetails_AddError", ex.Message);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception e)
            {
                // Rethrows the caught exception unchanged, keeping its original stack.
                throw;
            }
        }

        /// <summary>
        /// Works like the before-add handler, but keeps both the form and the document in tempForm
        /// and tempUdo. It also copies the document's values into the form's user data sources
        /// before LoadToFormBeforeUpdate decides the bubble flag.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            tempForm = businessObjectInfo.CurrentForm;
            // This freeze has no finally. When the update is allowed, the form stays frozen until
            // OnFormDataUpdateAfter unfreezes tempForm. It is unfrozen here only on a false flag
            // or an exception.
            tempForm.Freeze(true);
            try
            {
                tempUdo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.ItemDetails) as CylaLia.ProcessForce.API.Documents.ItemDetails.IItemDetails;

                (tempUdo as API.Core.UIUDOBean).LoadFromForm(tempForm, true);
                (tempUdo.Origins as CylaLia.ProcessForce.API.Documents.ItemDetails.ItemDetailsOrigins).Validate();
                (tempUdo as API.Core.UDOBean).FillAllUserDataSource(tempForm);

                var bubbleEvent = (tempUdo as API.Core.UIUDOBean).LoadToFormBeforeUpdate(tempForm);
                this.SetBubbleEvent(bubbleEvent);

                // Example: LoadToFormBeforeUpdate returns false, the update is cancelled, and the
                // form is unfrozen here rather than left frozen.
                if(!bubbleEvent)
                    tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemDetails_UpdateError", ex.Message);
                // Uses the overload that also passes the exception text along with the cancel.
                this.SetBubbleEvent(false,ex.Message);
                tempForm.Freeze(false);
            }
        }

        /// <summary>
        /// Passes the update's success flag to AfterUpdate, then reloads the form from tempUdo. It
        /// sets the Load user data source to "9" and refreshes the revision combos. Its finally
        /// unfreezes the form frozen in OnFormDataUpdateBefore.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    (tempUdo as API.Core.UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                }
                catch (Exception ex)
                {
                    // Logged and shown only, so the form reload below still runs.
                    Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                    Core.UI.Tools.StatusBarTools.DisplayErrorMessage(ex.Message);
                }
                try
                {
                    // Creates a one-character short-number user data source named Load. Any
                    // exception from Add, such as when a source with that name already exists from
                    // an earlier update, is ignored, and the Item call below uses whatever source
                    // is there.
                    tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
                }
                catch
                {
                    //silent
                }
                try
                {
                    (tempUdo as API.Core.UDOBean).FillAllUserDataSource(tempForm);
                    (tempUdo as API.Core.UIUDOBean).LoadToForm(tempForm);
                    // The value "9" is written after LoadToForm has pushed the document back into
                    // the form.
                    tempForm.DataSources.UserDataSources.Item("Load").Value = "9";
                    var form = businessObjectInfo.CurrentForm;
                    // This call uses businessObjectInfo.CurrentForm, while the two calls above use
                    // tempForm.
                    GetRevisionsCodes(form, tempUdo);
                }
                catch (Exception ex)
                {
                    Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemDetails_UpdateError", ex.Message);
                    Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    // Releases the freeze taken in OnFormDataUpdateBefore, whether or not the
                    // reload succeeded.
                    tempForm.Freeze(false);

                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Loads the form into a new document stored in tempUdo for OnFormDataDeleteAfter. The
        /// delete is cancelled with the document's ErrorDescription when CanDelete returns false.
        /// The factory call sits outside the try, so an exception there reaches the caller instead
        /// of cancelling through SetBubbleEvent.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form sbo_f = businessObjectInfo.CurrentForm;
            tempUdo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.ItemDetails) as CylaLia.ProcessForce.API.Documents.ItemDetails.IItemDetails;
            try
            {
                sbo_f.Freeze(true);

                (tempUdo as API.Core.UIUDOBean).LoadFromForm(sbo_f, true);

                if (!tempUdo.CanDelete())
                    this.SetBubbleEvent(false, tempUdo.ErrorDescription);
            }
            catch (Exception ex)
            {
                // Any failure while loading or checking cancels the delete with the exception
                // text.
                this.SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                sbo_f.Freeze(false);
            }
        }

        /// <summary>
        /// Passes the delete's success flag to AfterDelete on the object stored by
        /// OnFormDataDeleteBefore. Errors are registered and shown, not rethrown.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    (tempUdo as API.Core.UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess);
                }
                catch (Exception ex)
                {
                    Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                    Core.UI.Tools.StatusBarTools.DisplayErrorMessage(ex.Message);
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        /// <summary>
        /// Builds a fresh document from the loaded form and sets up the dependent UI in a fixed
        /// order inside one try. An exception skips the remaining steps without a message. The
        /// finally still turns update mode back into OK mode and unfreezes the form.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {

            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                var udo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty,
                    API.Core.ObjectTypes.ItemDetails) as API.Documents.ItemDetails.IItemDetails;


                (udo as API.Core.UIUDOBean).LoadFromForm(form, true);
                (udo as API.Core.UIUDOBean).LoadToFormAfterLoad(form);


                SetIsMrpAndIsCostingDefaultCheckBoxes(form, udo);

                // Any switch to update mode caused by the control changes below is undone again in
                // the finally, so a loaded record opens in OK mode unless it is in view mode.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    form.Mode = BoFormMode.fm_OK_MODE;


                // Controls disabled when the item's manage type is "N". HierCbx is in this list
                // and is also given an auto-managed editable setting.
                string[] dissabledIfNotBatch = { "ExpDateCbx", "ConDateCbx", "ShelfEdt", "InsEdt", "wpexEdt", "wpcoEdt", "HierCbx", "ExpEval", "ExpETmp" };

                // Manage type "N" disables the listed controls; any other value makes HierCbx
                // editable and binds the batch traceability fields. Controls are only changed when
                // the form is not in view mode.
                if (CylaLia.Core.DI.Tools.ItemUtils.GetItemManageType(string.Empty, udo.U_ItemCode) == "N")
                {
                    if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    {
                        foreach (var item in dissabledIfNotBatch)
                        {
                            form.Items.Item(item).Enabled = false;
                        }
                        // The auto-managed attribute for mode flag 1 keeps HierCbx non-editable
                        // when the form later changes mode. The else branch sets the same flag
                        // back to editable.
                        form.Items.Item("HierCbx").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 1, BoModeVisualBehavior.mvb_False);
                    }
                }
                else
                {
                    if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    {
                        form.Items.Item("HierCbx").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 1, BoModeVisualBehavior.mvb_True);
                        form.Items.Item("HierCbx").Enabled = true;
                    }
                    // U_Inherit Yes binds the @DORBEFEN_OIDT fields as Inherited, otherwise as
                    // User. The serial, batch, queue and status bindings below follow the same
                    // Yes/else pattern, each with its own flag.
                    if (udo.U_Inherit == API.Enumerators.YesNoType.Yes)
                        API.UI.BatchTreacebility.BatchTreacebilityBindingHelper.Bind(CylaLia.ProcessForce.API.UI.BatchTreacebility.BatchTreacebilityBindingHelper.BindingType.Inherited, "@DORBEFEN_OIDT", form);
                    else
                        API.UI.BatchTreacebility.BatchTreacebilityBindingHelper.Bind(API.UI.BatchTreacebility.BatchTreacebilityBindingHelper.BindingType.User, "@DORBEFEN_OIDT", form);

                }
                if (udo.U_InheritSerial == API.Enumerators.YesNoType.Yes)
                    API.UI.BatchTreacebility.BatchTreacebilityBindingHelper.BindSerial(API.UI.BatchTreacebility.BatchTreacebilityBindingHelper.BindingType.Inherited, "@DORBEFEN_OIDT", form);
                else
                    API.UI.BatchTreacebility.BatchTreacebilityBindingHelper.BindSerial(API.UI.BatchTreacebility.BatchTreacebilityBindingHelper.BindingType.User, "@DORBEFEN_OIDT", form);

                if (udo.U_InheritBatch == API.Enumerators.YesNoType.Yes)
                    API.UI.BatchTreacebility.BatchTreacebilityBindingHelper.BindBatch(API.UI.BatchTreacebility.BatchTreacebilityBindingHelper.BindingType.Inherited, "@DORBEFEN_OIDT", form);
                else
                    API.UI.BatchTreacebility.BatchTreacebilityBindingHelper.BindBatch(API.UI.BatchTreacebility.BatchTreacebilityBindingHelper.BindingType.User, "@DORBEFEN_OIDT", form);

                if (udo.U_InheritQueue == API.Enumerators.YesNoType.Yes)
                    API.UI.BatchTreacebility.BatchTreacebilityBindingHelper.BindBatchQueue(API.UI.BatchTreacebility.BatchTreacebilityBindingHelper.BindingType.Inherited, "@DORBEFEN_OIDT", form);
                else
                    API.UI.BatchTreacebility.BatchTreacebilityBindingHelper.BindBatchQueue(API.UI.BatchTreacebility.BatchTreacebilityBindingHelper.BindingType.User, "@DORBEFEN_OIDT", form);

                if (udo.U_InheritStatus == API.Enumerators.YesNoType.Yes)
                    API.UI.BatchTreacebility.BatchTreacebilityBindingHelper.BindBatchStatus(API.UI.BatchTreacebility.BatchTreacebilityBindingHelper.BindingType.Inherited, "@DORBEFEN_OIDT", form);
                else
                    API.UI.BatchTreacebility.BatchTreacebilityBindingHelper.BindBatchStatus(API.UI.BatchTreacebility.BatchTreacebilityBindingHelper.BindingType.User, "@DORBEFEN_OIDT", form);

                // Unlike the calls above, this binding takes the inherit-from-item-group flag as a
                // bool instead of a binding type.
                API.UI.BatchTreacebility.BatchTreacebilityBindingHelper.BindBatchCreationByMORStatus(udo.U_InheritFromItmGrp == API.Enumerators.YesNoType.Yes, "@DORBEFEN_OIDT", form);

                // Refills the revision combos from the document's revisions.
                GetRevisionsCodes(form, udo);

                API.Documents.ItemDetails.ItemDetaisGUITools.SetPlannigData(form);
                API.Documents.ItemDetails.ItemDetaisGUITools.SetInventoryData(form, true);

                // Batch-creation editability depends on U_InheritFromItmGrp and U_BatchCreate.
                SetInheritGenerateBatchesEditable(form, udo);

                SetCostingControls(form, udo);

                SetPlanningDataValues(form, udo);
            }
            catch (Exception ex)
            {
            }
            finally
            {
                if (form.Mode == BoFormMode.fm_UPDATE_MODE)
                    form.Mode = BoFormMode.fm_OK_MODE;
                form.Freeze(false);
            }
        }

        /// <summary>
        /// DCDTypeCmb is enabled only when U_InhCstTpFromItmGrp is No. DCDPLIdCmb also needs
        /// default cost type "PL" or "PN". Example: No with "PL" enables both, No with "XX" enables
        /// only the type combo, and Yes disables both. The combo objects are fetched only so they
        /// can be released.
        /// </summary>
        private void SetCostingControls(Form form, API.Documents.ItemDetails.IItemDetails udo)
        {
            var items = form.Items;
            Item DCDTypeItem = items.Item("DCDTypeCmb");
            ComboBox DCDTypeCmb = DCDTypeItem.Specific as ComboBox;
            Item DCDPLIdItem = items.Item("DCDPLIdCmb");
            ComboBox DCDPlCmb = DCDPLIdItem.Specific as ComboBox;

            try
            {
                DCDTypeItem.Enabled = udo.U_InhCstTpFromItmGrp == API.Enumerators.YesNoType.No;
                DCDPLIdItem.Enabled = udo.U_InhCstTpFromItmGrp == API.Enumerators.YesNoType.No && (udo.U_DfltCostType == "PL" || udo.U_DfltCostType == "PN");
            }
            finally
            {
                // Releases the COM objects in reverse order of fetching, even if setting Enabled
                // throws.
                Core.DI.Tools.Memory.ReleaseComObject(DCDPlCmb);
                Core.DI.Tools.Memory.ReleaseComObject(DCDPLIdItem);
                Core.DI.Tools.Memory.ReleaseComObject(DCDTypeCmb);
                Core.DI.Tools.Memory.ReleaseComObject(DCDTypeItem);
                Core.DI.Tools.Memory.ReleaseComObject(items);
            }
            
        }

        /// <summary>
        /// With U_InheritFromItmGrp Yes, both btchCrCbx and BCrtecom are made non-editable for mode
        /// flag -1. Otherwise the checkbox is editable and BCrtecom is editable only when
        /// U_BatchCreate is Yes. The freeze here is taken inside the load handler's own freeze.
        /// </summary>
        private void SetInheritGenerateBatchesEditable(Form form, API.Documents.ItemDetails.IItemDetails udo)
        {
            form.Freeze(true);
            var itemz = form.Items;
            Item InhBtchCrChb = itemz.Item("btchCrCbx");
            Item InhBtchCrLb = itemz.Item("BCrtecom");
            try
            {
                if (udo.U_InheritFromItmGrp == API.Enumerators.YesNoType.Yes)
                {
                    InhBtchCrChb.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, BoModeVisualBehavior.mvb_False);
                    InhBtchCrLb.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, BoModeVisualBehavior.mvb_False);

                }
                else
                {
                    InhBtchCrChb.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, BoModeVisualBehavior.mvb_True);
                    InhBtchCrLb.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1,
                        udo.U_BatchCreate == API.Enumerators.YesNoType.Yes ? BoModeVisualBehavior.mvb_True : BoModeVisualBehavior.mvb_False);

                }
            }
            catch (Exception e)
            {
                throw;
            }
            finally
            {
                form.Freeze(false);
                // Releases the two items and the collection in one call after unfreezing.
                Core.DI.Tools.Memory.ReleaseComObject(InhBtchCrLb, InhBtchCrChb, itemz);
            }

        }

        /// <summary>
        /// Rebuilds the valid values of pldorIcbx: an entry "0" with an empty description, then one
        /// entry per row read from OCYC as Code and Name. It then writes the default revision's
        /// order interval into ordIntUds.
        /// </summary>
        private void SetPlanningDataValues(Form form, API.Documents.ItemDetails.IItemDetails udo)
        {
            var items = form.Items;
            var pldorItem = items.Item("pldorIcbx");
            var pldorCombo = (SAPbouiCOM.ComboBox)pldorItem.Specific;
            var dataSources = form.DataSources;
            var userDataSources = dataSources.UserDataSources;

            try
            {
                // Removal runs from the last index down to 0, so removing one entry never shifts
                // those still to be removed. Example: with 3 values it removes index 2, then 1,
                // then 0.
                for (int count = pldorCombo.ValidValues.Count; count > 0; count--)
                {
                    pldorCombo.ValidValues.Remove(count - 1, BoSearchKey.psk_Index);
                }
                pldorCombo.ValidValues.Add("0", string.Empty);

                var qr = new Core.DI.Database.QueryManager();
                qr.SimpleTableName = "OCYC";
                qr.SetSimpleResultFields(new[] { "Code", "Name" });
                using (var rs = qr.ExecuteSimpleParameters(""))
                {
                    // Reads RecordCount rows, advancing with MoveNext after each Add.
                    for (int i = 0; i < rs.RecordCount; i++)
                    {
                        pldorCombo.ValidValues.Add(rs.Fields.Item("Code").Value, rs.Fields.Item("Name").Value);
                        rs.MoveNext();
                    }
                }

                // Takes the first revision whose U_Default is Yes. If none is marked, ordIntUds
                // keeps its previous value.
                var ordIntMtdDefault = udo.Revisions.Where(r => r.U_Default == API.Enumerators.YesNoType.Yes).FirstOrDefault();

                if (ordIntMtdDefault != null)
                {
                    userDataSources.Item("ordIntUds").Value = ordIntMtdDefault.U_OrderInterval.ToString();
                }
            }
            finally
            {
                Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                Core.DI.Tools.Memory.ReleaseComObject(dataSources);
                Core.DI.Tools.Memory.ReleaseComObject(pldorCombo);
                Core.DI.Tools.Memory.ReleaseComObject(pldorItem);
                Core.DI.Tools.Memory.ReleaseComObject(items);
            }
        }

        /// <summary>
        /// Only when idtItCTbx holds a value, it refills inrevcbx and pldevcbx with the code and
        /// description of each revision that has a non-empty code. It selects the default revision
        /// in both combos and copies its description into inrvnedt and pldvnedt. Exceptions are
        /// swallowed, and all fetched COM objects are released.
        /// </summary>
        private void GetRevisionsCodes(SAPbouiCOM.Form frm, API.Documents.ItemDetails.IItemDetails udo)
        {
            var items = frm.Items;
            var inrrvItemIt = items.Item("idtItCTbx");
            var inrrvItem = (EditText)inrrvItemIt.Specific;
            var inrrvExCmbIt = items.Item("inrevcbx");
            var inrrvExCmb = (ComboBox)inrrvExCmbIt.Specific;
            var inrpldExCmbIt = items.Item("pldevcbx");
            var inrpldExCmb = (ComboBox)inrpldExCmbIt.Specific;
            var inrrvItEdtIt = items.Item("inrvnedt");
            var inrrvItEdt = (EditText)inrrvItEdtIt.Specific;
            var inrrvExEdtIt = items.Item("pldvnedt");
            var inrrvExEdt = (EditText)inrrvExEdtIt.Specific;
            try
            {
                if (!string.IsNullOrEmpty(inrrvItem.Value))
                {
                    // Clear the Revision Code combo box
                    for (int count = inrrvExCmb.ValidValues.Count; count > 0; count--)
                    {
                        // Both combos are cleared using the count of inrevcbx, since the loop
                        // below always adds the same entries to both.
                        inrrvExCmb.ValidValues.Remove(count - 1, BoSearchKey.psk_Index);
                        inrpldExCmb.ValidValues.Remove(count - 1, BoSearchKey.psk_Index);
                    }


                    (udo.Revisions as API.Core.IUDOChildBean).SetCurrentLine(0);
                    // Loop the revisions to fill the Revision Code combos

                    foreach (var drevcode in udo.Revisions)
                    {
                        var revCode = drevcode.U_Code;

                        if (!string.IsNullOrEmpty(revCode))
                        {
                            inrrvExCmb.ValidValues.Add(drevcode.U_Code, drevcode.U_Description);
                            inrpldExCmb.ValidValues.Add(drevcode.U_Code, drevcode.U_Description);
                            if (
                                drevcode.U_Default == API.Enumerators.YesNoType.Yes
                                )
                            {
                                // If several revisions are marked default, each later one replaces
                                // the selection, so the last one in the loop wins.
                                inrrvExCmb.Select(drevcode.U_Code, BoSearchKey.psk_ByValue);
                                inrpldExCmb.Select(drevcode.U_Code, BoSearchKey.psk_ByValue);
                                inrrvItEdt.Value = drevcode.U_Description;
                                inrrvExEdt.Value = drevcode.U_Description;
                            }
                        }


                    }
                }
            }
            catch (Exception Ex)
            {
            }
            finally
            {
                Core.DI.Tools.Memory.ReleaseComObject(inrrvExEdt);
                Core.DI.Tools.Memory.ReleaseComObject(inrrvExEdtIt);
                Core.DI.Tools.Memory.ReleaseComObject(inrrvItEdt);
                Core.DI.Tools.Memory.ReleaseComObject(inrrvItEdtIt);
                Core.DI.Tools.Memory.ReleaseComObject(inrpldExCmb);
                Core.DI.Tools.Memory.ReleaseComObject(inrpldExCmbIt);
                Core.DI.Tools.Memory.ReleaseComObject(inrrvExCmb);
                Core.DI.Tools.Memory.ReleaseComObject(inrrvExCmbIt);
                Core.DI.Tools.Memory.ReleaseComObject(inrrvItem);
                Core.DI.Tools.Memory.ReleaseComObject(inrrvItemIt);
                Core.DI.Tools.Memory.ReleaseComObject(items);
            }
        }

        /// <summary>
        /// Limits this handler to events whose FormTypeEx is exactly DORBEFEN_ItemDetails.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_ItemDetails";
        }


        /// <summary>
        /// For each revision row with a code, asks CheckRevisionUsability for the item. For a true
        /// result, column 3 of matrix row i+1 gets an editable value of false, since result ==
        /// false is false inside that branch. Matrix rows are 1-based while revision lines start at
        /// 0. On failure it resets the current line to 0 and wraps the exception with a message.
        /// </summary>
        private void DisableCellsForUsingRevisionCodes(CylaLia.ProcessForce.API.Documents.ItemDetails.IItemDetails udo, Matrix matrix)
        {
            try
            {
                var commonSettings = matrix.CommonSetting;

                for (int i = 0; i < udo.Revisions.Count; i++)
                {
                    udo.Revisions.SetCurrentLine(i);
                    var revCode = udo.Revisions.U_Code;

                    if (String.IsNullOrEmpty(revCode)) continue;
                    var result = API.Tools.ItemUtils.CheckRevisionUsability(string.Empty, udo.U_ItemCode, revCode);
                    if (result)
                    {
                        commonSettings.SetCellEditable(i + 1, 3, result == false);
                    }
                    else
                        continue;
                }
            }
            catch (Exception e)
            {
                udo.Revisions.SetCurrentLine(0);
                throw new Exception($@"Revision code cell could not be disabled: {e.Message}", e);
            }
        }

        private List<string> GetExistingBillOfMaterials(string itemCode, out bool isBomAtAll)
        {
            var billOfMaterials = new List<string>();
            var queryManager = new Core.DI.Database.QueryManager();
            queryManager.SimpleTableName = "@DORBEFEN_OBOM";
            queryManager.SetSimpleResultFields(new[] {"U_Revision"});
            queryManager.SetSimpleWhereFields(new[] {"U_ItemCode"});

            using (var rs = queryManager.ExecuteSimpleParameters(string.Empty, itemCode))
            {
                var rCount = rs.RecordCount;

                if (rCount == 0)
                {
                    isBomAtAll = false;
                    return billOfMaterials;
                }

                for (int i = 0; i < rCount; i++)
                {
                    billOfMaterials.Add(rs.Fields.Item("U_Revision").Value);
                    rs.MoveNext();
                }

                isBomAtAll = true;

                return billOfMaterials;
            }
        }

        /// <summary>
        /// Sets editability in the idtRevMtx matrix. When the item has bill of material rows,
        /// column 9 of each revision row is editable only if its code appears in that list, and
        /// column 10 also needs OITM.EvalSystem "S". Example: list {A} with "S" makes row A
        /// editable in both columns and row B in neither. Without any rows, revMrpCol becomes
        /// editable and iscDefCol only with "S".
        /// </summary>
        private void SetIsMrpAndIsCostingDefaultCheckBoxes(SAPbouiCOM.Form form, API.Documents.ItemDetails.IItemDetails udo)
        {
            var items = form.Items;
            Item revRevIt = items.Item("idtRevMtx");
            Matrix revRevMtx = revRevIt.Specific as Matrix;
            CommonSetting revRevMtxCS = revRevMtx.CommonSetting;

            try
            {
                var isAnyBillOfMaterial = false;
                var billOfMaterials = GetExistingBillOfMaterials(udo.U_ItemCode, out isAnyBillOfMaterial);

                // The evaluation system is read once from OITM for this item and reused for every
                // row.
                var evalSys = API.Tools.SqlQueryManager.GetValue("", "OITM", "EvalSystem", "ItemCode", udo.U_ItemCode);
                var rowCount = udo.Revisions.Count;

                if (isAnyBillOfMaterial)
                {
                    for (int i = 0; i < rowCount; i++)
                    {
                        udo.Revisions.SetCurrentLine(i);

                        // Rows without a code are skipped and keep their current cell settings.
                        if (string.IsNullOrEmpty(udo.Revisions.U_Code))
                        {
                            // row should be empty
                            continue;
                        }

                        // Row index i+1 maps the 0-based revision line to the 1-based matrix row.
                        revRevMtxCS.SetCellEditable(i + 1, 9,
                            billOfMaterials.Contains(udo.Revisions.U_Code));

                        revRevMtxCS.SetCellEditable(i + 1, 10,
                            evalSys == "S" && billOfMaterials.Contains(udo.Revisions.U_Code));

                    }
                }
                else
                {
                    // if there are no billOfMaterials, revisions
                    // should be editable
                    revRevMtx.Columns.Item("revMrpCol").Editable = true;
                    revRevMtx.Columns.Item("iscDefCol").Editable = evalSys == "S";
                }
            }
            finally
            {
                // Releases the common setting, matrix, item and collection in one call, even when
                // a step above throws.
                Core.DI.Tools.Memory.ReleaseComObject(revRevMtxCS, revRevMtx, revRevIt, items);
            }
        }
    }
}
