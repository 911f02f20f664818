/*
 * Handles context-menu commands on the manufacturing order form before the application's own
 * action runs, choosing the work by menuEvent.MenuUID. Most branches build an IManufacturingOrder,
 * either from the form through LoadFromForm or from the database through GetByKey, then act on it
 * and write back or open another form: the costed order, the substitute master data or the
 * substitute report. Most branches that take menuEvent.CurrentForm release it in a finally block,
 * and many freeze the form while they work. The method is not one if/else chain. The planned-cost
 * refresh, the five document commands and the transfer/substitute chain are each tested in turn.
 * The substitute commands rely on ManufacturingOrderContextMenuInitializer.SubstitutesRowNumbers
 * holding, under the form's UniqueID, a table name and row index for the right-clicked line.
 */
using CylaLia.Core.DI;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Helpers;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.Queries.SystemQueries;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Forms.Custom.SubstituteReport;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using CylaLia.ProcessForce.API.Documents.Inventory.Substitute;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.API.Actions.CreateAdjustment;
using CylaLia.Core.UI.Forms;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrder
{
    [EnableEvent("DORBEFEN_ManufacOrd")]
    internal partial class ManufacturingOrderContextMenuEventHandler : ApplicationContextMenuEvent
    {
        /// <summary>
        /// Runs before the default menu action. The first if/else chain covers menus "1282", "1281"
        /// and the costing details. Refresh planned costs and the five document commands are each
        /// checked on their own after it. The stock-transfer and substitute commands form the last
        /// chain. A single MenuUID matches at most one of these. The early return in the document
        /// branch skips only the last chain.
        /// </summary>
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            // For menu "1282" the only work is ResetMenuStatus on the current form. The finally
            // block still releases the COM form reference if that call throws.
            if (menuEvent.MenuUID == "1282")
            {
                Form form = menuEvent.CurrentForm;
                try
                {
                    form.ResetMenuStatus();
                }
                finally
                {
                    Memory.ReleaseComObject(form);
                }
            }
            else if (menuEvent.MenuUID == "1281")
            {
                SAPbouiCOM.Form form = menuEvent.CurrentForm;
                // The form is frozen while FormModeChange and the series reload run, so the user
                // does not see the intermediate redraws.
                form.Freeze(true);
                try
                {
                    // FormModeChange gets the raw form, and the Series combo's valid values are
                    // then reloaded for the DORBEFEN_ManufacOrd object in BoSeriesMode.sf_View.
                    CylaLia.ProcessForce.API.Documents.ManufacturingOrder.ManufacturingOrder.FormModeChange(form);
                    (form.Items.Item("Series").Specific as ComboBox).ValidValues.LoadSeries("DORBEFEN_ManufacOrd", BoSeriesMode.sf_View);
                }
                finally
                {
                    // The form is unfrozen before it is released, so it redraws even when
                    // FormModeChange or LoadSeries throws.
                    form.Freeze(false);
                    Memory.ReleaseComObject(form);
                }
            }
            else if (menuEvent.MenuUID.Equals("DORBEFEN_M_OPER_PLCOPERDTLS"))
            {
                SAPbouiCOM.Form form = menuEvent.CurrentForm;
                try
                {
                    form.Freeze(true);
                    // An empty order bean is created and then filled from the form's current data.
                    IManufacturingOrder man = UdoFactoryClass.CreateDocument("", ObjectTypes.UDOManufacturingOrder);

                    (man as UIUDOBean).LoadFromForm(form);
                    // The costing form is opened only for an order with a positive DocEntry. For a
                    // new, unsaved order the branch does nothing visible.
                    if (man.DocEntry > 0)
                    {
                        // The costed form is loaded first. DataManager is then built for the same
                        // DocEntry, Retrieve reads its data, and Load writes that data into the
                        // form. Load depends on Retrieve having run first.
                        SAPbouiCOM.Form CostingForm = FormDispatcher.Dispatch("DORBEFEN_CostedMor").LoadForm();
                        CylaLia.ProcessForce.Tools.CostedManufacturingOrder.Data.DataManager DM = new CylaLia.ProcessForce.Tools.CostedManufacturingOrder.Data.DataManager("", man.DocEntry);
                        DM.Retrieve();
                        DM.Load(CostingForm);
                    }
                }
                catch (Exception exc)
                {
                    // Any failure is shown in the status bar with the exception text and
                    // registered with ExceptionHandler. It is not rethrown, so the later checks in
                    // this method still run.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_CostedMorCouldNotBeOpenedError", exc.Message);
                    ExceptionHandler.RegisterError(exc.Message, true, exc);
                }
                finally
                {
                    form.Freeze(false);
                    Memory.ReleaseComObject(form);
                }
            }
            // Thanks to && short-circuiting, the confirmation box appears only for this menu. The
            // second argument makes the second button ("No") the default. MessageBox returns the
            // 1-based index of the button pressed, so only "Yes" (1) goes ahead.
            if ((menuEvent.MenuUID == "DORBEFEN_MOR_RefreshMorPlannedCosts") && (
                   ConnectionHolder.Application.MessageBox(Translation.GetTranslatedMessage(
                       "DORBEFEN_Mor_DoYouWantToRefreshPlannedCosts"), 2,
                       Translation.GetTranslatedMessage("Yes"),
                            Translation.GetTranslatedMessage("No")) ==
                                1))
            {
                SAPbouiCOM.Form form = menuEvent.CurrentForm;
                try
                {
                    form.Freeze(true);
                    IManufacturingOrder man = UdoFactoryClass.CreateDocument("", ObjectTypes.UDOManufacturingOrder);

                    // These four values start empty and are filled by ref before LoadToForm
                    // rewrites the form. The same values are passed back afterwards, so those form
                    // contents survive the reload.
                    bool disabled = false;
                    string series = "", docEntry = "", itemCode = "";
                    SaveCurrentOperationsData(form, ref disabled, ref series, ref docEntry, ref itemCode);

                    (man as UIUDOBean).LoadFromForm(form);
                    // Planned costs are recalculated on the in-memory bean only, and LoadToForm
                    // then copies them to the form. Nothing is saved to the database here.
                    man.RefreshPlannedCosts();
                    (man as UIUDOBean).LoadToForm(form);

                    LoadCurrentOperationsData(form, disabled, series, docEntry, itemCode);

                    // The form data has now changed. A form in OK mode is switched to Update mode
                    // so the user has to save the new costs. Forms in other modes keep their mode.
                    if (form.Mode == BoFormMode.fm_OK_MODE)
                    {
                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                }
                finally
                {
                    form.Freeze(false);
                    Memory.ReleaseComObject(form);
                }
            }

            // These five commands share one preparation step: the order is reloaded from the
            // database by the docEntry shown on the form. Only "DORBEFEN_InvAdj" goes on to the memo
            // and series setup.
            if (menuEvent.MenuUID == "DORBEFEN_forProd" || menuEvent.MenuUID == "DORBEFEN_fromProd" || menuEvent.MenuUID == "DORBEFEN_fromProdCoproduct" || menuEvent.MenuUID == "DORBEFEN_fromProdScrap" || menuEvent.MenuUID == "DORBEFEN_InvAdj")
            {
                try
                {

                    SAPbouiCOM.Form oForm = menuEvent.CurrentForm;

                    // The docEntry edit box value is kept as a string in a class field. GetByKey
                    // then reloads the order from the database, so unsaved edits on the form are
                    // not part of manufacturingOrderUdo.
                    manufacturingOrderDocEntry = ((SAPbouiCOM.EditText)oForm.Items.Item("docEntry").Specific).Value;

                    manufacturingOrderUdo = UdoFactoryClass.CreateDocument(string.Empty,
                        ObjectTypes.UDOManufacturingOrder) as IManufacturingOrder;
                    manufacturingOrderUdo.GetByKey(manufacturingOrderDocEntry);

                    //Journal memo and document memo logic
                    if (menuEvent.MenuUID.Equals("DORBEFEN_InvAdj"))
                    {
                        // The three series flags are cleared before the queries run, so only what
                        // this order's data returns can set them again.
                        documentsCollection = GetDocumentsCollection();
                        AdjustDocumentDetails.seriesForIssueForProduction = false;
                        AdjustDocumentDetails.seriesForReceiptFromProduction = false;
                        AdjustDocumentDetails.seriesForJournalEntries = false;
                        // The right-clicked row is treated as 1-based. It goes to SetDocumentsLine
                        // as is and becomes row - 1 for SetCurrentLine. Right-clicking row 3, for
                        // example, selects document line index 2.
                        int row = RightClickMenuInfo.Instance.Row;
                        SetDocumentsLine(row);
                        // When the cost-by-type journal query returns any record, the "30" series
                        // flag is set.
                        CTRecordset rs = GetJournalData_CostsByTypeJE();
                        if (rs.RecordCount > 0)
                        {
                            SetSeriesFlagForAdjustment("30");
                        }
                        rs.CleanMemory();
                        // Each operation-type record is checked against the operation entry of the
                        // same right-clicked document line. When that combination has backflush,
                        // "30" is flagged as well, and the type itself is always flagged.
                        rs = GetJournalData_OperTypes();
                        if (rs.RecordCount > 0)
                        {
                            rs.MoveFirst();
                            while (!rs.EoF)
                            {
                                string _enumString = Convert.ToString(rs.Fields.Item("U_OperType").Value);

                                manufacturingOrderUdo.Documents.SetCurrentLine(row - 1);
                                int operationEntry = manufacturingOrderUdo.Documents.U_OperEntry;
                                // The backflush field is overwritten on every pass. After the loop
                                // it holds the result for the last record only.
                                backflush = HasBackflush(operationEntry, _enumString);
                                if (backflush)
                                {
                                    SetSeriesFlagForAdjustment("30");

                                }

                                SetSeriesFlagForAdjustment(_enumString);

                                rs.MoveNext();
                            }
                        }

                        //CleanUp
                        rs.CleanMemory();

                        //Set Journal memo
                        AdjustDocumentDetails.JrnlMemo = Translation.GetTranslatedMessage("DORBEFEN_AdjJournalMemo", manufacturingOrderUdo.DocNum);
                        //Set Document memo
                        AdjustDocumentDetails.DocMemo = Translation.GetTranslatedMessage("DORBEFEN_AdjJDocumentMemo", manufacturingOrderUdo.DocNum);


                        // Here the default button is the first ("Yes"). Any other answer calls
                        // SetBubbleEvent(false) and returns, so the transfer and substitute chain
                        // below is never reached.
                        if (ConnectionHolder.Application.MessageBox(Translation.GetTranslatedMessage("DORBEFEN_CHOOSESERIESFORDOCUMNTS"), 1,
                                Translation.GetTranslatedMessage("Yes"),
                                Translation.GetTranslatedMessage("No"), "") != 1)
                        {
                            SetBubbleEvent(false);
                            return;
                        }
                    }
                }
                catch (COMException e)
                {
                    // Both catch blocks pass the exception on to the caller. Nothing in this
                    // branch recovers from a failure.
                    throw e;
                }
                catch (Exception e)
                {
                    throw e;
                }
            }

            // Each transfer command comes as a pair. The plain menu passes false and the "Draft"
            // variant passes true to the same method. The "All" variants go to
            // CreateStockTransferAll.
            if (menuEvent.MenuUID == "TransferComponents")
            {
                CreateStockTransfer(menuEvent, false);
            }
            else if (menuEvent.MenuUID == "TransferAllComponents")
            {
                CreateStockTransferAll(menuEvent, false);
            }
            else if (menuEvent.MenuUID == "TransferComponentsDraft")
            {
                CreateStockTransfer(menuEvent, true);
            }
            else if (menuEvent.MenuUID == "TransferAllComponentsDraft")
            {
                CreateStockTransferAll(menuEvent, true);
            }

            else if (menuEvent.MenuUID == ManufacturingOrderContextMenuInitializer.EditSubstitutesMenuId)
            {
                SAPbouiCOM.Form form = menuEvent.CurrentForm;
                try
                {
                    string formId = form.UniqueID;
                    // Without a remembered row for this form there is nothing to edit. The return
                    // sits inside the try block, so the finally block still releases the form.
                    if (!ManufacturingOrderContextMenuInitializer.SubstitutesRowNumbers.ContainsKey(formId))
                        return;

                    IManufacturingOrder man = UdoFactoryClass.CreateDocument("", ObjectTypes.UDOManufacturingOrder);
                    (man as UIUDOBean).LoadFromForm(form);

                    // Item1 names the grid ("Items", "CoProducts" or "Scraps") and Item2 is the
                    // row index passed to SetCurrentLine. Any other name leaves the source item
                    // code and revision empty.
                    var formSubsitutesValues = ManufacturingOrderContextMenuInitializer.SubstitutesRowNumbers[form.UniqueID];


                    string morItemTable = formSubsitutesValues.Item1;
                    int morItemTableRowId = formSubsitutesValues.Item2;

                    // The order's own item and revision become the BOM code and revision in the
                    // substitute's configuration. The right-clicked line's item is the source that
                    // the substitute record is keyed on.
                    string morItemCode = man.U_ItemCode;
                    string morItemRev = man.U_Revision;
                    string morSourceItemCode = "";
                    string morSourceItemRev = "";

                    switch (morItemTable)
                    {
                        case "Items":
                            man.Items.SetCurrentLine(morItemTableRowId);
                            morSourceItemCode = man.Items.U_ItemCode;
                            morSourceItemRev = man.Items.U_Revision;
                            break;
                        case "CoProducts":
                            man.Coproducts.SetCurrentLine(morItemTableRowId);
                            morSourceItemCode = man.Coproducts.U_ItemCode;
                            morSourceItemRev = man.Coproducts.U_Revision;
                            break;
                        case "Scraps":
                            man.Scraps.SetCurrentLine(morItemTableRowId);
                            morSourceItemCode = man.Scraps.U_ItemCode;
                            morSourceItemRev = man.Scraps.U_Revision;
                            break;
                    }
                    ISubstitute sub = UdoFactoryClass.CreateDocument("", ObjectTypes.UDOSubstitute);

                    // SubstituteEntryExists decides between two paths: updating the substitute
                    // record stored under the source item code, or creating a new one. GetByKey
                    // returning 0 counts as a successful load. Any other result skips the whole
                    // update and the form opening.
                    if (SubstituteEntryExists(morSourceItemCode))
                    {
                        if (sub.GetByKey(morSourceItemCode) == 0)
                        {

                            bool revisionExists = false;
                            string lineNum = "";
                            //check revision existence
                            for (int i = 0, total = sub.Revisions.Count; i < total; i++)
                            {
                                sub.Revisions.SetCurrentLine(i);
                                if (sub.Revisions.U_Revision == morSourceItemRev)
                                {
                                    revisionExists = true;
                                    lineNum = sub.Revisions.U_LineNum.ToString();
                                }
                            }

                            if (revisionExists)
                            {
                                bool bomExists = false;
                                for (int i = 0, total = sub.BomConfigurations.Count; i < total; i++)
                                {
                                    sub.BomConfigurations.SetCurrentLine(i);
                                    // A BOM configuration counts as present only when all four
                                    // values match: parent line number, parent revision, the
                                    // order's item code and the order's revision.
                                    if (sub.BomConfigurations.U_ParentLineNo == lineNum
                                        && sub.BomConfigurations.U_ParentRevCode == morSourceItemRev
                                        && (sub.BomConfigurations.U_BomCode == morItemCode)
                                        && (sub.BomConfigurations.U_BomRevCode == morItemRev))
                                    {
                                        bomExists = true;
                                    }

                                }
                                if (!bomExists)
                                {
                                    // The cursor moves to the last configuration row. Add() runs
                                    // only when that row is already filled, so an empty trailing
                                    // row is reused instead of being followed by another one. The
                                    // new row gets ratio 1 and the order's remarks.
                                    sub.BomConfigurations.SetCurrentLine(sub.BomConfigurations.Count - 1);
                                    if ((sub.BomConfigurations as SubstituteBomConfiguration).IsRowFilled())
                                        sub.BomConfigurations.Add();
                                    sub.BomConfigurations.U_ParentLineNo = lineNum;
                                    sub.BomConfigurations.U_ParentRevCode = morSourceItemRev;
                                    sub.BomConfigurations.U_BomCode = morItemCode;
                                    sub.BomConfigurations.U_BomRevCode = morItemRev;
                                    sub.BomConfigurations.U_Ratio = 1;
                                    sub.BomConfigurations.U_BomRemarks = man.U_Remarks;
                                    // A nonzero Update result ends the branch without opening the
                                    // substitute form.
                                    if (sub.Update() != 0)
                                        return;
                                }
                            }
                            else
                            {
                                // The last revision row receives the source revision, with ratio 1
                                // and not default. Its U_LineNum is read first and becomes the
                                // parent line number of the new BOM configuration row, which links
                                // the two rows.
                                sub.Revisions.SetCurrentLine(sub.Revisions.Count - 1);
                                int newRevLineNo = sub.Revisions.U_LineNum;
                                sub.Revisions.U_Revision = morSourceItemRev;
                                sub.Revisions.U_IsDefault = YesNoType.No;
                                sub.Revisions.U_Ratio = 1;
                                sub.Revisions.Add();

                                sub.BomConfigurations.SetCurrentLine(sub.BomConfigurations.Count - 1);
                                if ((sub.BomConfigurations as SubstituteBomConfiguration).IsRowFilled())
                                    sub.BomConfigurations.Add();
                                sub.BomConfigurations.U_ParentLineNo = newRevLineNo.ToString();
                                sub.BomConfigurations.U_ParentRevCode = morSourceItemRev;
                                sub.BomConfigurations.U_BomCode = morItemCode;
                                sub.BomConfigurations.U_BomRevCode = morItemRev;
                                sub.BomConfigurations.U_Ratio = 1;
                                sub.BomConfigurations.U_BomRemarks = man.U_Remarks;
                                if (sub.Update() != 0)
                                    return;
                            }
                            // The substitute master data form opens on the source item code. This
                            // happens after a successful update, and also when the revision and
                            // BOM configuration were already present and nothing was written.
                            FormOpener.OpenMasterDataForm("DORBEFEN_Substitute", morSourceItemCode, ObjectTypes.UDOSubstitute, false);
                        }
                    }
                    else
                    {
                        // A new substitute record takes the source item code as its Code and gets
                        // the same revision and BOM configuration rows as the update path. It is
                        // inserted with sub.Add(), and a nonzero result ends the branch.
                        sub.Code = morSourceItemCode;
                        sub.Revisions.SetCurrentLine(sub.Revisions.Count - 1);
                        int newRevLineNo = sub.Revisions.U_LineNum;
                        sub.Revisions.U_Revision = morSourceItemRev;
                        sub.Revisions.U_IsDefault = YesNoType.No;
                        sub.Revisions.U_Ratio = 1;
                        sub.Revisions.Add();

                        sub.BomConfigurations.SetCurrentLine(sub.BomConfigurations.Count - 1);
                        if ((sub.BomConfigurations as SubstituteBomConfiguration).IsRowFilled())
                            sub.BomConfigurations.Add();
                        sub.BomConfigurations.U_ParentLineNo = newRevLineNo.ToString();
                        sub.BomConfigurations.U_ParentRevCode = morSourceItemRev;
                        sub.BomConfigurations.U_BomCode = morItemCode;
                        sub.BomConfigurations.U_BomRevCode = morItemRev;
                        sub.BomConfigurations.U_Ratio = 1;
                        sub.BomConfigurations.U_BomRemarks = man.U_Remarks;
                        if (sub.Add() != 0)
                            return;

                        // After a successful insert the record is read back by key, and the master
                        // data form opens only if that read returns 0.
                        if (sub.GetByKey(morSourceItemCode) == 0)
                        {
                            FormOpener.OpenMasterDataForm("DORBEFEN_Substitute", morSourceItemCode, ObjectTypes.UDOSubstitute, false);
                        }
                    }
                }
                finally
                {
                    Memory.ReleaseComObject(form);
                }
            }
            else if (menuEvent.MenuUID == ManufacturingOrderContextMenuInitializer.SubstitutesReportMenuId)
            {
                SAPbouiCOM.Form form = menuEvent.CurrentForm;
                try
                {
                    string formId = form.UniqueID;
                    if (!ManufacturingOrderContextMenuInitializer.SubstitutesRowNumbers.ContainsKey(formId))
                        return;

                    IManufacturingOrder man = UdoFactoryClass.CreateDocument("", ObjectTypes.UDOManufacturingOrder);
                    (man as UIUDOBean).LoadFromForm(form);

                    var formSubsitutesValues = ManufacturingOrderContextMenuInitializer.SubstitutesRowNumbers[form.UniqueID];

                    string morItemTable = formSubsitutesValues.Item1;
                    int morItemTableRowId = formSubsitutesValues.Item2;

                    // The report needs more than the edit command. It also reads the source line's
                    // line number and warehouse, and a component type set by which grid was
                    // clicked.
                    int morDocEntry = man.DocEntry;
                    string morItemCode = man.U_ItemCode;
                    string morItemRev = man.U_Revision;
                    int morSourceItemLine = -1;
                    string morSourceItemCode = "";
                    string morSourceItemRev = "";
                    string morSourceItemWhsCode = "";
                    // The default enum value marks "not set". A table name outside the three cases
                    // leaves it unchanged, and the check after the switch ends the branch.
                    ManufacturingComponentType morSourceItemType = default(ManufacturingComponentType);

                    switch (morItemTable)
                    {
                        case "Items":
                            man.Items.SetCurrentLine(morItemTableRowId);
                            morSourceItemLine = man.Items.U_LineNum;
                            morSourceItemCode = man.Items.U_ItemCode;
                            morSourceItemRev = man.Items.U_Revision;
                            morSourceItemWhsCode = man.Items.U_WhsCode;
                            morSourceItemType = ManufacturingComponentType.Production;
                            break;
                        case "CoProducts":
                            man.Coproducts.SetCurrentLine(morItemTableRowId);
                            morSourceItemLine = man.Coproducts.U_LineNum;
                            morSourceItemCode = man.Coproducts.U_ItemCode;
                            morSourceItemRev = man.Coproducts.U_Revision;
                            morSourceItemWhsCode = man.Coproducts.U_WhsCode;
                            morSourceItemType = ManufacturingComponentType.CoProduct;
                            break;
                        case "Scraps":
                            man.Scraps.SetCurrentLine(morItemTableRowId);
                            morSourceItemLine = man.Scraps.U_LineNum;
                            morSourceItemCode = man.Scraps.U_ItemCode;
                            morSourceItemRev = man.Scraps.U_Revision;
                            morSourceItemWhsCode = man.Scraps.U_WhsCode;
                            morSourceItemType = ManufacturingComponentType.Waste;
                            break;
                    }

                    if (morSourceItemType == default(ManufacturingComponentType))
                        return;

                    // The query receives the source item and revision, the order's item and
                    // revision, the company date, the DocEntry, the component type, the source
                    // line number and the warehouse. The using block disposes the recordset once
                    // the report is built or the branch returns.
                    using (CTRecordset rs = (CTRecordset)new BaseSystemQueries().GetSubstituteItemsForReport("",
                                    morSourceItemCode, morSourceItemRev, morItemCode, morItemRev, ConnectionHolder.GetCompanyDate(""), morDocEntry, morSourceItemType,
                                        morSourceItemLine, morSourceItemWhsCode
                                        ))
                    {
                        int itemsCount = rs.RecordCount;
                        // With no substitutes, the status bar names the item, revision and
                        // warehouse, and no report form opens.
                        if (itemsCount == 0)
                        {
                            StatusBarTools.DisplayMessage("DORBEFEN_ThereAreNoSubstitutesDefinedForTheItem", morSourceItemCode,
                                morSourceItemRev, morSourceItemWhsCode);
                            return;
                        }
                        List<SubstituteReportRow> data = new List<SubstituteReportRow>(1);
                        int rowNo = 0;
                        // Exactly RecordCount rows are read, with a MoveNext after each one. rowNo
                        // counts from 1, so three records give RowNo 1, 2 and 3.
                        for (int i = 0; i < itemsCount; i++)
                        {
                            rowNo++;
                            string SubstituteCode = rs.Fields.Item("SubstituteCode").Value;
                            string SubstituteName = rs.Fields.Item("SubstituteName").Value;
                            string SubstituteRevisionCode = rs.Fields.Item("SubstituteRevCode").Value;
                            DateTime validFrom = rs.Fields.Item("ValidFrom").Value;
                            DateTime validTo = rs.Fields.Item("ValidTo").Value;
                            double ratio = rs.Fields.Item("Ratio").Value;
                            double inStock = rs.Fields.Item("InStock").Value;
                            double requiredQty = rs.Fields.Item("RequiredQuantity").Value;
                            string remarks = rs.Fields.Item("Remarks").Value;
                            SubstituteReportRow reportRow = new SubstituteReportRow
                            {
                                RowNo = rowNo,
                                SubstituteCode = SubstituteCode,
                                SubstituteName = SubstituteName,
                                SubstituteRevisionCode = SubstituteRevisionCode,
                                ValidFrom = validFrom,
                                ValidTo = validTo,
                                Ratio = ratio,
                                InStock = inStock,
                                RequiredQuantity = requiredQty,
                                Remarks = remarks
                            };
                            data.Add(reportRow);
                            rs.MoveNext();
                        }
                        // The report form is loaded only after all rows are collected. It is
                        // frozen while the header information and rows are set, and the finally
                        // block unfreezes it even if SetInformation or LoadData throws.
                        SAPbouiCOM.Form substituteForm = FormDispatcher.Dispatch("DORBEFEN_SubRep").LoadForm();
                        try
                        {
                            substituteForm.Freeze(true);
                            SubstituteReportForm.SetInformation(substituteForm, morSourceItemCode, morSourceItemRev, morSourceItemWhsCode, morItemCode, morItemRev);
                            SubstituteReportForm.LoadData(substituteForm, data);
                        }
                        finally
                        {
                            substituteForm.Freeze(false);
                        }
                    }
                }
                finally
                {
                    // The manufacturing order form is released in every case, including the early
                    // returns for a missing row, an unknown table or an empty result.
                    Memory.ReleaseComObject(form);
                }
            }
        }
    }
}
