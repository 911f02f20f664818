/*
 * Handles events on the bill-of-materials technology form: it switches tab panes, locks or unlocks
 * the issue-type column of the operation resource grid, and applies choose-from-list picks to
 * routing child collections. Every choose-from-list handler follows the same sequence. It calls
 * SaveAllDataTablesToDbDataSource, builds a fresh bill-of-materials document from the form,
 * changes one child collection and writes the document back. For the property handlers, it then
 * clears the visible data table, refills it from a DB data source using the edited grid row's
 * codes, and fills the display-name columns. The operation-overlap handler refreshes the selected
 * routing instead.
 */
using CylaLia.Core.Attributes;
using CylaLia.Core.Attributes.DbLocks;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Enums;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Services;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Views;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core.UI.Managers;
using CylaLia.ProcessForce.API.Documents.BillOfMaterials;
using CylaLia.ProcessForce.API.Documents.Resources;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.API.Constants;
using CylaLia.ProcessForce.API.LicenseHandling;
using CylaLia.ProcessForce.API.Realization;
using CylaLia.ProcessForce.API.ValidationErrorsHandling;
using CylaLia.ProcessForce.Database.InformationSchema;
using CylaLia.ProcessForce.UI.BaseFunctions;
using CylaLia.ProcessForce.UI.Dialogs.Resources;
using CylaLia.ProcessForce.UI.Events.Custom.Genealogy;
using CylaLia.ProcessForce.UI.Globals;
using CylaLia.ProcessForce.UI.MessageHandling.DataInspector;
using CylaLia.ProcessForce.UI.MessageHandling.DataInspector.Views;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Linq;
using Form = SAPbouiCOM.Form;
using CylaLia.Core.UI;

namespace CylaLia.ProcessForce.UI.Events.Custom.BillOfMaterialsTechnology
{
    public partial class BillOfMaterialsTechnologyEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Maps the clicked item UID to a form pane level. Freeze(true)/Freeze(false) bracket each
        /// change so the form redraws once.
        /// </summary>
        private void SwitchPanel(ref PItemEvent itemEvent)
        {
            Form frm = itemEvent.CurrentForm;
            try
            {
                // The main tab opens pane 11, which is also the pane the OBTab1 branch sets. It
                // selects OBTab1 so the sub-tab strip matches the pane, and points Settings at the
                // OBPprpGrp grid.
                if (itemEvent.ItemUID == "tab_4")
                {
                    frm.Freeze(true);
                    frm.PaneLevel = 11;
                    ((Folder)frm.Items.Item("OBTab1").Specific).Select();
                    frm.Settings.MatrixUID = "OBPprpGrp";
                    frm.Freeze(false);
                }

                else if (itemEvent.ItemUID == "tab_5")
                {
                    // Only this branch restores the frozen state in a finally block.
                    frm.Freeze(true);
                    try
                    {
                        frm.PaneLevel = 8;
                        ((Folder)(frm.Items.Item("RtTab1").Specific)).Select();

                    }
                    finally { frm.Freeze(false); }
                }

                // This is a separate if chain for the sub-tab UIDs. It runs after the main-tab
                // chain, but a UID can match only one branch across both chains.
                if (itemEvent.ItemUID == "RtTab4")
                {
                    frm.Freeze(true);
                    frm.PaneLevel = 7;
                    frm.Settings.Enabled = true;
                    frm.Freeze(false);
                }
                else if (itemEvent.ItemUID == "RtTab1")
                {
                    frm.Freeze(true);
                    frm.PaneLevel = 8;
                    frm.Settings.Enabled = true;
                    frm.Freeze(false);
                }
                else if (itemEvent.ItemUID == "RtTab2")
                {
                    // Settings.MatrixUID names the grid that form settings apply to on this pane;
                    // the operation and resource property panes each name their own grid.
                    frm.Freeze(true);
                    frm.PaneLevel = 9;
                    frm.Settings.MatrixUID = "OperPrpGrd";
                    frm.Freeze(false);
                }
                else if (itemEvent.ItemUID == "RtTab3")
                {
                    frm.Freeze(true);
                    frm.PaneLevel = 10;
                    frm.Settings.MatrixUID = "ResPrpGrd";
                    frm.Freeze(false);
                }
                else if (itemEvent.ItemUID == "OBTab1")
                {
                    frm.Freeze(true);
                    frm.PaneLevel = 11;

                    frm.Freeze(false);
                }
                else if (itemEvent.ItemUID == "OBTab2")
                {
                    frm.Freeze(true);
                    frm.PaneLevel = 12;

                    frm.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                // Any exception from the pane switch goes to the status bar as a long error
                // message and is not rethrown.
                application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Long, BoStatusBarMessageType.smt_Error);
            }
        }

