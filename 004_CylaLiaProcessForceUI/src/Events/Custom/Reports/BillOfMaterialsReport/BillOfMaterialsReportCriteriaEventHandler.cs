/*
 * Handles item events of the bill-of-materials report criteria form. It copies chosen item codes
 * into the form's user data sources, resets the filters, opens an item properties selector, and on
 * OK runs a stored procedure whose result fills a newly opened report form. The two forms are
 * linked through FormDataHolder resources: the report form gets "parentForm", and the criteria
 * form gets "childFormUid" plus a "modalityGuard" flag. While that flag is true, the click,
 * choose-from-list and close handlers cancel the event and bring the report form to the front, so
 * the criteria form behaves as modal.
 */
using System;
using System.Linq;

using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.Tools.DataTransferers;
using CylaLia.Core.UI.Attributes;
using PostSharp.Patterns.Diagnostics;
namespace CylaLia.ProcessForce.UI.Events.Custom.Reports.BillOfMaterialsReport
{
    [EnableEvent("DORBEFEN_BOMREPCR")]
    class BillOfMaterialsReportCriteriaEventHandler : ApplicationItemEvent
    {
        public BillOfMaterialsReportCriteriaEventHandler()
        {
        }
        /// <summary>
        /// Claims only events whose form type matches the criteria form type, so the overrides
        /// below run for no other form.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_BOMREPCR";
        }
        /// <summary>
        /// While the guard is set, the choose-from-list is cancelled and the report form recorded
        /// under "childFormUid" is selected instead.
        /// </summary>
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var formUID = itemEvent.CurrentForm.UniqueID;

