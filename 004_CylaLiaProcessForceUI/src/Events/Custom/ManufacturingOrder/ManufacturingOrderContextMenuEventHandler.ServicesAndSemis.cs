/*
 * Handles the manufacturing-order context-menu actions for services and semi-products: most
 * actions load the order shown on the current form into a document object, call the order or
 * scheduling API, and then report the outcome or open a follow-up form. Service procurement
 * creates draft purchase orders or purchase requests, opens each draft in the client and then
 * deletes the stored drafts. Scheduling actions gather the order and its related orders into one
 * parameter set, schedule them and hand the results to the schedule-results form. Follow-up forms
 * get their input through static properties, which are assigned before the form is dispatched and
 * loaded.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Translations;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Args;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Menu;
using CylaLia.Core.UI.ProgressBars;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.Enumerators;
using static CylaLia.ProcessForce.API.Queries.Query;
using CylaLia.ProcessForce.API.Scheduling;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.Tools.Schedule;
using CylaLia.ProcessForce.UI.Events.SAP.Activity;
using CylaLia.ProcessForce.UI.Forms.Custom.ActivityReport;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using CylaLia.ProcessForce.UI.Forms.Custom.MORScheduleResults;
using CylaLia.ProcessForce.UI.Forms.Custom.SemiCoproductReport;
using SAPbobsCOM;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrder
{
    partial class ManufacturingOrderContextMenuEventHandler : CylaLia.Core.UI.Events.ApplicationContextMenuEvent
    {
        /// <summary>
        /// Returns false only when resource balancing is switched on in the configuration and a
        /// resource with zero run time is found; in every other case the order passes.
        /// </summary>
        private bool ValidateResourceBalancing(API.Documents.ManufacturingOrder.IManufacturingOrder udo)
        {
            // Only the exact value "Y" turns the check on; any other value, including an empty
            // one, skips it and the method returns true.
            if (CylaLia.Core.DI.Database.QueryManager.ExecuteSimpleQuery<string>(String.Empty, "@DORBEFEN_CONFIG", "U_UseRscBlc") == "Y")
            {
                // A positive DocEntry means the order is already stored, so its own resources are
                // checked; an order not yet added has no entry, so the resources of its bill of
                // materials are checked instead.
                if (udo.DocEntry > 0)
                {
                    if (API.Queries.Query.SystemQueries.IsThereAnyResourceWithRunTimeZeroAtSpecMor(String.Empty, udo.DocEntry))
                    {
                        return false;
                    }
                }
                else
                {
                    if (API.Queries.Query.SystemQueries.IsThereAnyResourceWithRunTimeZeroAtSpecBom(String.Empty, udo.U_BOMCode))
                    {
                        return false;
                    }
                }
            }
            return true;
        }
        private void CreatePurchaseOrderForService(PMenuEvent menuEvent)
        {
            {
                // The document is built from the form's current values, so unsaved edits on the
                // form take part in creating the documents.
                API.Documents.ManufacturingOrder.IManufacturingOrder udo = API.Core.Factory.UdoFactoryClass.CreateDocument(String.Empty, API.Core.ObjectTypes.ManufacturingOrder) as API.Documents.ManufacturingOrder.IManufacturingOrder;
                (udo as API.Core.UIUDOBean).LoadFromForm(menuEvent.CurrentForm);
                List<String> errors = new List<string>();
                // The returned entries are draft entries, which is why they are passed to
                // OpenAndRemoveDraftDocuments. The empty list created above is replaced by the
                // list from the out parameter.
                List<int> docentrys = udo.CreateProcurmentDocumentForService(API.Enumerators.ProcurmentDocumentType.PurchaseOrder, out errors);
                // A warning is shown only when nothing was created and nothing failed. Created
                // documents and errors can both occur in one run, so they are handled
                // independently.
                if (docentrys.Count == 0 && errors.Count == 0)
                {
                    ConnectionHolder.Application.StatusBar.SetSystemMessage(Translation.GetTranslatedMessage("DORBEFEN_ProcNoDocuments"), SAPbouiCOM.BoMessageTime.bmt_Medium, SAPbouiCOM.BoStatusBarMessageType.smt_Warning);
                }
                else
                {
                    if (docentrys.Count > 0)
                    {
                        OpenAndRemoveDraftDocuments(docentrys);
                    }
                }
                // All errors are joined one per line into a single message box, so several
                // failures cost the user one click.
                if (errors.Count > 0)
                {
                    StringBuilder sb = new StringBuilder();
                    foreach (String error in errors)
                    {
                        sb.AppendLine(error);
                    }
                    ConnectionHolder.Application.MessageBox(sb.ToString());
                }
            }
        }
        /// <summary>
        /// Same flow as CreatePurchaseOrderForService, but the drafts created are purchase
        /// requests.
        /// </summary>
        private void CreatePurchaseRequestForService(PMenuEvent menuEvent)
        {
            API.Documents.ManufacturingOrder.IManufacturingOrder udo = API.Core.Factory.UdoFactoryClass.CreateDocument(String.Empty, API.Core.ObjectTypes.ManufacturingOrder) as API.Documents.ManufacturingOrder.IManufacturingOrder;
            (udo as API.Core.UIUDOBean).LoadFromForm(menuEvent.CurrentForm);
            List<String> errors = new List<string>();
            List<int> docentrys = udo.CreateProcurmentDocumentForService(API.Enumerators.ProcurmentDocumentType.PurchaseRequest, out errors);
            // Three outcomes are possible: nothing created and no errors gives a warning, created
            // drafts are opened, and any errors are shown together afterwards.
            if (docentrys.Count == 0 && errors.Count == 0)
            {
                ConnectionHolder.Application.StatusBar.SetSystemMessage(Translation.GetTranslatedMessage("DORBEFEN_ProcNoDocuments"), SAPbouiCOM.BoMessageTime.bmt_Medium, SAPbouiCOM.BoStatusBarMessageType.smt_Warning);
            }
            else
            {
                if (docentrys.Count > 0)
                {
                    OpenAndRemoveDraftDocuments(docentrys);
                }
            }
            if (errors.Count > 0)
            {
                StringBuilder sb = new StringBuilder();
                foreach (String error in errors)
                {
                    sb.AppendLine(error);
                }
                ConnectionHolder.Application.MessageBox(sb.ToString());
            }
        }
        private void CreateActivity(SAPbouiCOM.Form form)
        {
            // The order is loaded from the form, so an order that has not been saved yet passes a
            // DocNum and DocEntry taken from the form as they stand.
            API.Documents.ManufacturingOrder.IManufacturingOrder mor = API.Core.Factory.UdoFactoryClass.CreateDocument(String.Empty, API.Core.ObjectTypes.ManufacturingOrder);
            (mor as API.Core.UIUDOBean).LoadFromForm(form);
            AcctivityAssigner.AssignActivity("DORBEFEN_ManufacOrd", mor.DocNum.ToString(), mor.DocEntry.ToString(), mor.U_ItemCode, "");
        }
        private void OpenActivityReport(SAPbouiCOM.Form form)
        {
            // The report form takes its document type and entry from these static properties, so
            // both are set before the form is dispatched.
            ActivityReportForm.DocType = "DORBEFEN_ManufacOrd";
            API.Documents.ManufacturingOrder.IManufacturingOrder mor = API.Core.Factory.UdoFactoryClass.CreateDocument(String.Empty, API.Core.ObjectTypes.ManufacturingOrder);
            (mor as API.Core.UIUDOBean).LoadFromForm(form);
            ActivityReportForm.DocEntry = mor.DocEntry.ToString();
            CylaLia.Core.UI.Forms.FormDispatcher.Dispatch("DORBEFEN_ActivRpt").LoadForm();
        }
        private void CalculateOperationTimesTree(SAPbouiCOM.Form form)
        {
            API.Documents.ManufacturingOrder.IManufacturingOrder mor = API.Core.Factory.UdoFactoryClass.CreateDocument(String.Empty, API.Core.ObjectTypes.ManufacturingOrder);
            (mor as API.Core.UIUDOBean).LoadFromForm(form);
            // Collects the entries of every order related to this one; the scheduling run below
            // covers that whole group, not just the order on the form.
            List<int> morentrys = (mor as API.Documents.ManufacturingOrder.ManufacturingOrder).GetListOfMorsWithAllRelationsToCurrentMor();
            API.Scheduling.MultiScheduleParameters parameters = new API.Scheduling.MultiScheduleParameters(String.Empty);
            // The bar has the number of orders plus two steps: one before loading, one per loaded
            // order, one before scheduling and one after. With 3 orders the maximum is 5 and
            // NextPosition is called 5 times.
            CylaLia.Core.UI.ProgressBars.ProgressBarManager progressBarManger = new ProgressBarManager(ConnectionHolder.Application, "DORBEFEN_CreateSchedulingReport", morentrys.Count + 2);
            try
            {
                progressBarManger.SetText(String.Format("{0}/{1}", 1, morentrys.Count + 2));
                progressBarManger.NextPosition();
                int index = 0;
                foreach (int mo in morentrys)
                {
                    API.Documents.ManufacturingOrder.IManufacturingOrder morr = API.Core.Factory.UdoFactoryClass.CreateDocument(String.Empty, API.Core.ObjectTypes.ManufacturingOrder);
                    morr.GetByKey(mo.ToString());
                    parameters.Add(morr);
                    progressBarManger.NextPosition();
                    progressBarManger.SetText(String.Format("{0}/{1}",++index,morentrys.Count+2));
                }
                // The order matters: parent links are set first, lower-level child orders are
                // created from them, and the orders are sorted last, before being scheduled.
                parameters.UpdateParents();
                parameters.CreateLowerlevelChildren();
                parameters.SortMor();
                progressBarManger.NextPosition();
                progressBarManger.SetText(String.Format("{0}/{1}", morentrys.Count + 1, morentrys.Count + 2));
                API.Scheduling.ScheduleResults results = new API.Scheduling.ScheduleManager(String.Empty).Schedule(parameters);
                progressBarManger.NextPosition();

                // Update mode is used because the orders in this group already exist.
                CylaLia.ProcessForce.UI.Forms.Custom.MORScheduleResults.MORScheduleResultsForm.Mode = CylaLia.ProcessForce.Tools.Schedule.Mode.SemiCreationUpdate;
                CylaLia.ProcessForce.UI.Forms.Custom.MORScheduleResults.MORScheduleResultsForm.ResultsToLoad = results;
            }
            finally
            {
                // Runs even when loading or scheduling throws, so the progress bar never stays on
                // screen; the results form is opened only after a successful run.
                progressBarManger.Stop();
                progressBarManger.Dispose();
            }
            CylaLia.Core.UI.Forms.FormDispatcher.Dispatch("DORBEFEN_MORSEMRESH").LoadForm();
        }
        /// <summary>
        /// Schedules the order with its semi-product orders and shows the result in the
        /// schedule-results form, in add or update mode depending on the form.
        /// </summary>
        private void CreateSemiMor(API.Documents.ManufacturingOrder.IManufacturingOrder mor, SAPbouiCOM.Form frm)
        {
            // In add mode the order exists only on the form, so the passed object is used as is;
            // otherwise a fresh copy is read from the database by DocEntry.
            bool isAdd = frm.Mode == SAPbouiCOM.BoFormMode.fm_ADD_MODE;
            API.Documents.ManufacturingOrder.IManufacturingOrder mainMor = isAdd ? mor : API.Core.Factory.UdoFactoryClass.CreateDocument(String.Empty, API.Core.ObjectTypes.ManufacturingOrder) as API.Documents.ManufacturingOrder.IManufacturingOrder;
            if (!isAdd)
                mainMor.GetByKey(mor.DocEntry.ToString());
            List<int> relatedMors = (mor as API.Documents.ManufacturingOrder.ManufacturingOrder).GetListOfMorsWithAllRelationsToCurrentMor();
            API.Scheduling.MultiScheduleParameters parameters = new API.Scheduling.MultiScheduleParameters(String.Empty);
            // True when no related order other than this one exists, including an empty list; then
            // the semi-product orders are generated in memory rather than read from the database.
            if (relatedMors.Where(p => p != mor.DocEntry).Count() == 0)
            {
                parameters.Add(mainMor);
                // Backward scheduling starts from the required date and time: for 5 May with time
                // 14:37:52 the planned end becomes 5 May 14:37:00, seconds dropped. Both the date
                // and the time field get the same value.
                if (mainMor.U_SchedulingMtd == API.Documents.ManufacturingOrder.PF_MORSchedulingMthd.Backward)
                {
                    DateTime t = new DateTime(mainMor.U_RequiredDate.Year, mainMor.U_RequiredDate.Month, mainMor.U_RequiredDate.Day,
                                               mainMor.U_RequiredTime.Hour, mainMor.U_RequiredTime.Minute, 0);
                    mainMor.U_PlannedEndDate = t;
                    mainMor.U_PlannedEndTime = t;
                }
                else
                {
                    // Forward scheduling starts at the company's current date and time, written to
                    // both start fields.
                    mainMor.U_PlannedStartDate = ConnectionHolder.GetCompanyDateTime();
                    mainMor.U_PlannedStartTime = ConnectionHolder.GetCompanyDateTime();
                }

                // Adds each semi-product order created for the main order, calculated with a base
                // quantity of 1, to the same scheduling run.
                foreach (var lowerMor in (mainMor as API.Documents.ManufacturingOrder.ManufacturingOrder).GetMorListForSemiProductInternal(true, baseQuantity: 1))
                {
                    parameters.Add(lowerMor);

                }
            }
            else
            {
                // Related orders already exist, so each one is read from the database, then
                // linked, expanded and sorted as in CalculateOperationTimesTree.
                foreach (int relatedMorEntry in relatedMors)
                {
                    API.Documents.ManufacturingOrder.IManufacturingOrder morr = API.Core.Factory.UdoFactoryClass.CreateDocument(String.Empty, API.Core.ObjectTypes.ManufacturingOrder);
                    morr.GetByKey(relatedMorEntry.ToString());
                    parameters.Add(morr);

                }
                parameters.UpdateParents();
                parameters.CreateLowerlevelChildren();
                parameters.SortMor();
            }
         
            API.Scheduling.ScheduleResults results = new API.Scheduling.ScheduleManager(String.Empty).Schedule(parameters);
            // The results form learns from these properties whether to add new semi-product orders
            // or update existing ones and which direction was used: "B" for backward, "F" for
            // forward.
            CylaLia.ProcessForce.UI.Forms.Custom.MORScheduleResults.MORScheduleResultsForm.Mode = isAdd ? CylaLia.ProcessForce.Tools.Schedule.Mode.SemiCreationAdd : CylaLia.ProcessForce.Tools.Schedule.Mode.SemiCreationUpdate;
            CylaLia.ProcessForce.UI.Forms.Custom.MORScheduleResults.MORScheduleResultsForm.ResultsToLoad = results;
            CylaLia.ProcessForce.UI.Forms.Custom.MORScheduleResults.MORScheduleResultsForm.ScheduleMode = mainMor.U_SchedulingMtd == API.Documents.ManufacturingOrder.PF_MORSchedulingMthd.Backward ? "B" : "F";
            CylaLia.Core.UI.Forms.FormDispatcher.Dispatch("DORBEFEN_MORSEMRESH").LoadForm();
        }
        /// <summary>
        /// Opens each draft in the client so the user can work on it, then deletes the stored
        /// drafts. The opened forms keep the data they loaded, so the user can still add them as
        /// documents.
        /// </summary>
        private void OpenAndRemoveDraftDocuments(List<int> docentrys)
        {
            foreach (int docentry in docentrys)
            {
                SAPbouiCOM.Form tfrm = ConnectionHolder.Application.OpenForm(BoFormObjectEnum.fo_Drafts, "", docentry.ToString());
                // The form that OpenForm just opened is taken as the active form and used from
                // here on.
                tfrm = ConnectionHolder.Application.Forms.ActiveForm;
                string type = tfrm.Type.ToString();
                // The title is reset to the standard title of the form type, looked up from the
                // client's form resource data.
                string sapformtitle = ConnectionHolder.Application.ResourceData.GetFormInfo(type).Title;
                tfrm.Title = sapformtitle;
                try
                {
                    // Item "88" is read as the series combo box. Its value is stripped of all
                    // whitespace and compared case-insensitively with each valid value; when none
                    // matches, the first entry is selected so the draft has a series the form
                    // offers.
                    ComboBox sers = tfrm.Items.Item("88").Specific as ComboBox;
                    string series = sers.Value;
                    series = Regex.Replace(series, @"\s", "");
                    List<string> validvalues = new List<string>();
                    for (int i = 0; i < sers.ValidValues.Count; i++)
                        validvalues.Add(sers.ValidValues.Item(i).Value);
                    if (validvalues.Any(p => series.Equals(p, StringComparison.InvariantCultureIgnoreCase)) == false)
                    {
                        sers.Select(0, BoSearchKey.psk_Index);
                    }
                }
                catch { }
            }
            // Removal starts only after every draft has been opened, so all forms have already
            // read their data before any draft record is deleted.
            Documents obj =  ConnectionHolder.GetCompany(String.Empty).GetBusinessObject(BoObjectTypes.oDrafts);
            foreach (int docentry in docentrys)
            {
                obj.GetByKey(docentry);
                obj.Remove();
            }
            // The success message reports how many entries were handled, i.e. the number of drafts
            // passed in.
            ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_ProcDocumentsOpened", new object[] {docentrys.Count}), BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Success);
        }
        /// <summary>
        /// Opens the semi-product creation report for the given order entries, or only shows a
        /// status message when the list is empty.
        /// </summary>
        private void OperSemiCreationReport(IEnumerable<int> lst)
        {
            if (lst.Any() == false)
            {
                ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_MORSemiNoDocuments"), SAPbouiCOM.BoMessageTime.bmt_Medium, SAPbouiCOM.BoStatusBarMessageType.smt_Success);
                return;
            }
            // The report form reads its entries from this static property, so it is set before the
            // form is dispatched.
            SemiProductCreationReportForm.ListOfDocEntrys = lst;
            CylaLia.Core.UI.Forms.FormDispatcher.Dispatch("DORBEFEN_SEMI_CREA_RPT").LoadForm();
            ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_MOR_MakeSemiProductsCreated"), SAPbouiCOM.BoMessageTime.bmt_Medium, SAPbouiCOM.BoStatusBarMessageType.smt_Success);
        }
        private void DisplaySummarySemiProductReport(IEnumerable<int> lst, SAPbouiCOM.Form frm)
        {
        }
    
        /// <summary>
        /// Fills the data selector with the open operations of the given orders that have manually
        /// issued items, and opens it with multiple selection so the user can pick operations to
        /// issue for.
        /// </summary>
        private void OpenOperationsIssueSelector(IEnumerable<int> docentrys, PMenuEvent itemevent)
        {
            DataSelectorForm.MultipleSelection = true;

                // Lists unfinished operations whose input lines are items with manual issue type.
                // The last column uses {7} when the summed U_Result minus
                // U_ActualQty is zero or less. Otherwise it uses {5} when no row of @DORBEFEN_POR1
                // refers to those lines and {6} when at least one does.
                string str = @"select t1.""DocNum"",t0.""DocEntry"",t0.""U_LineNum"", t0.""U_OprCode"",t2.""U_OprName"",

case t0.""U_Status""
when 'ST' then '{1}'
when 'NS' then '{2}'
when 'HO' then '{3}'
else '{4}' end,
t0.""U_OprSequence"" ,

case 
 
when sum(t4.""U_Result"") -sum(t4.""U_ActualQty"")<=0 then '{7}' else 
case 
sum(case isnull(t5.""DocEntry"",0) when  0 then 0 else 1 end ) when 0 then '{5}'else '{6}' end
end 
from ""@DORBEFEN_MOR12"" T0 
inner join ""@DORBEFEN_OMOR"" t1 on t0.""DocEntry""=t1.""DocEntry""
inner join ""@DORBEFEN_OOPR"" t2 on t0.""U_OprCode""=t2.""U_OprCode""
inner join ""@DORBEFEN_MOR14"" t3 on t0.""DocEntry""=t3.""DocEntry"" and t0.""U_OprCode""=t3.""U_OprCode"" and t3.""U_Direction""='I' and t0.""U_RtgOprCode""=t3.""U_RtgOprCode""
inner join ""@DORBEFEN_MOR3"" t4 on t0.""DocEntry""=t4.""DocEntry"" and t3.""U_ItemType""='IT' and t3.""U_BaseLine""=t4.""U_LineNum"" and t3.""U_ItemCode""=t4.""U_ItemCode""
left outer join ""@DORBEFEN_POR1"" t5 on t4.""DocEntry""=t5.""U_BaseEntry"" and T5.""U_BaseLineNo""=t4.""U_LineNum"" and t5.""U_BaseRef""='IT'
where t0.""U_Status""<>'FI' and t4.""U_IssueType""='M'  and t0.""DocEntry"" in ({0})
group by t1.""DocNum"",t0.""DocEntry"",t0.""U_LineNum"", t0.""U_OprCode"",t2.""U_OprName"",t0.""U_Status"",t0.""U_OprSequence""   ";
            // SAP HANA has no isnull function, so it is swapped for ifnull; the query contains it
            // only once.
            if (ConnectionHolder.DbType == DatabaseType.SAPHANA)
                str = str.Replace("isnull", "ifnull");
            DataSelectorForm.FormUid = itemevent.CurrentForm.UniqueID;
            // Placeholder order must match the query: {0} is the IN list of DocEntry values,
            // {1}–{4} are the status labels for ST, NS, HO and the default, {5}–{7} are the
            // issue labels. Single quotes are doubled because each label is placed inside a SQL
            // string literal.
            DataSelectorForm.DataTable =
               string.Format(str,
               API.Tools.SqlQueryManager.GenerateSqlInStatment(docentrys),
               Translation.GetTranslatedMessage("DORBEFEN_MOR_OprStatusST").Replace("'", "''"),
               Translation.GetTranslatedMessage("DORBEFEN_MOR_OprStatusNS").Replace("'", "''"),
               Translation.GetTranslatedMessage("DORBEFEN_MOR_OprStatusHO").Replace("'", "''"),
               Translation.GetTranslatedMessage("DORBEFEN_MOR_OprStatusFI").Replace("'", "''"),
               Translation.GetTranslatedMessage("DORBEFEN_MOR_OprIssStatNP").Replace("'", "''"),
               Translation.GetTranslatedMessage("DORBEFEN_MOR_OprIssStatP").Replace("'", "''"),
               Translation.GetTranslatedMessage("DORBEFEN_MOR_OprIssStatC").Replace("'", "''"));


            DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_PORSEL_OperationsTitle");
            DataSelectorForm.InfoMessage = string.Empty;
            // There is one caption per query column, eight in all, in the column order of the
            // select list.
            DataSelectorForm.GridCaptions = new string[] {
                 Translation.GetTranslatedMessage("DORBEFEN_PORSEL_DocNum"),
                "DocEntry",
                 "U_LineNum",
                 Translation.GetTranslatedMessage("DORBEFEN_PORSEL_OprCode"),
                 Translation.GetTranslatedMessage("DORBEFEN_PORSEL_OprName"),
                 Translation.GetTranslatedMessage("DORBEFEN_PORSEL_Status"),
                 Translation.GetTranslatedMessage("DORBEFEN_PORSEL_Squence"),
                  Translation.GetTranslatedMessage("DORBEFEN_PORSEL_OprStatus")
                 
            };
            // DocEntry and U_LineNum are hidden from the user but remain in the grid as the keys
            // of each selected operation.
            DataSelectorForm.GridVisibles = new bool[] { true, false, false, true, true, true, true, true };
            DataSelectorForm.MultipleSelection = true;
            // The grid is shown even when only one operation is found, so the user always confirms
            // the selection.
            DataSelectorForm.AutoCallWhenOneResult = false;

            // The selector is opened with the current form's UID and type, so the chosen rows are
            // returned to this order form under the "DORBEFEN_IssueOperations" key.
            DataSelectorForm.OpenForm(itemevent.CurrentForm.UniqueID, itemevent.CurrentForm.TypeEx, "DORBEFEN_IssueOperations", true);
        }
    }
}