        /// <summary>
        /// Makes the issue-type column editable only when OperationHasHeaderQuentity reports no
        /// time-calculated input/output rows for the given operation.
        /// </summary>
        public static void EnableDisableResourceIssueType(Form frm, int rtgOprCode,string RoutingCode)
        {
            EnableResourceIssueCell(frm, OperationHasHeaderQuentity(frm,rtgOprCode,RoutingCode));
        }

        /// <summary>
        /// Loads only the "RtgOprInOut" part of the form into a fresh document. It counts filled
        /// input/output rows with matching routing and operation codes whose U_InTimeCalc is Yes,
        /// and returns true only when that count is zero. Example: for routing R1, operation 10,
        /// with two filled rows of which one has Yes, the count is 1, so it returns false and the
        /// column is locked.
        /// </summary>
        public static Boolean OperationHasHeaderQuentity(Form frm,int RtgOpr,string RtgCode){
            IBillOfMaterial bom = UdoFactoryClass.CreateDocument("", ObjectTypes.BillOfMaterial);
            bom.LoadFromForm(frm, new string[] { "RtgOprInOut" });
                return (bom.RoutingsOperationInputOutput.Count(p=>((ChildBeans)p).IsRowFilled() && p.U_RtgCode == RtgCode && p.U_RtgOprCode == RtgOpr && p.U_InTimeCalc == YesNoType.Yes) == 0);
        }

        /// <summary>
        /// Editable is set on the whole U_IssueType column, so it affects every row of OprResGrd,
        /// not just the current operation's rows.
        /// </summary>
        public static void EnableResourceIssueCell(Form frm,bool enable){
            ((Grid)frm.Items.Item("OprRscGrd").Specific).Columns.Item("U_IssueType").Editable = enable;
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Limits this handler to forms whose FormTypeEx equals this exact string.
            return (itemEvent.FormTypeEx == "DORBEFEN_OBOMTech");
        }

        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {

        }

        /// <summary>
        /// Runs a single-field lookup on tableName, reading the Code column where Field equals
        /// Value. The value is passed as a query parameter rather than concatenated.
        /// </summary>
        private string GetCodeFor(string tableName, string Field, string Value)
        {
            QueryManager Qm = new QueryManager();
            Qm.SimpleTableName = tableName;
            Qm.SetSimpleResultFields(new[] { "Code" });
            Qm.SetSimpleWhereFields(new[] { Field });
            using (var rs = Qm.ExecuteSimpleParameters("", Value))
            {
                // No match gives an empty string; otherwise it returns Code from the record the
                // result set is positioned on.
                if (rs.RecordCount == 0) return string.Empty;
                return rs.Fields.Item("Code").Value;
            }
        }

        /// <summary>
        /// Writes the picked property codes into the input/output property rows that share the
        /// edited grid row's routing code, routing operation ID and IO code. The first pick
        /// replaces the row holding the grid row's current property code. Each later pick fills the
        /// blank row added by the previous pass, and every pass adds a fresh blank row with the
        /// same keys.
        /// </summary>
        private void CFLInputOptutProperty(ChooseFromListEvent cflEvent, DataTable dt)
        {
            IBillOfMaterial bom = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.BillOfMaterial);
            var frm = ConnectionHolder.Application.Forms.Item(cflEvent.FormUID);
            SaveAllDataTablesToDbDataSource(frm, false);
            bom.LoadFromForm(frm);
            int row = cflEvent.Row;
            var frmDT = frm.DataSources.DataTables.Item("OBPprpDT");
            string rtgName = frmDT.GetValue("U_RtgCode", cflEvent.Row);
            int OprID = frmDT.GetValue("U_RtgOprCode", cflEvent.Row);
            int IOCODe = frmDT.GetValue("U_IOOprCode", cflEvent.Row);
            string OperCode = frmDT.GetValue("U_OprCode", cflEvent.Row);
            string selprpcode = frmDT.GetValue("U_PrpCode", cflEvent.Row);