            if (FormDataHolder.GetResource(formUID, "modalityGuard") == true)
            {
                SetBubbleEvent(false);
                ConnectionHolder.Application.Forms.Item(FormDataHolder.GetResource(formUID, "childFormUid") as String).Select();
            }
        }
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Events without choose-from-list data are ignored.
            if (itemEvent.CFL_Event == null)
                return;
            var form = itemEvent.CurrentForm;
            var formUID = form.UniqueID;
            var CFL_Event = itemEvent.CFL_Event;
            var result = CFL_Event.SelectedObjects;
            // Only the first selected row is used; an empty or null selection leaves both fields
            // unchanged.
            if (result != null && result.Rows.Count > 0)
            {
                // The two list UIDs fill the "from" (UD_0) and "to" (UD_1) item code bounds
                // respectively; any other list UID is ignored.
                if (CFL_Event.ChooseFromListUID == "cfl_ItemCode_f")
                {
                    form.DataSources.UserDataSources.Item("UD_0").Value = result.GetValue("ItemCode", 0);
                }
                else if (CFL_Event.ChooseFromListUID == "cfl_ItemCode_t")
                {
                    form.DataSources.UserDataSources.Item("UD_1").Value = result.GetValue("ItemCode", 0);
                }
            }

        }
        /// <summary>
        /// Same guard as for choose-from-list: while the report form is tracked, clicks on this
        /// form are swallowed and focus moves to the report form.
        /// </summary>
        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var formUID = itemEvent.CurrentForm.UniqueID;

            if (FormDataHolder.GetResource(formUID, "modalityGuard") == true)
            {
                SetBubbleEvent(false);
                ConnectionHolder.Application.Forms.Item(FormDataHolder.GetResource(formUID, "childFormUid") as String).Select();
            }
        }
        /// <summary>
        /// Dispatches on the button UID: OK runs the report, select-all resets the filters, item
        /// properties opens the selector, and cancel closes the form.
        /// </summary>
        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            var formUID = form.UniqueID;
            if (itemEvent.ItemUID == "btn_Ok")
            {
                // Freezing suppresses redraws while the report form is created and filled.
                form.Freeze(true);
                try
                {
                    // The report form is created before the query runs so its UID can be recorded
                    // on both sides; the parentForm resource lets the report form find this form
                    // again.
                    var newForm = FormDispatcher.Dispatch("DORBEFEN_BOMREP").LoadForm();
                    FormDataHolder.SetResource(newForm.UniqueID, "parentForm", formUID);
                    // Set before the criteria are read so that, from here on, clicks,
                    // choose-from-list and close on this form are blocked and focus goes to the
                    // result form. If a later step throws, the catch clears this flag again.
                    FormDataHolder.SetResource(formUID, "modalityGuard", true);
                    FormDataHolder.SetResource(formUID, "childFormUid", newForm.UniqueID);

                    var tboItemF = form.Items.Item("txt_Itm_f");
                    var i1 = (tboItemF.Specific as SAPbouiCOM.EditText).Value;
                    var tboItemT = form.Items.Item("txt_Item_t");
                    var i2 = (tboItemT.Specific as SAPbouiCOM.EditText).Value;

                    var iddlItemGrp = form.Items.Item("cmb_ItmGr");
                    var ig1 = (iddlItemGrp.Specific as SAPbouiCOM.ComboBox).Value;

                    var iddlRevSt = form.Items.Item("cmb_RevSt");
                    var rs1 = (iddlRevSt.Specific as SAPbouiCOM.ComboBox).Value;

                    var iddlIsDftl = form.Items.Item("cmb_IsDflt");
                    var d1 = (iddlIsDftl.Specific as SAPbouiCOM.ComboBox).Value;

                    var iddlIsMrpDep = form.Items.Item("cmb_IsMrpD");
                    var md1 = (iddlIsMrpDep.Specific as SAPbouiCOM.ComboBox).Value;

                    var query = new QueryManager();
                    // The same procedure is called with EXEC on MSSQL and with CALL and a quoted
                    // name on any other database type; the thirteen parameters are identical.
                    if (ConnectionHolder.DbType == DatabaseType.MSSQL)
                    {
                        query.CommandText = "EXEC DORBEFEN_REP_BOM_TREE_PROC @par1, @par2, @par3, @par4, @par5, @par6, @par7, @par8, @par9, @par10, @par11, @par12, @par13";
                    }
                    else
                    {
                        query.CommandText = "CALL \"DORBEFEN_REP_BOM_TREE_PROC\" (@par1, @par2, @par3, @par4, @par5, @par6, @par7, @par8, @par9, @par10, @par11, @par12, @par13)";
                    }
                    // Parameters come in pairs: a flag saying whether the filter applies, then its
                    // value. An empty text gives flag 0; for the combos, an empty value or "All"
                    // also gives 0. For example, item group "All" sends par5 = 0 and par6 = "All",
                    // while a from-item of "A100" sends par1 = 1 and par2 = "A100".
                    query.AddParameter("par1", String.IsNullOrEmpty(i1) ? 0 : 1);
                    query.AddParameter("par2", i1);
                    query.AddParameter("par3", String.IsNullOrEmpty(i2) ? 0 : 1);
                    query.AddParameter("par4", i2);
                    query.AddParameter("par5", String.IsNullOrEmpty(ig1) || ig1.Equals("All") ? 0 : 1);
                    query.AddParameter("par6", ig1);
                    query.AddParameter("par7", String.IsNullOrEmpty(rs1) || rs1.Equals("All") ? 0 : 1);
                    query.AddParameter("par8", rs1);
                    query.AddParameter("par9", String.IsNullOrEmpty(d1) || d1.Equals("All") ? 0 : 1);
                    query.AddParameter("par10", d1);
                    query.AddParameter("par11", String.IsNullOrEmpty(md1) || md1.Equals("All") ? 0 : 1);
                    query.AddParameter("par12", md1);
                    // par13 carries, as text, the item properties condition built from the
                    // selections bound to this form by the item properties button below.
                    query.AddParameter("par13", ItemPropertiesDataTransferer.GetSqlQuery(FormUID, true).ToString());

                    // Parameters are substituted into the SQL text here, and the resulting string
                    // is run through an SAP recordset rather than by QueryManager itself.
                    var preparedSQL = query.GetPreparedSQL();
                    using (var rec = QueryManager.CreateSAPRecordset(String.Empty) as SAPRecordset)
                    {
                        rec.DoQuery(preparedSQL);
                        // The procedure returns, in its first field, the UID of a temporary table
                        // holding the result. It is stored on the report form so that form can
                        // reload from it later.
                        string tempTableUid = rec.Fields.Item(0).Value;
                        FormDataHolder.SetResource(newForm.UniqueID, "temporaryTableUid", tempTableUid);

                        // With an empty UID the report form stays open but unfilled. Otherwise
                        // level 1 is loaded, the depth combo is filled from the same table, and
                        // its first entry is selected.
                        if (!String.IsNullOrEmpty(tempTableUid))
                        {
                            CylaLia.ProcessForce.UI.Forms.Custom.Reports.BillOfMaterials.BillOfMaterialReportForm.LoadDataFromTemporaryTable(newForm, 1);
                            var depthCbx = (newForm.Items.Item("DepthCbx").Specific as SAPbouiCOM.ComboBox);
                            CylaLia.ProcessForce.UI.Forms.Custom.Reports.BillOfMaterials.BillOfMaterialReportForm.LoadDepthComboBox(depthCbx, tempTableUid);
                            depthCbx.Select(0, SAPbouiCOM.BoSearchKey.psk_Index);
                        }
                    }

                }
                catch (Exception ex)
                {
                    // Cleanup happens only if the guard was already set, meaning the report form
                    // exists. The flag is then cleared so this form responds again, the half-built
                    // report form is closed, and the error text goes to the status bar instead of
                    // propagating.
                    if (FormDataHolder.GetResource(formUID, "modalityGuard") == true)
                    {
                        FormDataHolder.SetResource(formUID, "modalityGuard", false);
                        ConnectionHolder.Application.Forms.Item(FormDataHolder.GetResource(formUID, "childFormUid") as String).Close();
                    }
                    ConnectionHolder.Application.StatusBar.SetText(ex.Message);
                }
                finally
                {
                    // The form is unfrozen in finally, so it never stays frozen, even when the
                    // query fails.
                    itemEvent.CurrentForm.Freeze(false);
                }
            }
            else if (itemEvent.ItemUID == "btn_SelAll")
            {
                // Clearing the bound data sources empties both item code fields; each combo is
                // then set to its first entry by index.
                form.DataSources.UserDataSources.Item("UD_0").Value = "";
                form.DataSources.UserDataSources.Item("UD_1").Value = "";

                var iddlItemGrp1 = form.Items.Item("cmb_ItmGr");
                (iddlItemGrp1.Specific as SAPbouiCOM.ComboBox).Select(0, SAPbouiCOM.BoSearchKey.psk_Index);

                var iddlRevSt1 = form.Items.Item("cmb_RevSt");
                (iddlRevSt1.Specific as SAPbouiCOM.ComboBox).Select(0, SAPbouiCOM.BoSearchKey.psk_Index);

                var iddlIsDftl1 = form.Items.Item("cmb_IsDflt");
                (iddlIsDftl1.Specific as SAPbouiCOM.ComboBox).Select(0, SAPbouiCOM.BoSearchKey.psk_Index);

                var iddlIsMrpDep1 = form.Items.Item("cmb_IsMrpD");
                (iddlIsMrpDep1.Specific as SAPbouiCOM.ComboBox).Select(0, SAPbouiCOM.BoSearchKey.psk_Index);

            }
            else if (itemEvent.ItemUID == "btn_ItmPr")
            {
                // Opens the item properties selector and binds it to this form, so the properties
                // chosen there are what GetSqlQuery returns when OK builds par13.
                var newForm = FormDispatcher.Dispatch("DORBEFEN_IPSF").LoadForm();
                var childFormUID = newForm.UniqueID;
                ItemPropertiesDataTransferer.BindForms(FormUID, childFormUID);
                CylaLia.ProcessForce.UI.Events.Custom.ItemPropertiesSelector.ItemPropertiesFormData.LoadData(newForm, form.TypeEx);
            }
            else if (itemEvent.ItemUID == "btn_Cncl")
            {
                itemEvent.CurrentForm.Close();
            }


        }
        /// <summary>
        /// Blocks closing while the report form is tracked, so the guard resources stay consistent;
        /// the report form is focused instead.
        /// </summary>
        public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var formUID = itemEvent.CurrentForm.UniqueID;

            if (FormDataHolder.GetResource(formUID, "modalityGuard") == true)
            {
                SetBubbleEvent(false);
                ConnectionHolder.Application.Forms.Item(FormDataHolder.GetResource(formUID, "childFormUid") as String).Select();
            }
        }
    }
}
