/*
 * Private helpers for a context-menu handler on a manufacturing order form, in two groups. The
 * four document helpers load the order from the form into a document object and pass its DocEntry
 * to an action object that creates a receipt or issue document. On success they open the new
 * document's form and, if the config value U_RefrMoFrm is "Y", reopen the order form. The three
 * report helpers read the order's DocEntry from the form, and in some cases a row number taken
 * from the menu UID. They store these in static members of a report form class before dispatching
 * that form, so the values are in place when it loads.
 */
using System;
using System.Linq;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.MenuManagement;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrder
{
    using CylaLia.Core.AppEngine.Jobs;
    using CylaLia.Core.Connection;
    using CylaLia.Core.DI.Database;
    using CylaLia.Core.Translations;
    using CylaLia.Core.UI.Forms;
    using CylaLia.ProcessForce.API.Actions.CreatePickOrderForProductionIssue;
    using CylaLia.ProcessForce.API.Actions.CreatePickReceiptForProductionReceipt;
    using CylaLia.ProcessForce.API.Core.Factory;
    using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
    using CylaLia.ProcessForce.API.Documents.PickOrder;
    using CylaLia.ProcessForce.API.Generators;
    using CylaLia.ProcessForce.API.UI;
    using CylaLia.ProcessForce.UI.Forms.Custom.ManufacturingOrderRecorderValue;

    using SAPbouiCOM;

    using ChildBeans = CylaLia.ProcessForce.API.Core.ChildBeans;

    partial class ManufacturingOrderContextMenuEventHandler : ApplicationContextMenuEvent
    {
        /// <summary>
        /// Creates a receipt for every part of the order's output, with receipt type
        /// ProductionReceiptOthers. Unlike the single receipt path below, it runs no QC test
        /// generation afterwards.
        /// </summary>
        private void CreateInventoryGenAntryAll(Form form)
        {
            ICreatePickReceiptForProductionReceipt inventoryGenEntry = UdoFactoryClass.CreateAction("", API.Core.ActionType.CreateReceiptDocument);
            // The document object is filled from the given form through the UIUDOBean cast, so the
            // DocEntry handed to the action is whatever the form currently holds.
            IManufacturingOrder manufacturingOrderUdo =
                UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.MANUFACTURING_ORDER);
            ((API.Core.UIUDOBean)manufacturingOrderUdo).LoadFromForm(form);

            inventoryGenEntry.AddManufacturingOrderDocEntry(manufacturingOrderUdo.DocEntry);
            // The warning text is put on the status bar before DoAction, so it is visible while
            // the document is being created.
            ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_Manufacturing_Order_CreatingReceipt_All"),  BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Warning);
            object docno;
            // The receipt type is set on the action before DoAction, which is the call that builds
            // and adds the document.
            inventoryGenEntry.ReceiptType = CylaLia.ProcessForce.API.Actions.CreatePickReceiptForProductionReceipt.PickOrderdReceiptType.ProductionReceiptOthers;
            // DoAction returns whether creation succeeded and gives the new document's key through
            // docno; on false the method ends with nothing opened.
            if (inventoryGenEntry.DoAction(out docno))
            {
                FormOpener.OpenDocumentForm("DORBEFEN_53", docno.ToString(), API.Core.ObjectTypes.InventoryGenEntry);


                // The config value is compared case-sensitively, so only an exact "Y" makes the
                // order form reload.
                if (QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_CONFIG", "U_RefrMoFrm").Equals("Y"))
                {
                    // The order form is reopened on the same DocEntry so it shows the order's
                    // state after the new document was added.
                    FormOpener.OpenDocumentForm(form, manufacturingOrderUdo.DocEntry.ToString(), API.Core.ObjectTypes.MANUFACTURING_ORDER);

                }
            }
        }

        /// <summary>
        /// Same flow as the receipt above, but without setting a receipt type. After a successful
        /// receipt it also queues QC test document generation for it.
        /// </summary>
        private void CreaeInventoryGenEntry(Form form, Form manufacturingOrderForm)
        {
            ICreatePickReceiptForProductionReceipt inventoryGenEntry = UdoFactoryClass.CreateAction("", API.Core.ActionType.CreateReceiptDocument);
            IManufacturingOrder manufacturingOrderUdo =
                UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.MANUFACTURING_ORDER);
            ((API.Core.UIUDOBean)manufacturingOrderUdo).LoadFromForm(form);

            inventoryGenEntry.AddManufacturingOrderDocEntry(manufacturingOrderUdo.DocEntry);
            ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_Manufacturing_Order_CreatingGoodReceipt"),  BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Warning);
            object docno;
            if (inventoryGenEntry.DoAction(out docno))
            {
                // The lambda is passed to the job manager together with the job name. The true
                // argument is the last parameter of that call.
                AEJobManager.ExecuteIfJobIsDisabled("", "ProcessForce", "QCTestDocumentsGeneratorJob", () =>
                {
                    // (int)docno unboxes the key, so docno must hold a boxed int here; the other
                    // calls only use its ToString form.
                    QCTestDocumentsGenerator.GenerateAutoQCTestDocuments("","DORBEFEN_PickReceipt", (int)docno); }, true);
                FormOpener.OpenDocumentForm("DORBEFEN_53", docno.ToString(), API.Core.ObjectTypes.InventoryGenEntry);
                if (QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_CONFIG", "U_RefrMoFrm").Equals("Y"))
                {
                    FormOpener.OpenDocumentForm(form, manufacturingOrderUdo.DocEntry.ToString(), API.Core.ObjectTypes.MANUFACTURING_ORDER);

                }
            }
        }

        /// <summary>
        /// Creates an issue document for the order with Rework set to true on the action before
        /// DoAction runs.
        /// </summary>
        private void CreateInventoryGenExitRework(Form form)

        {
            ICreatePickOrderForProductionIssue inventoryGenExit = UdoFactoryClass.CreateAction("", API.Core.ActionType.CreatePickOrder);
            IManufacturingOrder manufacturingOrderUdo =
                UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.MANUFACTURING_ORDER);
            ((API.Core.UIUDOBean)manufacturingOrderUdo).LoadFromForm(form);

            inventoryGenExit.AddMORDocEntry(manufacturingOrderUdo.DocEntry);
            inventoryGenExit.Rework = true;
            ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_ManufacturingOrder_Creating_Items_Issue"), BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Warning);
            object docno;
            if (inventoryGenExit.DoAction(out docno))
            {
                FormOpener.OpenDocumentForm("DORBEFEN_24", docno.ToString(), API.Core.ObjectTypes.InventoryGenExit);
                if (QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_CONFIG", "U_RefrMoFrm").Equals("Y"))
                {
                    FormOpener.OpenDocumentForm(form, manufacturingOrderUdo.DocEntry.ToString(), API.Core.ObjectTypes.MANUFACTURING_ORDER);

                }
                
            }
        }

        /// <summary>
        /// Creates a normal issue for the order, then checks the created pick order for filled
        /// required-item rows before opening it.
        /// </summary>
        private void CreateInventoryGenExit(Form form)
        {
            ICreatePickOrderForProductionIssue inventoryGenExit = UdoFactoryClass.CreateAction("", API.Core.ActionType.CreatePickOrder);
            IManufacturingOrder manufacturingOrderUdo =
                UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.MANUFACTURING_ORDER);
            ((API.Core.UIUDOBean)manufacturingOrderUdo).LoadFromForm(form);

            inventoryGenExit.AddMORDocEntry(manufacturingOrderUdo.DocEntry);
            ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_ManufacturingOrder_Creating_Items_Issue"), BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Warning);
            object docno;
            if (inventoryGenExit.DoAction(out docno))
            {

                // The created pick order is loaded by the key DoAction returned, so its rows
                // reflect what was actually saved.
                IPickOrder pickOrder = UdoFactoryClass.CreateDocument("",API.Core.ObjectTypes.PICK_ORDER);
                pickOrder.GetByKey(docno.ToString());
                // Counts only rows whose IsRowFilled is true; an empty RequiredItems collection
                // also gives 0 and triggers the warning. Each element is cast to ChildBeans, which
                // throws if an element is of another type.
                if (pickOrder.RequiredItems.Where(p => ((ChildBeans)p).IsRowFilled()).Count() == 0)
                {
                    // Only a warning: the issue form is still opened below.
                    ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_ManufacturingOrderNoManualItems"), BoMessageTime.bmt_Medium,BoStatusBarMessageType.smt_Warning);
                }

                FormOpener.OpenDocumentForm("DORBEFEN_24", docno.ToString(), API.Core.ObjectTypes.InventoryGenExit);
                if (QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_CONFIG", "U_RefrMoFrm").Equals("Y"))
                {
                    FormOpener.OpenDocumentForm(form, manufacturingOrderUdo.DocEntry.ToString(), API.Core.ObjectTypes.MANUFACTURING_ORDER);

                }
            }
        }


        private void OpenOperationRecorderValues(PMenuEvent menuevent)
        {
            // Any failure while reading the form or opening the report is shown on the status
            // bar and no report is opened.
            try
            {
                Form mordform = menuevent.CurrentForm;
                DBDataSource dbmor = mordform.DataSources.DBDataSources.Item("@DORBEFEN_OMOR");
                // The menu UID carries a 1-based row number before the suffix; for "3_RecOperV"
                // row is 3. A non-numeric prefix throws a FormatException, which the catch shows
                // on the status bar.
                int row = Convert.ToInt32(menuevent.MenuUID.Replace("_RecOperV", ""));
                DBDataSource dt = mordform.DataSources.DBDataSources.Item("@DORBEFEN_MOR12");
                string DocEntry = dbmor.GetValue("DocEntry",0).Trim();
                // The data source is indexed from 0, hence row-1: "3_RecOperV" reads the operation
                // code at index 2.
                string Value = dt.GetValue("U_RtgOprCode",row-1).Trim();

                // An unsaved order (empty DocEntry) or a row with no operation code ends the
                // method silently, with no message.
                if (string.IsNullOrEmpty(DocEntry) || string.IsNullOrEmpty(Value))
                {
                   
                    return;
                }

                
                MOROperationRecordedValueReport.DocEntry = Convert.ToInt32(DocEntry);
                // The operation code must be numeric; otherwise Convert throws and the catch
                // reports it.
                MOROperationRecordedValueReport.RtgOprCode = Convert.ToInt32(Value);
                // Both static values are set before the report form is dispatched and loaded.
                CylaLia.Core.UI.Forms.FormDispatcher.Dispatch("DORBEFEN_MOROpRecRep").LoadForm(null);




            }
            catch (Exception ex)
            {
                ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
            }
        }

        /// <summary>
        /// Opens the operation bindings report for the whole order: only DocEntry is passed on.
        /// </summary>
        private void OpenOperationBindingsRecorderValues(PMenuEvent menuevent)
        {
            try
            {
            Form mormform = menuevent.CurrentForm;
            DBDataSource dbmor = mormform.DataSources.DBDataSources.Item("@DORBEFEN_OMOR");
            // A non-numeric prefix before "_RecOperBindingV" throws here and propagates to the
            // caller.
            int row = Convert.ToInt32(menuevent.MenuUID.Replace("_RecOperBindingV", ""));
            string DocEntry = dbmor.GetValue("DocEntry",0).Trim();

            // An unsaved order returns without opening the report or showing a message.
            if (string.IsNullOrEmpty(DocEntry))
            {

                return;
            }


            MOROOperationBindingsRecordedValuesReport.DocEntry = Convert.ToInt32(DocEntry);
            CylaLia.Core.UI.Forms.FormDispatcher.Dispatch("DORBEFEN_MOROpBindRecRep").LoadForm(null);
            }
            catch (Exception)
            {

                // Unlike the other two report helpers, failures here are rethrown to the caller
                // rather than shown on the status bar.
                throw;
            }
        }
        /// <summary>
        /// Opens the resource report for one row of the OprRscGrdDT grid table, identified by
        /// operation and resource codes.
        /// </summary>
        private void OpenResourceRecorderValues(PMenuEvent menuevent)
        {
            try
            {
            Form mordform = menuevent.CurrentForm;
            DBDataSource dbmor = mordform.DataSources.DBDataSources.Item("@DORBEFEN_OMOR");
            // Here the number from the menu UID is used directly as the table index, with no -1:
            // "2_RecRscV" reads row 2.
            int row = Convert.ToInt32(menuevent.MenuUID.Replace("_RecRscV", ""));
            DataTable dt = mordform.DataSources.DataTables.Item("OprRscGrdDT");

            string OprCode = dt.GetValue("U_RtgCode",row);
            // The operation and resource codes from that grid row become the report's keys,
            // together with the order's DocEntry.
            int RtgOprCode = dt.GetValue("U_RtgOprCode",row);
            int RtgRsr = dt.GetValue("U_RtgOprRscCode",row);

            // Here DocEntry is converted without an empty check, so an unsaved order throws and
            // the catch below shows it on the status bar, leaving no report open.
            MORResourceRecordedValueReport.DocEntry =Convert.ToInt32(dbmor.GetValue("DocEntry",0));
            MORResourceRecordedValueReport.RtgOprCode = RtgOprCode;
            MORResourceRecordedValueReport.RtgOprRsc = RtgRsr;
            CylaLia.Core.UI.Forms.FormDispatcher.Dispatch("DORBEFEN_MORRsRecRep").LoadForm(null);

            }
            catch (Exception ex)
            {
                ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
            }


        }
        
    }

}