            // Example: the grid row has an empty code and A, B are picked. Pass 0 finds the blank
            // row and sets A, then adds a blank. Pass 1 finds that blank and sets B, then adds
            // another. The collection ends with A, B and one trailing blank row.
            for (int dtcurrent = 0; dtcurrent < dt.Rows.Count; dtcurrent++)
            {
                string val = dt.GetValue("U_PrpCode", dtcurrent);
                // This is a deferred LINQ query, so Count() and First() each re-scan the
                // collection with the current dtcurrent value.
                var rowsIOProps = bom.RoutingsOperationInputOutputProperties
                    .Where(p => p.U_RtgCode == rtgName && p.U_RtgOprCode == OprID && p.U_IOOprCode == IOCODe
                                && p.U_PrpCode == (dtcurrent == 0 ? selprpcode : string.Empty)
                    );
                // If no row matches, that pick is dropped and no blank row is added, so every
                // later pick finds nothing either.
                if (rowsIOProps.Count() > 0)
                {
                    rowsIOProps.First().U_PrpCode = val;

                    bom.RoutingsOperationInputOutputProperties.Add();

                    bom.RoutingsOperationInputOutputProperties.U_IOOprCode = IOCODe;
                    bom.RoutingsOperationInputOutputProperties.U_OprCode = OperCode;
                    bom.RoutingsOperationInputOutputProperties.U_RtgCode = rtgName;
                    bom.RoutingsOperationInputOutputProperties.U_RtgOprCode = OprID;
                    bom.RoutingsOperationInputOutputProperties.U_PrpCode = string.Empty;
                }

            }

            // Rows are cleared before reloading so the grid does not keep entries from other
            // routing operations next to the rebuilt ones.
            frmDT.Rows.Clear();

            ((IUIBillOfMaterial)bom).LoadToFormWithourRefreshingComboBoxes(frm);

