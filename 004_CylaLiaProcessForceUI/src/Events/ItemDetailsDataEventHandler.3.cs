/*
 * Handles the data events of the item-details form: add, update, delete and load. Each "before"
 * handler builds an item-details object from the form through the factory, validates it and sets
 * the bubble flag to let the action go on or cancel it. The matching "after" handler passes the
 * action result to the same object, which is held in the shared tempUdo field. The load handler
 * rebuilds the object from the form, sets which revision, traceability, batch and costing controls
 * can be edited, and fills the revision combos, planning fields and warehouse grid from the
 * revision marked as default. The warehouse grid is filled through the FillDynamiclyGrid callback,
 * which reads the object and revision code that UpdateInventoryTextBoxesAndMatrix stores in _udo
 * and RevisionProp only for the length of the copy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Documents.ItemDetails;
using CylaLia.ProcessForce.API.UI.BatchTreacebility;
using CylaLia.Core.UI.Events;
using CylaLia.Core.DI;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Events.EventsArgs;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Queries.ItemDetails;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.API.Enumerators;
using Memory = CylaLia.Core.DI.Tools.Memory;
using Factory = CylaLia.ProcessForce.API.Core.Factory;
using SqlQueryManager = CylaLia.Core.DI.Database.SqlQueryManager;

namespace CylaLia.ProcessForce.UI.Events
{
    [EnableEvent("DORBEFEN_ItemDetails")]
    partial class ItemDetailsDataEventHandler : ApplicationDataEvent
    {
        // The object and revision whose warehouse rows FillDynamiclyGrid fills (set by UpdateInventoryTextBoxesAndMatrix).
        private IItemDetails _udo;
        /// <summary>
        /// Holds the code of the default revision whose warehouse quantities FillDynamiclyGrid
        /// queries. It is written just before each grid copy and is not cleared afterwards; only
        /// _udo is reset.
        /// </summary>
        private string RevisionProp { get; set; }

        public ItemDetailsDataEventHandler()
            : base()
        {

        }

        /// <summary>
        /// Validates the origins and lets the object decide whether the add may go on; any
        /// exception cancels the add and shows the message. The object is kept in tempUdo for
        /// OnFormDataAddAfter.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form frm = businessObjectInfo.CurrentForm;
            // Freezing means the form redraws only once after loading and validation. The finally
            // block unfreezes it whether the add goes on or is cancelled.
            frm.Freeze(true);
            try
            {

                IItemDetails udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemDetails) as IItemDetails;
                // The instance is stored before the form is read, so OnFormDataAddAfter calls
                // AfterAdd on the same object that approved the add.
                tempUdo = udo;
                (udo as UIUDOBean).LoadFromForm(frm, true);

                (udo.Origins as ItemDetailsOrigins).Validate();
                // The boolean returned by LoadToFormBeforeAdd becomes the bubble flag directly, so
                // false cancels the add without a message from this handler.
                this.SetBubbleEvent((udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeAdd(frm));
            }
            catch (Exception ex)
            {
                // The exception text is passed as a parameter of the localized add-error message.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemDetails_AddError", new object[] { ex.Message });
                this.SetBubbleEvent(false);
            }
            finally
            {
                frm.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // AfterAdd receives ActionSuccess so the object can act on both success and failure.
            // Its errors are logged and shown, but they do not stop the field clearing below.
            try
            {
                (tempUdo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                StatusBarTools.DisplayErrorMessage(ex.Message);
            }

            Form frm = businessObjectInfo.CurrentForm;
            try
            {
                frm.Freeze(true);
                // Clears the unbound item-name and unit-of-measure fields after the add, so values
                // from the added record are not left in them.
                frm.DataSources.UserDataSources.Item("ItmNamDs").ValueEx = "";
                frm.DataSources.UserDataSources.Item("ItmUoMDs").ValueEx = "";
            }
            catch (Exception ex)
            {
                // A failure to clear the fields is reported with the same add-error message as
                // OnFormDataAddBefore.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemDetails_AddError", new object[] { ex.Message });
            }
            finally
            {
                frm.Freeze(false);
            }
        }

        public override void OnFormDataUpdateBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // The form is kept in tempForm because OnFormDataUpdateAfter needs it and does not
            // read it from its own argument.
            tempForm = businessObjectInfo.CurrentForm;
            // This freeze is deliberately left on when the update goes ahead. The finally block of
            // OnFormDataUpdateAfter releases it, so that handler must follow this one.
            tempForm.Freeze(true);
            try
            {
                // A new object replaces tempUdo for each update, so the after handler works with
                // the values validated here.
                tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemDetails) as IItemDetails;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);

                (tempUdo.Origins as ItemDetailsOrigins).Validate();

                (tempUdo as UDOBean).FillAllUserDataSource(tempForm);
                // User data sources are filled from the object before LoadToFormBeforeUpdate
                // decides, so that decision sees the form with those values written.
                var result = (tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm);

                SetBubbleEvent(result);
                // When the object refuses the update, the action stops and no after handler will
                // unfreeze the form, so it is unfrozen here.
                if (!result)
                    tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemDetails_UpdateError", new object[] { ex.Message });
                // This overload also passes the exception text along with the cancelled bubble
                // flag.
                this.SetBubbleEvent(false, ex.Message);
                // Unfreezes on error for the same reason as the refused case: the update does not
                // continue.
                tempForm.Freeze(false);
            }
        }

        /// <summary>
        /// Depends on tempUdo and tempForm as set by OnFormDataUpdateBefore for the same update.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (tempUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
            }
            catch (Exception ex)
            {
                // Errors from AfterUpdate are logged and shown, but the form reload below still
                // runs.
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                StatusBarTools.DisplayErrorMessage(ex.Message);
            }

            try
            {
                // Adds the "Load" user data source as a short number. The empty catch lets later
                // updates go on when the add fails, for example when the source already exists
                // from an earlier update.
                tempForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch { }

            try
            {
                (tempUdo as UDOBean).FillAllUserDataSource(tempForm);
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                // "Load" is set only after LoadToForm succeeds. If reloading throws, it keeps its
                // previous value.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "9";
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemDetails_UpdateError", new object[] { ex.Message });
                ExceptionHandler.RegisterError(ex.Message, true, ex);

            }
            finally
            {
                // Ends the freeze begun in OnFormDataUpdateBefore, on success and on error alike.
                tempForm.Freeze(false);
            }
        }

        public override void OnFormDataDeleteBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            Form frm = businessObjectInfo.CurrentForm;
            // The object is created outside the try block, so a factory failure is not turned into
            // a cancelled delete here.
            tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemDetails) as IItemDetails;
            try
            {
                frm.Freeze(true);
                (tempUdo as UIUDOBean).LoadFromForm(frm, true);
                // When CanDelete refuses, the delete is cancelled and the object's
                // ErrorDescription is shown. When it allows the delete, the bubble flag is left as
                // it was.
                if (!tempUdo.CanDelete())
                    this.SetBubbleEvent(false, tempUdo.ErrorDescription);
            }
            catch (Exception ex)
            {
                // Any exception while reading the form also cancels the delete, showing the
                // exception text.
                this.SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                frm.Freeze(false);
            }
        }

        public override void OnFormDataDeleteAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // Passes the delete result to the object that OnFormDataDeleteBefore stored in
            // tempUdo.
            try
            {
                (tempUdo as UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess);
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                StatusBarTools.DisplayErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Nothing is done before loading; all setup happens in OnFormDataLoadAfter once the
        /// record's values are on the form.
        /// </summary>
        public override void OnFormDataLoadBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataLoadAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            Form frm = businessObjectInfo.CurrentForm;
            try
            {
                frm.Freeze(true);

                // This object is local and is not stored in tempUdo; it is used only to read the
                // loaded values and set up controls.
                IItemDetails udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemDetails) as IItemDetails;

                (udo as UIUDOBean).LoadFromForm(frm, true);
                (udo as UIUDOBean).LoadToFormAfterLoad(frm);

                // The default-revision column of the revision matrix can be edited only when the
                // item's EvalSystem in OITM equals "S". Any other value, including no row found,
                // makes it read-only.
                if (SqlQueryManager.GetValue("", "OITM", "EvalSystem", "ItemCode", udo.U_ItemCode) == "S")
                {
                    ((Matrix)frm.Items.Item("idtRevMtx").Specific).Columns.Item("iscDefCol").Editable = true;
                }
                else
                {
                    ((Matrix)frm.Items.Item("idtRevMtx").Specific).Columns.Item("iscDefCol").Editable = false;
                }

                SetIsMrpDefaultCheckBoxes(frm, udo);

                // Forms that are not in view mode are put into OK mode, so the record just loaded
                // starts out unchanged.
                if (frm.Mode != BoFormMode.fm_VIEW_MODE)
                    frm.Mode = BoFormMode.fm_OK_MODE;

                // These are the item UIDs that are switched off for items whose manage type is
                // "N".
                string[] tablesX = new string[] { "ExpDateCbx", "ConDateCbx", "ShelfEdt", "InsEdt", "wpexEdt", "wpcoEdt", "HierCbx", "ExpEval", "ExpETmp" };

                // For manage type "N", the listed controls are disabled and HierCbx is made
                // read-only in OK mode (mode mask 1), but only outside view mode. The traceability
                // binding that depends on U_Inherit is skipped for these items.
                if (CylaLia.Core.DI.Tools.ItemUtils.GetItemManageType("", udo.U_ItemCode) == "N")
                {
                    if (frm.Mode != BoFormMode.fm_VIEW_MODE)
                    {
                        foreach (string c in tablesX)
                        {
                            frm.Items.Item(c).Enabled = false;
                        }
                        frm.Items.Item("HierCbx").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable,
                            1,
                            BoModeVisualBehavior.mvb_False);
                    }
                }
                else
                {
                    if (frm.Mode != BoFormMode.fm_VIEW_MODE)
                    {
                        // For other manage types, HierCbx is editable again in OK mode and
                        // enabled, again only outside view mode.
                        frm.Items.Item("HierCbx").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable,
                            1,
                            BoModeVisualBehavior.mvb_True);
                        frm.Items.Item("HierCbx").Enabled = true;
                    }
                    // When U_Inherit is yes, the traceability fields are bound to @DORBEFEN_OIDT
                    // in AddMode; otherwise they are bound in UpdateMode. This runs only for items
                    // whose manage type is not "N".
                    if (udo.U_Inherit == YesNoType.ntYes)
                    {
                        BatchTreacebilityBindingHelper.Bind(BatchTreacebilityBindingHelper.BindingType.AddMode, "@DORBEFEN_OIDT", frm);
                    }
                    else
                    {
                        BatchTreacebilityBindingHelper.Bind(BatchTreacebilityBindingHelper.BindingType.UpdateMode, "@DORBEFEN_OIDT", frm);
                    }
                }

                // The serial, batch, queue and status bindings below follow the same
                // yes-to-AddMode, otherwise-UpdateMode rule. Unlike the one above, they run for
                // every manage type.
                if (udo.U_InheritSerial == YesNoType.ntYes)
                {
                    BatchTreacebilityBindingHelper.BindSerial(BatchTreacebilityBindingHelper.BindingType.AddMode, "@DORBEFEN_OIDT", frm);
                }
                else
                {
                    BatchTreacebilityBindingHelper.BindSerial(BatchTreacebilityBindingHelper.BindingType.UpdateMode, "@DORBEFEN_OIDT", frm);
                }

                if (udo.U_InheritBatch == YesNoType.ntYes)
                {
                    BatchTreacebilityBindingHelper.BindBatch(BatchTreacebilityBindingHelper.BindingType.AddMode, "@DORBEFEN_OIDT", frm);
                }
                else
                {
                    BatchTreacebilityBindingHelper.BindBatch(BatchTreacebilityBindingHelper.BindingType.UpdateMode, "@DORBEFEN_OIDT", frm);
                }

                if (udo.U_InheritQueue == YesNoType.ntYes)
                {
                    BatchTreacebilityBindingHelper.BindBatchQueue(BatchTreacebilityBindingHelper.BindingType.AddMode, "@DORBEFEN_OIDT", frm);
                }
                else
                {
                    BatchTreacebilityBindingHelper.BindBatchQueue(BatchTreacebilityBindingHelper.BindingType.UpdateMode, "@DORBEFEN_OIDT", frm);
                }

                if (udo.U_InheritStatus == YesNoType.ntYes)
                {
                    BatchTreacebilityBindingHelper.BindBatchStatus(BatchTreacebilityBindingHelper.BindingType.AddMode, "@DORBEFEN_OIDT", frm);
                }
                else
                {
                    BatchTreacebilityBindingHelper.BindBatchStatus(BatchTreacebilityBindingHelper.BindingType.UpdateMode, "@DORBEFEN_OIDT", frm);
                }

                // The revision combos are filled first, then the inventory values, planning
                // values, batch-creation editability and costing controls. The last three each
                // read the default revision or header flags from udo.
                GetRevisionsCodes(frm, udo);
                UpdateInventoryTextBoxesAndMatrix(frm, udo);
                SetPlanningDataValues(frm, udo);
                SetInheritGenerateBatchesEditable(frm, udo);
                SetCostingControls(frm, udo);
            }
            catch (Exception ex)
            {
                // Any error in the setup is logged and shown, and the rest of the setup steps are
                // skipped. The finally block still restores the mode and unfreezes the form.
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                StatusBarTools.DisplayErrorMessage(ex.Message);
            }
            finally
            {
                // If the writes above left the form in update mode, it is put back to OK mode.
                // This also happens after a caught error.
                if (frm.Mode == BoFormMode.fm_UPDATE_MODE)
                    frm.Mode = BoFormMode.fm_OK_MODE;

                frm.Freeze(false);
            }
        }

        /// <summary>
        /// Enables the costing-type combo only when the costing type is not inherited from the item
        /// group. The price-list combo additionally needs the default cost type to be "PL" or "PN".
        /// Example: a flag of no with "PN" enables both; a flag of no with another type enables
        /// only the type combo; a flag of yes disables both.
        /// </summary>
        private void SetCostingControls(Form form, IItemDetails udo)
        {
            Items items = form.Items;
            Item costingTypeCmb = items.Item(name: "DCDTypeCmb");
            // The combo-box wrappers are fetched only so they can be released in the finally
            // block; only the items' Enabled flags are changed.
            ComboBox typeCombo = costingTypeCmb.Specific as ComboBox;

            Item priceListIdComboItem = items.Item(name: "DCDPLIdCmb");
            ComboBox cildCombo = priceListIdComboItem.Specific as ComboBox;

            try
            {
                costingTypeCmb.Enabled = udo.U_InhCstTpFromItmGrp == YesNoType.ntNo;
                priceListIdComboItem.Enabled = udo.U_InhCstTpFromItmGrp == YesNoType.ntNo && (udo.U_DfltCostType == "PL" || udo.U_DfltCostType == "PN");
            }
            finally
            {
                Memory.ReleaseComObject(cildCombo);
                Memory.ReleaseComObject(priceListIdComboItem);

                Memory.ReleaseComObject(typeCombo);
                Memory.ReleaseComObject(costingTypeCmb);

                Memory.ReleaseComObject(items);
            }
        }

        /// <summary>
        /// When batch settings are inherited from the item group, both the inherit checkbox and the
        /// batch-creation control are read-only in all form modes (-1). Otherwise the checkbox can
        /// be edited, and BCrtecom can be edited only when U_BatchCreate is yes.
        /// </summary>
        private void SetInheritGenerateBatchesEditable(Form form, IItemDetails udo)
        {
            form.Freeze(true);
            Items oItems = form.Items;
            Item inhertCbx = oItems.Item("btchCrCbx");
            Item genComItem = oItems.Item("BCrtecom");

            try
            {
                if (udo.U_InheritFromItmGrp == YesNoType.ntYes)
                {
                    inhertCbx.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, BoModeVisualBehavior.mvb_False);
                    genComItem.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, BoModeVisualBehavior.mvb_False);
                }
                else
                {
                    inhertCbx.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, BoModeVisualBehavior.mvb_True);
                    genComItem.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, udo.U_BatchCreate == YesNoType.ntYes ? BoModeVisualBehavior.mvb_True : BoModeVisualBehavior.mvb_False);
                }
            }
            catch (Exception)
            {
                // The exception is rethrown unchanged. The finally block still unfreezes the form
                // and releases the wrappers before the error reaches OnFormDataLoadAfter.
                throw;
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(genComItem);
                Memory.ReleaseComObject(inhertCbx);
                Memory.ReleaseComObject(oItems);
            }
        }

        /// <summary>
        /// Rebuilds the planning combo from OCYC and copies the planning settings of the default
        /// revision into the form's user data sources, writing yes/no flags as "Y"/"N" and numbers
        /// as text.
        /// </summary>
        private void SetPlanningDataValues(Form form, IItemDetails udo)
        {
            Items oItems = form.Items;
            Item pldorIcbx_item = oItems.Item("pldorIcbx");
            SAPbouiCOM.ComboBox pldorIcbx = (SAPbouiCOM.ComboBox)pldorIcbx_item.Specific;

            try
            {
                // Values are removed from the last index down to 0, so the indexes still to be
                // removed do not shift. For 3 values it removes index 2, then 1, then 0.
                for (int i = pldorIcbx.ValidValues.Count; i > 0; i--)
                {
                    pldorIcbx.ValidValues.Remove((i - 1), BoSearchKey.psk_Index);
                }
                // A blank entry with value "0" always comes first, ahead of the rows read from
                // OCYC.
                pldorIcbx.ValidValues.Add("0", "");

                QueryManager qm = new QueryManager();
                qm.SimpleTableName = "OCYC";
                qm.SetSimpleResultFields(new string[] { "Code", "Name" });

                // Adds one combo entry per OCYC row, in the order the recordset returns them,
                // using Code as the value and Name as the description.
                using (var rs = qm.ExecuteSimpleParameters(""))
                {
                    for (int i = 0; i < rs.RecordCount; i++)
                    {
                        pldorIcbx.ValidValues.Add(rs.Fields.Item("Code").Value, rs.Fields.Item("Name").Value);
                        rs.MoveNext();
                    }
                }

                int ii = 1;
                foreach (IItemDetailsRevisions rev in udo.Revisions)
                {
                    // Only revisions marked as default write to the form. If more than one is
                    // marked, the last one in the collection wins.
                    if (rev.U_Default == YesNoType.ntYes)
                    {
                        form.DataSources.UserDataSources.Item("FrcPrmUds").Value = rev.U_ForcePrimaryDemand == YesNoType.ntYes ? "Y" : "N";
                        form.DataSources.UserDataSources.Item("UseIPPUds").Value = rev.U_UseItmPerPurchUnit == YesNoType.ntYes ? "Y" : "N";
                        form.DataSources.UserDataSources.Item("PlnMetUds").Value = rev.U_PlanningMethod;
                        form.DataSources.UserDataSources.Item("IltScpUds").Value = rev.U_ILeadTimeScope;
                        form.DataSources.UserDataSources.Item("PrcMetUds").Value = rev.U_ProcurementMethod;
                        form.DataSources.UserDataSources.Item("ordIntUds").Value = rev.U_OrderInterval.ToString();
                        form.DataSources.UserDataSources.Item("OrdMltUds").Value = rev.U_OrderMultiple.ToString();
                        form.DataSources.UserDataSources.Item("LedTimUds").Value = rev.U_LeadTime.ToString();
                        form.DataSources.UserDataSources.Item("TolDayUds").Value = rev.U_ToleranceDays.ToString();
                        form.DataSources.UserDataSources.Item("ILeadTUds").Value = rev.U_ILeadTime.ToString();
                        form.DataSources.UserDataSources.Item("MinOrdUds").Value = rev.U_MinOrderQty.ToString();
                        form.DataSources.UserDataSources.Item("MaxOrdUds").Value = rev.U_MaxOrderQty.ToString();
                        form.DataSources.UserDataSources.Item("ILedTTUds").Value = rev.U_InternalLeadTimeTransfer.ToString();

                        // The same query on OHEM by empID is run twice, once for each planner.
                        // Each planner's name is formed as "firstName lastName".
                        qm = new QueryManager();
                        qm.SimpleTableName = "OHEM";
                        qm.SetSimpleResultFields(new string[] { "firstName", "lastName" });
                        qm.SetSimpleWhereFields(new string[] { "empID" });

                        using (var rs = qm.ExecuteSimpleParameters(string.Empty, rev.U_PlanerI))
                        {
                            // When no employee matches, the planner field keeps whatever value it
                            // had before; it is not cleared.
                            if (rs.RecordCount > 0)
                                form.DataSources.UserDataSources.Item("PlanIUds").Value = rs.Fields.Item("firstName").Value + " " + rs.Fields.Item("lastName").Value;
                        }
                        using (var rs = qm.ExecuteSimpleParameters(string.Empty, rev.U_PlanerII))
                        {
                            if (rs.RecordCount > 0)
                                form.DataSources.UserDataSources.Item("PlanIIUds").Value = rs.Fields.Item("firstName").Value + " " + rs.Fields.Item("lastName").Value;
                        }
                    }
                    ii++;
                }
            }
            finally
            {
                Memory.ReleaseComObject(pldorIcbx);
                Memory.ReleaseComObject(pldorIcbx_item);
                Memory.ReleaseComObject(oItems);
            }
        }

        /// <summary>
        /// Rebuilds both revision combos from the item's revisions and selects the default one in
        /// each, copying its description into the two edit texts. Nothing is changed when the
        /// item-code field is empty.
        /// </summary>
        private void GetRevisionsCodes(Form frm, IItemDetails udo)
        {
            Items oItems = frm.Items;
            Item odrRevCbx_item = oItems.Item("idtItCTbx");
            SAPbouiCOM.EditText odrRevCbx = (SAPbouiCOM.EditText)odrRevCbx_item.Specific;

            Item idtRevCbx_item = oItems.Item("inrevcbx");
            SAPbouiCOM.ComboBox idtRevCbx = (SAPbouiCOM.ComboBox)idtRevCbx_item.Specific;

            Item plidrevitem = oItems.Item("pldevcbx");
            SAPbouiCOM.ComboBox plidrevcbx = (SAPbouiCOM.ComboBox)plidrevitem.Specific;

            Item idtRevtxt_item = oItems.Item("inrvnedt");
            SAPbouiCOM.EditText idtRevtxt = (SAPbouiCOM.EditText)idtRevtxt_item.Specific;

            Item plidrevItem = oItems.Item("pldvnedt");
            SAPbouiCOM.EditText plidrevtxt = (SAPbouiCOM.EditText)plidrevItem.Specific;

            try
            {
                if (!String.IsNullOrEmpty(odrRevCbx.Value))
                {
                    // The loop runs over the identification combo's count and removes the same
                    // index from both combos, from the last index down.
                    for (int i = idtRevCbx.ValidValues.Count; i > 0; i--)
                    {
                        idtRevCbx.ValidValues.Remove((i - 1), BoSearchKey.psk_Index);
                        plidrevcbx.ValidValues.Remove((i - 1), BoSearchKey.psk_Index);
                    }
                    udo.Revisions.SetCurrentLine(0);
                    foreach (IItemDetailsRevisions rev in udo.Revisions)
                    {
                        // Revisions with an empty code are left out of both combos.
                        if (!String.IsNullOrEmpty(rev.U_Code))
                        {
                            idtRevCbx.ValidValues.Add(rev.U_Code, rev.U_Description);
                            plidrevcbx.ValidValues.Add(rev.U_Code, rev.U_Description);
                            // Selection is by value, so the default revision's code must be one
                            // just added above.
                            if (rev.U_Default == YesNoType.ntYes)
                            {
                                idtRevCbx.Select(rev.U_Code, BoSearchKey.psk_ByValue);
                                plidrevcbx.Select(rev.U_Code, BoSearchKey.psk_ByValue);
                                idtRevtxt.Value = rev.U_Description;
                                plidrevtxt.Value = rev.U_Description;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                //Do nothing.
            }
            finally
            {
                Memory.ReleaseComObject(plidrevtxt);
                Memory.ReleaseComObject(plidrevItem);
                Memory.ReleaseComObject(idtRevtxt);
                Memory.ReleaseComObject(idtRevtxt_item);
                Memory.ReleaseComObject(plidrevcbx);
                Memory.ReleaseComObject(plidrevitem);
                Memory.ReleaseComObject(idtRevCbx);
                Memory.ReleaseComObject(idtRevCbx_item);
                Memory.ReleaseComObject(odrRevCbx);
                Memory.ReleaseComObject(odrRevCbx_item);
                Memory.ReleaseComObject(oItems);
            }
        }

        /// <summary>
        /// Writes the default revision's stock settings into user data sources and loads its
        /// warehouse rows into the grid. It then toggles between header-level and per-warehouse
        /// stock fields based on the MibwCbx checkbox.
        /// </summary>
        public void UpdateInventoryTextBoxesAndMatrix(Form frm, IItemDetails udo)
        {
            Items oItems = frm.Items;
            DataSource oDataS = frm.DataSources;
            DBDataSources oDBdataSources = oDataS.DBDataSources;
            Item checkBoxMib_item = oItems.Item("MibwCbx");
            SAPbouiCOM.CheckBox checkBoxMib = (SAPbouiCOM.CheckBox)checkBoxMib_item.Specific;

            Item minStoTxt_item = oItems.Item("invMaxTxt");
            Item maxStoTxt_item = oItems.Item("invMinTxt");
            Item reqStoTxt_item = oItems.Item("invreqPur");
            SAPbouiCOM.EditText minStoTxt = (SAPbouiCOM.EditText)minStoTxt_item.Specific;
            SAPbouiCOM.EditText maxStoTxt = (SAPbouiCOM.EditText)maxStoTxt_item.Specific;
            SAPbouiCOM.EditText reqStoTxt = (SAPbouiCOM.EditText)reqStoTxt_item.Specific;

            Item whsMtx_item = oItems.Item("invWhsMtx");
            SAPbouiCOM.Grid whsMtx = (SAPbouiCOM.Grid)whsMtx_item.Specific;

            GridColumn columnMinQty = whsMtx.Columns.Item("U_MinStock");
            GridColumn columnMaxQty = whsMtx.Columns.Item("U_ReqStock");
            GridColumn columnReqQty = whsMtx.Columns.Item("U_MaxStock");

            Item revMtx_item = oItems.Item("idtRevMtx");
            SAPbouiCOM.Matrix revMtx = (SAPbouiCOM.Matrix)revMtx_item.Specific;

            DataTable dt = oDataS.DataTables.Item("InvDatDT");
            DBDataSource dbds = oDBdataSources.Item("@DORBEFEN_IDT13");

            try
            {
                int i = 1;
                foreach (IItemDetailsRevisions rev in udo.Revisions)
                {
                    if (rev.U_Default == YesNoType.ntYes)
                    {
                        // The manage-by-warehouse flag is written as "Y"/"N" before the checkbox
                        // is read further down.
                        frm.DataSources.UserDataSources.Item("MgbWhsUds").Value = rev.U_ManagInvByWhs == YesNoType.ntYes ? "Y" : "N";
                        frm.DataSources.UserDataSources.Item("MinstoUds").Value = rev.U_MinStock.ToString();
                        frm.DataSources.UserDataSources.Item("MaxstoUds").Value = rev.U_MaxStock.ToString();
                        frm.DataSources.UserDataSources.Item("ReqstoUds").Value = rev.U_ReqStock.ToString();

                        // The single rule limits the copy from @DORBEFEN_IDT13 to rows whose
                        // U_RevisionCode equals the default revision's code.
                        Dictionary<string, string> rules = new Dictionary<string, string>();
                        rules.Add("U_RevisionCode", rev.U_Code);
                        // _udo and RevisionProp must be set before the copy, because
                        // FillDynamiclyGrid reads both while the rows are being written. Clearing
                        // the data table first stops rows from a previous load from remaining.
                        _udo = udo;
                        dt.Rows.Clear();
                        RevisionProp = rev.U_Code;
                        DataTableDbDataSourceTools.CopyDbDataSourceToDataTable(dt, dbds, rules, FillDynamiclyGrid);
                    }
                    i++;
                }

                // When the checkbox is checked, the three header stock text boxes are disabled and
                // read-only in OK mode, and the grid's stock columns are shown and editable. When
                // it is unchecked, the reverse applies.
                if (checkBoxMib.Checked)
                {
                    minStoTxt_item.Enabled = false;
                    maxStoTxt_item.Enabled = false;
                    reqStoTxt_item.Enabled = false;
                    minStoTxt_item.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable,
                        1,
                        BoModeVisualBehavior.mvb_False);
                    maxStoTxt_item.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable,
                        1,
                        BoModeVisualBehavior.mvb_False);
                    reqStoTxt_item.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable,
                        1,
                        BoModeVisualBehavior.mvb_False);
                    columnMinQty.Visible = true;
                    columnMaxQty.Visible = true;
                    columnReqQty.Visible = true;
                    columnMinQty.Editable = true;
                    columnMaxQty.Editable = true;
                    columnReqQty.Editable = true;
                }
                else
                {
                    minStoTxt_item.Enabled = true;
                    maxStoTxt_item.Enabled = true;
                    reqStoTxt_item.Enabled = true;
                    minStoTxt_item.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable,
                        1,
                        BoModeVisualBehavior.mvb_True);
                    maxStoTxt_item.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable,
                        1,
                        BoModeVisualBehavior.mvb_True);
                    reqStoTxt_item.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable,
                        1,
                        BoModeVisualBehavior.mvb_True);
                    columnMinQty.Visible = false;
                    columnMaxQty.Visible = false;
                    columnReqQty.Visible = false;
                    columnMinQty.Editable = false;
                    columnMaxQty.Editable = false;
                    columnReqQty.Editable = false;
                }
            }
            finally
            {
                // Clearing _udo makes FillDynamiclyGrid do nothing when it is called outside this
                // method.
                _udo = null;
                Memory.ReleaseComObject(revMtx);
                Memory.ReleaseComObject(revMtx_item);
                Memory.ReleaseComObject(columnMaxQty);
                Memory.ReleaseComObject(columnReqQty);
                Memory.ReleaseComObject(columnMinQty);
                Memory.ReleaseComObject(whsMtx);
                Memory.ReleaseComObject(whsMtx_item);
                Memory.ReleaseComObject(minStoTxt_item);
                Memory.ReleaseComObject(maxStoTxt_item);
                Memory.ReleaseComObject(reqStoTxt_item);
                Memory.ReleaseComObject(checkBoxMib);
                Memory.ReleaseComObject(checkBoxMib_item);
                Memory.ReleaseComObject(oItems);
            }
        }
        /// <summary>
        /// Updates warehouses view in item master data
        /// </summary>

        internal void FillDynamiclyGrid(ref System.Xml.Linq.XDocument dt)
        {
            // Only acts during UpdateInventoryTextBoxesAndMatrix, which is when _udo is set.
            if (_udo != null)
            {
                List<Tuple<string, double, double, double, double>> stockStockValues = new List<Tuple<string, double, double, double, double>>();
                // Without both an item code and a revision code, the stock list stays empty, so
                // every row gets the "0.0" values below.
                if (!string.IsNullOrEmpty(_udo.U_ItemCode) && !string.IsNullOrEmpty(RevisionProp))
                {
                    using (var rs = new ItemDetailsBaseQuerties().GetWarehouseQuantitiesForItem("", _udo.U_ItemCode, RevisionProp))
                    {
                        for (int i = 0; i < rs.RecordCount; i++)
                        {
                            // Each tuple holds, in order, the warehouse code, InStock, Commited,
                            // Ordered and OnPick.
                            Tuple<string, double, double, double, double> Item = new Tuple<string, double, double, double, double>((string)rs.Fields.Item("WhsCode").Value, (double)rs.Fields.Item("InStock").Value, (double)rs.Fields.Item("Commited").Value, (double)rs.Fields.Item("Ordered").Value, (double)rs.Fields.Item("OnPick").Value);
                            stockStockValues.Add(Item);
                            rs.MoveNext();
                        }
                    }
                }
                foreach (var row in dt.Descendants("Row"))
                {
                    // The warehouse code of each XML row is read from the cell whose ColumnUid is
                    // U_WhsCode.
                    string whsCode = row.Descendants("Cell").FirstOrDefault(p => p.Element("ColumnUid").Value == "U_WhsCode").Element("Value").Value;

                    // The warehouse name comes from the first inventory line with the same code,
                    // compared exactly. With no match, the name cell is left unchanged.
                    IItemDetailsInventoryLines wareHouse = _udo.InventoryLines.Where(l => l.U_WhsCode == whsCode).FirstOrDefault();
                    if (wareHouse != null)
                    {
                        DataTableDbDataSourceTools.SetCellValue(row, "InvWhsNmDs", wareHouse.DS_WhsName);
                    }
                    // Stock rows are matched to the warehouse code ignoring case, unlike the
                    // inventory-line lookup above.
                    Tuple<string, double, double, double, double> stockValue = stockStockValues.Where(q => q.Item1.Equals(whsCode, StringComparison.InvariantCultureIgnoreCase)).FirstOrDefault();
                    if (stockValue != null)
                    {
                        DataTableDbDataSourceTools.SetCellValue(row, "OnHandCol", stockValue.Item2.ToString());
                        // Available is in-stock minus committed. For example, 100 in stock with 30
                        // committed gives "70".
                        DataTableDbDataSourceTools.SetCellValue(row, "AvailCol", (stockValue.Item2 - stockValue.Item3).ToString());
                        DataTableDbDataSourceTools.SetCellValue(row, "OrderCol", stockValue.Item4.ToString());
                        DataTableDbDataSourceTools.SetCellValue(row, "CommitCol", stockValue.Item3.ToString());
                        DataTableDbDataSourceTools.SetCellValue(row, "ComPorCol", stockValue.Item5.ToString());
                    }
                    else
                    {
                        // Warehouses without a stock row show zero in all five quantity columns.
                        DataTableDbDataSourceTools.SetCellValue(row, "OnHandCol", "0.0");
                        DataTableDbDataSourceTools.SetCellValue(row, "AvailCol", "0.0");
                        DataTableDbDataSourceTools.SetCellValue(row, "OrderCol", "0.0");
                        DataTableDbDataSourceTools.SetCellValue(row, "CommitCol", "0.0");
                        DataTableDbDataSourceTools.SetCellValue(row, "ComPorCol", "0.0");

                    }
                }
            }
        }

        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms of type DORBEFEN_ItemDetails are handled by this class.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_ItemDetails";
        }

        /// <summary>
        /// Makes column 3 non-editable in each matrix row whose revision has a code for which
        /// CheckRevisionUsability returns true. Matrix rows start at 1, so revision index i is row
        /// i + 1.
        /// </summary>
        private void DisableCellsForUsingRevisionCodes(IItemDetails udo, Matrix matrix)
        {
            try
            {
                SAPbouiCOM.CommonSetting commonSettings = matrix.CommonSetting;
                for (int i = 0; i < udo.Revisions.Count; i++)
                {
                    udo.Revisions.SetCurrentLine(i);
                    if (!string.IsNullOrEmpty(udo.Revisions.U_Code)
                        && ItemUtils.CheckRevisionUsability("", udo.U_ItemCode, udo.Revisions.U_Code))
                    {
                        commonSettings.SetCellEditable(i + 1, 3, false);
                    }
                }
            }
            catch (Exception ex)
            {
                // On error the revision cursor is reset to the first line, and the exception is
                // wrapped with the original kept as the inner exception.
                udo.Revisions.SetCurrentLine(0);
                throw new Exception($"Revision code cell could not be disabled: {ex.Message}", ex);
            }
        }

        private List<string> GetExistingBillOfMaterials(string itemCode)
        {
            List<string> result = new List<string>();
            QueryManager qm = new QueryManager();
            qm.SimpleTableName = "@DORBEFEN_OBOM";
            qm.SetSimpleResultFields(new string[] { "U_Revision" });
            qm.SetSimpleWhereFields(new string[] { "U_ItemCode" });
            using (CTRecordset rs = qm.ExecuteSimpleParameters("", itemCode))
            {
                int count = rs.RecordCount;
                if (count == 0)
                {
                    return result;
                }
                for (int i = 0; i < count; i++)
                {
                    result.Add(rs.Fields.Item("U_Revision").Value);
                    rs.MoveNext();
                }

                return result;
            }
        }

        /// <summary>
        /// Column 9 of a revision row is editable only when a bill of materials exists for that
        /// revision's code. Example: BOMs for "A" and "B" with revisions "A" and "C" make row 1
        /// editable and row 2 not.
        /// </summary>
        private void SetIsMrpDefaultCheckBoxes(Form form, IItemDetails udo)
        {
            Items items = form.Items;
            Item revMtx_item = items.Item(name: "idtRevMtx");
            Matrix revMtx = revMtx_item.Specific as SAPbouiCOM.Matrix;
            SAPbouiCOM.CommonSetting commonSetting = revMtx.CommonSetting;

            try
            {
                var existingBillOfMaterialsRevisions = GetExistingBillOfMaterials(udo.U_ItemCode);
                var revisionsCount = udo.Revisions.Count;
                for (int i = 0; i < revisionsCount; i++)
                {
                    udo.Revisions.SetCurrentLine(row: i);
                    // Revisions without a code are skipped, so their cells keep their current
                    // editability.
                    if (String.IsNullOrEmpty(udo.Revisions.U_Code)) continue;
                    commonSetting.SetCellEditable(i + 1, 9, existingBillOfMaterialsRevisions.Contains(udo.Revisions.U_Code));
                }
            }
            finally
            {
                Memory.ReleaseComObject(commonSetting);
                Memory.ReleaseComObject(revMtx);
                Memory.ReleaseComObject(revMtx_item);
                Memory.ReleaseComObject(items);
            }
        }

        /// <summary>
        /// Same query as the single-argument overload. isBomAtAll is true only when at least one
        /// bill of materials row exists for the item.
        /// </summary>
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
    }
}
