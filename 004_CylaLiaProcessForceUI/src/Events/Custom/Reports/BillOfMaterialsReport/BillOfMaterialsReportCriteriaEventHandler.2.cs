/*
 * Drives the criteria form of the bill of materials report. It fills the item code range from
 * choose-from-list picks, resets or closes the criteria, and opens the item property selector. On
 * OK it runs a stored procedure whose result names a temporary table, which a newly opened report
 * form then loads. Once that report form is open, the criteria form's ID is stored on it, and the
 * criteria form holds a guard flag and the child's ID. The before-handlers for choose-from-list,
 * click and close read these resources to cancel the event and focus the child instead.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Menu;
using CylaLia.ProcessForce.Tools.DataTransferers;
using CylaLia.ProcessForce.UI.Events.Custom.ItemPropertiesSelector;
using CylaLia.ProcessForce.UI.Forms.Custom.Reports.BillOfMaterials;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.Reports.BillOfMaterialsReport
{
    /// <summary>
    /// Registers the handler for the criteria form type.
    /// </summary>
    [EnableEvent("DORBEFEN_BOMREPCR")]
    internal class BillOfMaterialsReportCriteriaEventHandler : ApplicationItemEvent
    {
        public BillOfMaterialsReportCriteriaEventHandler()
        {
        }

        /// <summary>
        /// Accepts an event only when its form type matches the one in the attribute above.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent) => itemEvent.FormTypeEx == "DORBEFEN_BOMREPCR";

        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var formUid = itemEvent.CurrentForm.UniqueID;

            // While the guard is set, the pick is cancelled and the child report form is brought
            // forward, so the criteria form behaves as modal.
            if (FormDataHolder.GetResource(formUid, "modalityGuard") == true)
            {
                SetBubbleEvent(false);

                Form childForm = ConnectionHolder.Application.Forms.Item(FormDataHolder.GetResource(formUid, "childFormUid"));
                childForm.Select();
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Events without choose-from-list data carry nothing to copy, so the method returns
            // early.
            if (itemEvent.CFL_Event is null)
            {
                return;
            }

            Form form = itemEvent.CurrentForm;
            var uniqueId = form.UniqueID;
            ChooseFromListEvent cflEvent = itemEvent.CFL_Event;
            DataTable selectedValues = cflEvent.SelectedObjects;

            // Only the first selected row is used; an empty or null selection leaves both item
            // codes unchanged.
            if (selectedValues is not null && selectedValues.Rows.Count > 0)
            {
                // The from and to lookups write into separate user data sources, UD_0 and UD_1;
                // any other list UID is ignored.
                if (cflEvent.ChooseFromListUID == "cfl_ItemCode_f")
                {
                    var us = form.DataSources.UserDataSources.Item("UD_0");
                    us.Value = selectedValues.GetValue("ItemCode", 0);
                }
                else if (cflEvent.ChooseFromListUID == "cfl_ItemCode_t")
                {
                    var us = form.DataSources.UserDataSources.Item("UD_1");
                    us.Value = selectedValues.GetValue("ItemCode", 0);
                }
            }
        }

        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var formUid = itemEvent.CurrentForm.UniqueID;

            // The same guard applies to clicks, so no button on this form acts while the report
            // form is registered as its child.
            if (FormDataHolder.GetResource(formUid, "modalityGuard") == true)
            {
                SetBubbleEvent(false);

                Form childForm = ConnectionHolder.Application.Forms.Item(FormDataHolder.GetResource(formUid, "childFormUid"));
                childForm.Select();
            }
        }

        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            var uniqueId = form.UniqueID;

            if (itemEvent.ItemUID == "btn_Ok")
            {
                // The form stays frozen for the whole run and is unfrozen in finally, so a failure
                // still leaves it responsive.
                form.Freeze(true);

                try
                {
                    var childForm = FormDispatcher.Dispatch("DORBEFEN_BOMREP").LoadForm();

                    // The child records its parent, and the parent gets the guard and the child's
                    // ID. These are stored before the query runs, so the guard stays set even if
                    // the query throws.
                    FormDataHolder.SetResource(childForm.UniqueID, "parentForm", uniqueId);

                    FormDataHolder.SetResource(uniqueId, "modalityGuard", true);
                    FormDataHolder.SetResource(uniqueId, "childFormUid", childForm.UniqueID);

                    var itemText_F = ((EditText)(form.Items.Item("txt_Itm_f").Specific)).Value;
                    var itemText_T = ((EditText)(form.Items.Item("txt_Item_t").Specific)).Value;

                    var itemGroup = ((ComboBox)(form.Items.Item("cmb_ItmGr").Specific)).Value;
                    var revision = ((ComboBox)(form.Items.Item("cmb_RevSt").Specific)).Value;
                    var isDefault = ((ComboBox)(form.Items.Item("cmb_IsDflt").Specific)).Value;
                    var isMRP = ((ComboBox)(form.Items.Item("cmb_IsMrpD").Specific)).Value;

                    var queryManager = new QueryManager();
                    // SQL Server takes EXEC with a bare name, while any other database type takes
                    // CALL with a quoted procedure name and parenthesised arguments. Both pass the
                    // same thirteen parameters.
                    if (ConnectionHolder.DbType == DatabaseType.dt_MSSQL)
                    {
                        queryManager.CommandText = "EXEC DORBEFEN_REP_BOM_TREE_PROC @par1, @par2, @par3, @par4, @par5, @par6, @par7, @par8, @par9, @par10, @par11, @par12, @par13";
                    }
                    else
                    {
                        queryManager.CommandText = "CALL \"DORBEFEN_REP_BOM_TREE_PROC\" (@par1, @par2, @par3, @par4, @par5, @par6, @par7, @par8, @par9, @par10, @par11, @par12, @par13)";
                    }

                    // Each filter is sent as a pair: a 0/1 flag saying whether it applies, then
                    // its value. An empty from item code sends par1 = 0 and an empty par2.
                    queryManager.AddParameter("par1", string.IsNullOrEmpty(itemText_F)
                            ? 0
                            : 1);
                    queryManager.AddParameter("par2", itemText_F);
                    queryManager.AddParameter("par3", string.IsNullOrEmpty(itemText_T)
                            ? 0
                            : 1);
                    queryManager.AddParameter("par4", itemText_T);
                    // For combos, 'All' also counts as no filter. A group of 'All' sends par5 = 0,
                    // while par6 still carries the text 'All'.
                    queryManager.AddParameter("par5", string.IsNullOrEmpty(itemGroup) || itemGroup.Equals("All")
                            ? 0
                            : 1);
                    queryManager.AddParameter("par6", itemGroup);
                    queryManager.AddParameter("par7", string.IsNullOrEmpty(revision) || revision.Equals("All")
                            ? 0
                            : 1);
                    queryManager.AddParameter("par8", revision);
                    queryManager.AddParameter("par9", string.IsNullOrEmpty(isDefault) || isDefault.Equals("All")
                            ? 0
                            : 1);
                    queryManager.AddParameter("par10", isDefault);
                    queryManager.AddParameter("par11", string.IsNullOrEmpty(isMRP) || isMRP.Equals("All")
                            ? 0
                            : 1);
                    queryManager.AddParameter("par12", isMRP);
                    // The last argument is the SQL text that ItemPropertiesDataTransferer builds
                    // for this form, which ties in the selection made through btn_ItmPr.
                    queryManager.AddParameter("par13", ItemPropertiesDataTransferer.GetSqlQuery(FormUID, true).ToString());

                    var preparedSql = queryManager.GetPreparedSQL();

                    using var recordset = QueryManager.CreateSAPRecordset(string.Empty);

                    recordset.DoQuery(preparedSql);

                    // The first field of the current row is taken as the temporary table ID, and
                    // it is stored on the child even when empty.
                    string temporaryTableUid = recordset.Fields.Item(0).Value;

                    FormDataHolder.SetResource(childForm.UniqueID, "temporaryTableUid", temporaryTableUid);

                    // Data and depth choices are loaded only when an ID came back; otherwise the
                    // report form is opened but nothing is loaded into it here.
                    if (!string.IsNullOrEmpty(temporaryTableUid))
                    {
                        BillOfMaterialReportForm.LoadDataFromTemporaryTable(childForm, 1);
                        var cbx = ((ComboBox)childForm.Items.Item("DepthCbx").Specific);
                        BillOfMaterialReportForm.LoadDepthComboBox(cbx, temporaryTableUid);

                        cbx.Select(0, BoSearchKey.psk_Index);
                    }
                }
                catch (Exception ex)
                {
                    // Errors are only shown in the status bar, and the report form and guard set
                    // above stay in place.
                    ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                }
                finally
                {
                    itemEvent.CurrentForm.Freeze(false);
                }
            }
            else if (itemEvent.ItemUID == "btn_SelAll")
            {
                // Resetting clears both item codes and moves each of the four combos to its first
                // entry.
                form.DataSources.UserDataSources.Item("UD_0").Value = "";
                form.DataSources.UserDataSources.Item("UD_1").Value = "";
                var f_ItemGroup = (ComboBox)(form.Items.Item("cmb_ItmGr").Specific);
                f_ItemGroup.Select(0, BoSearchKey.psk_Index);
                var f_Revision = (ComboBox)(form.Items.Item("cmb_RevSt").Specific);
                f_Revision.Select(0, BoSearchKey.psk_Index);
                var f_IsDefault = (ComboBox)(form.Items.Item("cmb_IsDflt").Specific);
                f_IsDefault.Select(0, BoSearchKey.psk_Index);
                var f_IsMRPDem = (ComboBox)(form.Items.Item("cmb_IsMrpD").Specific);
                f_IsMRPDem.Select(0, BoSearchKey.psk_Index);
            }
            else if (itemEvent.ItemUID == "btn_ItmPr")
            {
                var propertySelector = FormDispatcher.Dispatch("DORBEFEN_IPSF").LoadForm();
                var propertySelector_uid = propertySelector.UniqueID;

                // Binding the two form IDs lets the OK handler later fetch the chosen properties
                // as SQL for this criteria form.
                ItemPropertiesDataTransferer.BindForms(FormUID, propertySelector_uid);
                ItemPropertiesFormData.LoadData(propertySelector, form.TypeEx);
            }
            else if (itemEvent.ItemUID == "btn_Cncl")
            {
                // The close request still passes through OnFormCloseBefore, which cancels it while
                // the guard is set.
                itemEvent.CurrentForm.Close();
            }
        }

        public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var formUid = itemEvent.CurrentForm.UniqueID;

            // The same guard keeps the criteria form open while its report form is registered,
            // focusing the child instead.
            if (FormDataHolder.GetResource(formUid, "modalityGuard") == true)
            {
                SetBubbleEvent(false);

                Form childForm = ConnectionHolder.Application.Forms.Item(FormDataHolder.GetResource(formUid, "childFormUid"));
                childForm.Select();
            }
        }
    }
}