            // The edited row's routing code, operation ID and IO code are passed to the copy, so
            // the rebuilt grid relates to that same input/output line.
            var dictionaryExtraFields = new Dictionary<string, string>();
            dictionaryExtraFields.Add("U_RtgCode", rtgName);
            dictionaryExtraFields.Add("U_RtgOprCode", OprID.ToString());
            dictionaryExtraFields.Add("U_IOOprCode", IOCODe.ToString());
            var dbDataSource = frm.DataSources.DBDataSources.Item("@DORBEFEN_BOM15");
            frmDT.CopyDbDataSourceToDataTable(dbDataSource, dictionaryExtraFields, null);
            // WordName is a display column, filled from U_WordCode through GetWordNames after the
            // copy.
            frmDT.FillDynamicValuesForDataTable("U_WordCode", "WordName", GetWordNames);
        }

        /// <summary>
        /// Sets the overlay operation on the routing operation that the clicked OprGrdDT row points
        /// to. It takes the first routing operation whose routing code, operation ID and operation
        /// code all match.
        /// </summary>
        private void CFLOperationOverlaping(ChooseFromListEvent cflEvent, DataTable dt)
        {
            IBillOfMaterial bom = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.BillOfMaterial);
            var frm = ConnectionHolder.Application.Forms.Item(cflEvent.FormUID);

            SaveAllDataTablesToDbDataSource(frm, false);
            bom.LoadFromForm(frm);

            int row = cflEvent.Row;
            var frmDT = frm.DataSources.DataTables.Item("OprGrdDT");
            string rtgName = frmDT.GetValue("U_RtgCode", row);
            string RtOpCode = frmDT.GetValue("U_OprCode", row);
            int RtOprID = frmDT.GetValue("U_RtgOprCode", row);


            for (int dtcurrent = 0; dtcurrent < bom.RoutingOperations.Count; dtcurrent++)
            {
                bom.RoutingOperations.SetCurrentLine(dtcurrent);
                if (bom.RoutingOperations.U_RtgCode == rtgName && bom.RoutingOperations.U_RtgOprCode == RtOprID && bom.RoutingOperations.U_OprCode == RtOpCode)
                {
                    // Only the first picked row is used; any further picks are ignored.
                    bom.RoutingOperations.U_OprOverlayCode = dt.GetValue("U_OprCode", 0);
                    break;
                }
            }
            // Unlike the property handlers, this one reloads the whole form and then refreshes the
            // selected routing instead of rebuilding a data table by hand. The form is reloaded
            // even when no operation matched.
            bom.LoadToForm(frm);
            RefreshSelectedRouting(frm, false);
        }

        /// <summary>
        /// Applies picked operation property codes to the routing operation properties of the
        /// clicked OperPrpDT row's routing, operation code and operation ID.
        /// </summary>
        private void CFLOperationProperties(ChooseFromListEvent cflEvent, DataTable dt)
        {
            IBillOfMaterial bean = (IBillOfMaterial)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.BillOfMaterial);
            Form form = ConnectionHolder.Application.Forms.Item(cflEvent.FormUID);
            SaveAllDataTablesToDbDataSource(form);

            SAPbouiCOM.DataTable OperPrpDT = form.DataSources.DataTables.Item("OperPrpDT");

            string U_RtgCode = OperPrpDT.GetValue("U_RtgCode", cflEvent.Row);
            string U_OprCode = OperPrpDT.GetValue("U_OprCode", cflEvent.Row);
            int U_RtgOprCode = (int)OperPrpDT.GetValue("U_RtgOprCode", cflEvent.Row);

            bean.LoadFromForm(form);

            // The first pick goes into a matching row with an empty property code. Later picks
            // reuse the collection's last row if it is blank; otherwise they append a new row with
            // the row's keys.
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                string U_PrpCode = dt.GetValue("U_OprPrpCode", i);
                if (i == 0)
                {
                    for (int j = 0; j < bean.RoutingOperationProperties.Count; j++)
                    {
                        bean.RoutingOperationProperties.SetCurrentLine(j);
                        if (bean.RoutingOperationProperties.U_RtgCode == U_RtgCode && bean.RoutingOperationProperties.U_OprCode == U_OprCode && string.IsNullOrEmpty(bean.RoutingOperationProperties.U_PrpCode) && bean.RoutingOperationProperties.U_RtgOprCode == U_RtgOprCode)
                        {
                            // If setting the code throws a UDOException, the message is shown and
                            // the search moves on to the next blank matching row. The first
                            // successful assignment stops the search. If no blank matching row
                            // exists, the first pick is not stored.
                            try
                            {
                                bean.RoutingOperationProperties.U_PrpCode = U_PrpCode;
                            }
                            catch (UDOException ex)
                            {
                                ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
                                continue;
                            }
                            break;
                        }
                    }
                }
                else
                {
                    // This is the last row of the whole collection, not of this operation. It is
                    // reused only when its property code is blank, and all its key fields are
                    // overwritten.
                    bean.RoutingOperationProperties.SetCurrentLine(bean.RoutingOperationProperties.Count - 1);
                    if (!string.IsNullOrEmpty(bean.RoutingOperationProperties.U_PrpCode))
                    {
                        bean.RoutingOperationProperties.Add();
                    }
                    bean.RoutingOperationProperties.U_RtgCode = U_RtgCode;
                    bean.RoutingOperationProperties.U_OprCode = U_OprCode;
                    bean.RoutingOperationProperties.U_RtgOprCode = U_RtgOprCode;
                    bean.RoutingOperationProperties.U_PrpCode = U_PrpCode;
                }
            }

            // The visible rows are cleared, then the document is loaded back to the form. After
            // that, @DORBEFEN_BOM13 is copied into OperPrpDT using the keys of the edited
            // operation.
            OperPrpDT.Rows.Clear();

            SAPbouiCOM.DBDataSource dbds = form.DataSources.DBDataSources.Item("@DORBEFEN_BOM13");

            Dictionary<string, string> keys = new Dictionary<string, string>();
            keys.Add("U_RtgCode", U_RtgCode);
            keys.Add("U_OprCode", U_OprCode);
            keys.Add("U_RtgOprCode", U_RtgOprCode.ToString());

            (bean as API.Documents.BillOfMaterials.IUIBillOfMaterial).LoadToFormWithourRefreshingComboBoxes(form);

            DataTableDbDataSourceTools.CopyDbDataSourceToDataTable(OperPrpDT, dbds, keys);

            // Property names are looked up after the copy, because the copy brings in only codes.
            DataTableDbDataSourceTools.FillDynamicValuesForDataTable(OperPrpDT, "U_PrpCode", "PrpName", GetOperationPropertyName);
            DataTableDbDataSourceTools.FillDynamicValuesForDataTable(OperPrpDT, "U_WordCode", "WordName", GetWordNames);
        }

        private void CFLResourceProperties(ChooseFromListEvent cflEvent, DataTable dt)
        {
            IBillOfMaterial bean = (IBillOfMaterial)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.BillOfMaterial);
            Form form = ConnectionHolder.Application.Forms.Item(cflEvent.FormUID);
            SaveAllDataTablesToDbDataSource(form);

            SAPbouiCOM.DataTable ResPropDT = form.DataSources.DataTables.Item("ResPropDT");

            string U_RtgCode = ResPropDT.GetValue("U_RtgCode", cflEvent.Row);
            string U_OprCode = ResPropDT.GetValue("U_OprCode", cflEvent.Row);
            int U_RtgOprCode = ResPropDT.GetValue("U_RtgOprCode", cflEvent.Row);
            int U_RtOpRscCode = ResPropDT.GetValue("U_RtOpRscCode", cflEvent.Row);

            bean.LoadFromForm(form);

            for (int i = 0; i < dt.Rows.Count; i++)
            {
                string U_PrpCode = dt.GetValue("U_RscPrpCode", i);
                if (i == 0)
                {
                    for (int j = 0; j < bean.RoutingsOperationResourceProperties.Count; j++)
                    {
                        bean.RoutingsOperationResourceProperties.SetCurrentLine(j);
                        // A blank row counts as a match only if all four keys, including the
                        // routing operation resource code, match the clicked row.
                        if (bean.RoutingsOperationResourceProperties.U_RtgCode == U_RtgCode && bean.RoutingsOperationResourceProperties.U_OprCode == U_OprCode && string.IsNullOrEmpty(bean.RoutingsOperationResourceProperties.U_PrpCode) && bean.RoutingsOperationResourceProperties.U_RtgOprCode == U_RtgOprCode && bean.RoutingsOperationResourceProperties.U_RtOpRscCode == U_RtOpRscCode)
                        {
                            try
                            {
                                bean.RoutingsOperationResourceProperties.U_PrpCode = U_PrpCode;
                            }
                            catch (UDOException ex)
                            {
                                ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
                                continue;
                            }
                            break;
                        }
                    }
                }
                else
                {
                    // Later picks reuse the last row of the entire collection only if it is blank;
                    // otherwise a row is added. The four key fields are then set explicitly.
                    bean.RoutingsOperationResourceProperties.SetCurrentLine(bean.RoutingsOperationResourceProperties.Count - 1);
                    if (!string.IsNullOrEmpty(bean.RoutingsOperationResourceProperties.U_PrpCode))
                    {
                        bean.RoutingsOperationResourceProperties.Add();
                    }
                    bean.RoutingsOperationResourceProperties.U_RtgCode = U_RtgCode;
                    bean.RoutingsOperationResourceProperties.U_OprCode = U_OprCode;
                    bean.RoutingsOperationResourceProperties.U_RtgOprCode = U_RtgOprCode;
                    bean.RoutingsOperationResourceProperties.U_RtOpRscCode = U_RtOpRscCode;
                    bean.RoutingsOperationResourceProperties.U_PrpCode = U_PrpCode;
                }
            }
            ResPropDT.Rows.Clear();

            SAPbouiCOM.DBDataSource dbds = form.DataSources.DBDataSources.Item("@DORBEFEN_BOM17");

            Dictionary<string, string> keys = new Dictionary<string, string>();
            keys.Add("U_RtgCode", U_RtgCode);
            keys.Add("U_OprCode", U_OprCode);
            keys.Add("U_RtgOprCode", U_RtgOprCode.ToString());
            // The resource code is the fourth key passed to the copy, so the rebuilt grid relates
            // to the single resource line that was edited.
            keys.Add("U_RtOpRscCode", U_RtOpRscCode.ToString());

            (bean as API.Documents.BillOfMaterials.IUIBillOfMaterial).LoadToFormWithourRefreshingComboBoxes(form);

            DataTableDbDataSourceTools.CopyDbDataSourceToDataTable(ResPropDT, dbds, keys);

            DataTableDbDataSourceTools.FillDynamicValuesForDataTable(ResPropDT, "U_PrpCode", "PrpName", GetResourcePropertyName);
            DataTableDbDataSourceTools.FillDynamicValuesForDataTable(ResPropDT, "U_WordCode", "WordName", GetWordNames);
        }
    }
}
