/*
 * Drives the supplier score card form, whose FormTypeEx is "DORBEFEN_SupplierSC": sizing, tab
 * switching, the attachment matrix buttons and double clicks, and two grids filled once a business
 * partner is chosen. Most handlers build a fresh ISupplierScoreCard from the factory and copy the
 * form into it with LoadFromForm. They then change it and write it back with LoadToForm, so the
 * form itself holds the data between events. ExecuteSummaryAndDetailsQueries runs the details
 * query first and adds up its rows to build the summary query, so the summary depends on the
 * details layout. Two flags carry state between events: isInitResizing from load to the first
 * resize, and a static flag on SupplierScoreCardForm from the before to the after double click.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Other.SupplierScoreCard;
using CylaLia.ProcessForce.API.Queries.SupplierScoreCard;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Forms.Custom.SupplierScoreCard;
using CylaLia.Core.UI.Events;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Factory = CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Events.Custom.SupplierScoreCard
{
    [EnableEvent("DORBEFEN_SupplierSC")]
    partial class SupplierScoreCardEventHandler : ApplicationItemEvent
    {

        /// <summary>
        /// Starts with isInitResizing true so the first OnFormResizeAfter leaves the notes box
        /// alone. It lists the attachment matrix "SSCAttMtx" in validatingControls and builds the
        /// resize info before any form event arrives.
        /// </summary>
        public SupplierScoreCardEventHandler() : base()
        {
            isInitResizing = true;
            validatingControls = new List<string>();
            validatingControls.Add("SSCAttMtx");
            InitializeFormResizeInfo();
        }

        public void InitializeFormResizeInfo()
        {
            // The list stays empty, and 1 is only its starting capacity, so FormResizeInfo gets no
            // per-item entries. The XML path is built from the working directory with backslashes,
            // while OnFormLoadAfter uses Path.Combine.
            List<CylaLia.Core.UI.Tools.IItemResizeInfo> resizeInfoList = new List<Core.UI.Tools.IItemResizeInfo>(1);
            formresizer = new Core.UI.Tools.FormResizeInfo(Environment.CurrentDirectory + @"\UI\Forms\Custom\SupplierScoreCard\DORBEFEN_SupplierScoreCardForm.xml", resizeInfoList);
        }

        /// <summary>
        /// Claims an event only when its FormTypeEx equals the form type named in the EnableEvent
        /// attribute, so other forms' events pass this handler by.
        /// </summary>
        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_SupplierSC";
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Reads the form's default height and width from its XML definition, looked up
                // under the prefix "DORBEFEN_SupplierSC_". If either comes back 0, or reading
                // throws, the resizer falls back to 490 by 750, so it always gets a nonzero size.
                var height = RectangleResizer.GetDefaultHeight(System.IO.Path.Combine(Environment.CurrentDirectory, @"UI/Forms/Custom/SupplierScoreCard/DORBEFEN_SupplierScoreCardForm.xml"), "DORBEFEN_SupplierSC_");
                var width = RectangleResizer.GetDefaultWidth(System.IO.Path.Combine(Environment.CurrentDirectory, @"UI/Forms/Custom/SupplierScoreCard/DORBEFEN_SupplierScoreCardForm.xml"), "DORBEFEN_SupplierSC_");
                if (height == 0 || width == 0)
                    this.resizer = new RectangleResizer(defaultHeight: 490, defaultWidth: 750); //set default value.
                else
                    this.resizer = new RectangleResizer(defaultHeight: height, defaultWidth: width);
            }
            catch
            {
                this.resizer = new RectangleResizer(defaultHeight: 490, defaultWidth: 750); //set default value.
            }
            // Setting the flag again here makes the resize event that follows this load count as
            // the initial one; OnFormResizeAfter clears it.
            isInitResizing = true;
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form form = itemEvent.CurrentForm;
            // The notes box is sized only on after-events that are not the initial one, with a
            // floor of 272 high and 760 wide. A form 900 high and 1000 wide gives Math.Max(570,
            // 272) = 570 and Math.Max(888, 760) = 888. A form 500 by 700 gives 272 and 760,
            // because the floors win.
            if (!itemEvent.BeforeAction && !isInitResizing)
            {
                SAPbouiCOM.Item notesTbx = form.Items.Item("NotesTbx");
                notesTbx.Height = Math.Max(form.Height - 330, 272);
                notesTbx.Width = Math.Max(form.Width - 112, 760);
            }
            try
            {
                // The flag is cleared before the form type check, so any resize after load ends
                // the initial phase even when the code below throws.
                isInitResizing = false;
                if (itemEvent.FormTypeEx == "DORBEFEN_SupplierSC")
                {
                    // The form variable now holds the object fetched by UID through the
                    // application, and the finally releases whatever form holds at that point.
                    form = application.Forms.Item(itemEvent.FormUID);
                    try
                    {
                        // Only a visible form is resized. Any exception from the resizer is
                        // swallowed, so a failed layout does not stop the event.
                        if (form.VisibleEx)
                            formresizer.Resize(ref form);
                    }
                    catch
                    {
                    }
                }
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Acts only on the choose-from-list "CFL_BpNamDs" when at least one object was chosen, and
        /// uses only the first chosen row (index 0). Outside find mode the card code and name are
        /// copied into the document, which then goes back to the form. Any exception is passed to
        /// ExceptionHandler.RegisterError and not thrown on.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                SAPbouiCOM.ChooseFromListEvent chooseFromListEvent = itemEvent.CFL_Event;
                if (chooseFromListEvent.SelectedObjects != null && chooseFromListEvent.SelectedObjects.Rows.Count > 0 && chooseFromListEvent.ChooseFromListUID == "CFL_BpNamDs")
                {
                    SAPbouiCOM.Form form = itemEvent.CurrentForm;
                    ISupplierScoreCard supplierScoreCard = (CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OSSC) as ISupplierScoreCard);
                    supplierScoreCard.LoadFromForm(form, true);
                    if (form.Mode != SAPbouiCOM.BoFormMode.fm_FIND_MODE)
                    {
                        supplierScoreCard.U_BpCode = chooseFromListEvent.SelectedObjects.GetValue("CardCode", 0).ToString();
                        supplierScoreCard.DS_BpName = chooseFromListEvent.SelectedObjects.GetValue("CardName", 0).ToString();
                    }
                    supplierScoreCard.LoadToForm(form);
                    // Add and find modes are kept. Any other mode is switched to update mode, so
                    // the new business partner counts as a change to save.
                    if (form.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE && form.Mode != SAPbouiCOM.BoFormMode.fm_FIND_MODE)
                        form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;

                    // Refills both grids for the business partner code now shown in bpcEdt.
                    ExecuteSummaryAndDetailsQueries(form);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        /// <summary>
        /// Freezes the form and runs the details query into grid "SSCdtM". It totals that result
        /// per weighted period column and builds the summary query for grid "SSCsmM" from those
        /// totals. It then sets captions and column widths on both grids. The finally unfreezes the
        /// form and releases the COM objects even when a step throws.
        /// </summary>
        public static void ExecuteSummaryAndDetailsQueries(SAPbouiCOM.Form oForm)
        {
            SAPbouiCOM.Grid summaryGrid = null;
            SAPbouiCOM.Grid detailsGrid = null;
            SAPbouiCOM.GridColumns summaryColumns = null;
            SAPbouiCOM.GridColumns detailsColumns = null;
            SAPbouiCOM.EditText oBpEdit = null;
            SAPbouiCOM.DataTable oDTTranRec = null;
            SAPbouiCOM.CommonSetting oCommSet = null;

            try
            {
                oForm.Freeze(true);

                var summaryColumnNames = new Dictionary<int, string>();
                var detailsColumnNames = new Dictionary<int, string>();

                PrepareSummaryColumnNames(summaryColumnNames);
                PrepareDetailsColumnNames(detailsColumnNames);

                summaryGrid = (SAPbouiCOM.Grid)oForm.Items.Item("SSCsmM").Specific;
                detailsGrid = (SAPbouiCOM.Grid)oForm.Items.Item("SSCdtM").Specific;

                summaryColumns = summaryGrid.Columns;
                detailsColumns = detailsGrid.Columns;

                oBpEdit = ((SAPbouiCOM.EditText)oForm.Items.Item("bpcEdt").Specific);
                // The card code comes from the edit text bpcEdt as displayed, not from the
                // document loaded below.
                string cardCode = oBpEdit.Value.ToString();

                ISupplierScoreCard frm = (CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OSSC) as ISupplierScoreCard);

                frm.LoadFromForm(oForm, true);

                // The early and late day counts go into the details query unchanged.
                int noOfDaysEarly = frm.U_NoOfDaysEarly;
                int noOfDaysLate = frm.U_NoOfDaysLate;
                // The under and over quantity percentages become fractions: a U_QuantityUnder of 5
                // gives 0.05, and a U_QuantityOver of 10 gives 0.1.
                double separatedQtyValue = Convert.ToDouble(frm.U_QuantityUnder) / 100;
                double overDeliveredQtyValue = Convert.ToDouble(frm.U_QuantityOver) / 100;

                // Reads nine weights from "@DORBEFEN_CONFIG", three each for quality, delivery and
                // quantity. The record set sits in a using block, so it is disposed as soon as the
                // values are copied out of its current row.
                var queryMgr = new Core.DI.Database.QueryManager();
                queryMgr.SimpleTableName = "@DORBEFEN_CONFIG";
                queryMgr.SetSimpleResultFields("U_SSCCmpl", "U_SSCFQCT", "U_SSCRet", "U_SSCOnTime", "U_SSCEarly", "U_SSCLate", "U_SSCEqQt", "U_SSCUdQt", "U_SSCOvQt");

                double recordComplaintsWeight;
                double recordFailedQctWeight;
                double recordReturnsWeight;
                double deliveryOnTimeWeight;
                double deliveryEarlyWeight;
                double deliveryLateWeight;
                double quantityEqualWeight;
                double quantityUnderWeight;
                double quantityOverWeight = 0.0;

                using (var oRecordSetValues = queryMgr.ExecuteSimpleParameters())
                {
                    recordComplaintsWeight = oRecordSetValues.Fields.Item("U_SSCCmpl").Value;

                    recordFailedQctWeight = oRecordSetValues.Fields.Item("U_SSCFQCT").Value;

                    recordReturnsWeight = oRecordSetValues.Fields.Item("U_SSCRet").Value;

                    deliveryOnTimeWeight = oRecordSetValues.Fields.Item("U_SSCOnTime").Value;

                    deliveryEarlyWeight = oRecordSetValues.Fields.Item("U_SSCEarly").Value;

                    deliveryLateWeight = oRecordSetValues.Fields.Item("U_SSCLate").Value;

                    quantityEqualWeight = oRecordSetValues.Fields.Item("U_SSCEqQt").Value;

                    quantityUnderWeight = oRecordSetValues.Fields.Item("U_SSCUdQt").Value;

                    quantityOverWeight = oRecordSetValues.Fields.Item("U_SSCOvQt").Value;
                }

                // Translated labels go into the query text, so the row captions of the details
                // grid appear in the user's language.
                string contractString = Translation.GetTranslatedMessage("DORBEFEN_Quality");
                string coString = Translation.GetTranslatedMessage("DORBEFEN_NoOfComplains");
                string fqString = Translation.GetTranslatedMessage("DORBEFEN_NoOfFailedQCT");
                string rString = Translation.GetTranslatedMessage("DORBEFEN_NoOfReturns");
                string delString = Translation.GetTranslatedMessage("DORBEFEN_Deliveries");
                string onTimeString = Translation.GetTranslatedMessage("DORBEFEN_NoOnTime");
                string earlyString = Translation.GetTranslatedMessage("DORBEFEN_NoEarly");
                string lateString = Translation.GetTranslatedMessage("DORBEFEN_NoLate");
                string qtyString = Translation.GetTranslatedMessage("DORBEFEN_Quantity");
                string eqQtyString = Translation.GetTranslatedMessage("DORBEFEN_NoEqalQt");
                string ovQtyString = Translation.GetTranslatedMessage("DORBEFEN_NoOverQt");
                string unQtyString = Translation.GetTranslatedMessage("DORBEFEN_NoUnderQt");

                // The details query gets the labels, the card code, the nine weights, the day
                // limits and the two quantity fractions. The row and column positions read further
                // down depend on the layout of its result.
                string detailsQueryString = new SupplierScoreCardQueries().GetSSCDetailsQueryString(contractString, coString, fqString, rString, delString, onTimeString, earlyString, lateString, qtyString, eqQtyString, ovQtyString, unQtyString,
                                                                                                cardCode, recordComplaintsWeight, recordFailedQctWeight, recordReturnsWeight, deliveryOnTimeWeight, deliveryEarlyWeight, deliveryLateWeight, quantityEqualWeight,
                                                                                                quantityUnderWeight, quantityOverWeight, noOfDaysEarly, noOfDaysLate, separatedQtyValue, overDeliveredQtyValue);

                detailsGrid.DataTable.ExecuteQuery(detailsQueryString);
                oCommSet = detailsGrid.CommonSetting;
                // Colours rows 1, 5 and 9, the first rows of the three groups added up below, with
                // one shared colour value. Rows 0, 4 and 8 are left out of those sums.
                oCommSet.SetRowBackColor(1, 176224230);
                oCommSet.SetRowBackColor(5, 176224230);
                oCommSet.SetRowBackColor(9, 176224230);

                // Released here because oCommSet is reused for the summary grid further down.
                System.Runtime.InteropServices.Marshal.ReleaseComObject(oCommSet);

                // These four column objects are only fetched and later released in the inner
                // finally. All values are read through the grid's data table instead.
                var cellValue1 = detailsColumns.Item(2);
                var cellValue2 = detailsColumns.Item(4);
                var cellValue3 = detailsColumns.Item(6);
                var cellValue4 = detailsColumns.Item(8);

                try
                {
                    // date table has different column names because it's done from a query. We can't have alias that would be more efficient
                    string mDcolumnId = detailsColumns.Item(2).UniqueID;
                    // Columns 2, 4, 6 and 8 carry the "WeightedValue" caption, per
                    // PrepareDetailsColumnNames. Each follows one period: month to date, previous
                    // month, years to date, previous year. Their UniqueIDs are passed to GetValue
                    // as data table column names.
                    string pMcolumnId = detailsColumns.Item(4).UniqueID;
                    string qYcolumnId = detailsColumns.Item(6).UniqueID;
                    string pYcolumnId = detailsColumns.Item(8).UniqueID;

                    // Weight sums for each group and for all three. With quality weights 10, 10
                    // and 10, monthSummary is 30; if the delivery and quantity sums are 30 and 40,
                    // totalSummary is 100.
                    double monthSummary = recordComplaintsWeight + recordFailedQctWeight + recordReturnsWeight;
                    double deliveriesSummary = deliveryOnTimeWeight + deliveryEarlyWeight + deliveryLateWeight;
                    double qtySummary = quantityEqualWeight + quantityUnderWeight + quantityOverWeight;
                    double totalSummary = monthSummary + deliveriesSummary + qtySummary;

                    oDTTranRec = detailsGrid.DataTable;

                    // For each weighted column, rows 1-3 give the quality subtotal, rows 5-7
                    // delivery and rows 9-11 quantity, and the three add up to that column's
                    // total. If column 2 holds 3, 2 and 1 in rows 1-3, complWdMtdValue is 6. This
                    // relies on the details query returning at least 12 rows in that order.
                    double complWdMtdValue = oDTTranRec.GetValue(mDcolumnId, 1) + oDTTranRec.GetValue(mDcolumnId, 2) + oDTTranRec.GetValue(mDcolumnId, 3);
                    double deliveryWdMtdValue = oDTTranRec.GetValue(mDcolumnId, 5) + oDTTranRec.GetValue(mDcolumnId, 6) + oDTTranRec.GetValue(mDcolumnId, 7);
                    double qtyWdMtdValue = oDTTranRec.GetValue(mDcolumnId, 9) + oDTTranRec.GetValue(mDcolumnId, 10) + oDTTranRec.GetValue(mDcolumnId, 11);
                    double totalWdMtdValue = complWdMtdValue + deliveryWdMtdValue + qtyWdMtdValue;

                    double complWdPmValue = oDTTranRec.GetValue(pMcolumnId, 1) + oDTTranRec.GetValue(pMcolumnId, 2) + oDTTranRec.GetValue(pMcolumnId, 3);
                    double deliveryWdPmValue = oDTTranRec.GetValue(pMcolumnId, 5) + oDTTranRec.GetValue(pMcolumnId, 6) + oDTTranRec.GetValue(pMcolumnId, 7);
                    double qtyWdPmValue = oDTTranRec.GetValue(pMcolumnId, 9) + oDTTranRec.GetValue(pMcolumnId, 10) + oDTTranRec.GetValue(pMcolumnId, 11);
                    double totalWdPmValue = complWdPmValue + deliveryWdPmValue + qtyWdPmValue;

                    double complWdQyValue = oDTTranRec.GetValue(qYcolumnId, 1) + oDTTranRec.GetValue(qYcolumnId, 2) + oDTTranRec.GetValue(qYcolumnId, 3);
                    double deliveryWdQyValue = oDTTranRec.GetValue(qYcolumnId, 5) + oDTTranRec.GetValue(qYcolumnId, 6) + oDTTranRec.GetValue(qYcolumnId, 7);
                    double qtyWdQyValue = oDTTranRec.GetValue(qYcolumnId, 9) + oDTTranRec.GetValue(qYcolumnId, 10) + oDTTranRec.GetValue(qYcolumnId, 11);
                    double totalWdQyValue = complWdQyValue + deliveryWdQyValue + qtyWdQyValue;

                    double complWdPyValue = oDTTranRec.GetValue(pYcolumnId, 1) + oDTTranRec.GetValue(pYcolumnId, 2) + oDTTranRec.GetValue(pYcolumnId, 3);
                    double deliveryWdPyValue = oDTTranRec.GetValue(pYcolumnId, 5) + oDTTranRec.GetValue(pYcolumnId, 6) + oDTTranRec.GetValue(pYcolumnId, 7);
                    double qtyWdPyValue = oDTTranRec.GetValue(pYcolumnId, 9) + oDTTranRec.GetValue(pYcolumnId, 10) + oDTTranRec.GetValue(pYcolumnId, 11);
                    double totalWdPyValue = complWdPyValue + deliveryWdPyValue + qtyWdPyValue;

                    // Translated labels for the summary rows.
                    string totalWeightValue = Translation.GetTranslatedMessage("DORBEFEN_TotalWeight");

                    string qualityWeightValue = Translation.GetTranslatedMessage("DORBEFEN_QualityWeight");

                    string deliveryWeightValue = Translation.GetTranslatedMessage("DORBEFEN_DeliveryWeight");

                    string quantityWeightValue = Translation.GetTranslatedMessage("DORBEFEN_QuantityWeight");

                    // For the total and each group, the summary query gets the weight sum followed
                    // by the four period values, in the order total, quality, delivery, quantity.
                    string queryString = new SupplierScoreCardQueries().GetSSCSummaryQueryString(totalWeightValue, qualityWeightValue, deliveryWeightValue, quantityWeightValue, totalSummary, totalWdMtdValue, totalWdPmValue, totalWdQyValue,
                                                                                                totalWdPyValue, monthSummary, complWdMtdValue, complWdPmValue, complWdQyValue, complWdPyValue, deliveriesSummary, deliveryWdMtdValue,
                                                                                                deliveryWdPmValue, deliveryWdQyValue, deliveryWdPyValue, qtySummary, qtyWdMtdValue, qtyWdPmValue, qtyWdQyValue, qtyWdPyValue);

                    summaryGrid.DataTable.ExecuteQuery(queryString);
                }
                finally
                {
                    // Released in the reverse order of fetching, whether or not the summary step
                    // threw.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(cellValue4, cellValue3, cellValue2, cellValue1);
                }

                // Only row 1 of the summary grid gets the colour, with the same value used on the
                // details grid.
                oCommSet = summaryGrid.CommonSetting;
                oCommSet.SetRowBackColor(1, 176224230);
                System.Runtime.InteropServices.Marshal.ReleaseComObject(oCommSet);

                // Captions are applied after both queries so they land on the columns those
                // queries produced.
                SetColumnNames(summaryGrid, summaryColumnNames);
                SetColumnNames(detailsGrid, detailsColumnNames);

                // Column widths are fitted after the captions are set, so the new titles count
                // toward the width.
                detailsGrid.AutoResizeColumns();
                summaryGrid.AutoResizeColumns();
            }
            finally
            {
                oForm.Freeze(false);
                // Unfreezing in finally keeps the form from staying frozen when any step throws.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(oCommSet, oBpEdit, detailsColumns, summaryColumns, detailsGrid, summaryGrid, oDTTranRec);
            }
        }

        /// <summary>
        /// Summary captions by column index: 0 is the row label, 1 the weights, and 2 to 5 the four
        /// periods. The indices must match the column order of the summary query's result.
        /// </summary>
        private static void PrepareSummaryColumnNames(Dictionary<int, string> columnNames)
        {
            columnNames.Add(0, Translation.GetTranslatedMessage("DORBEFEN_SupplierScoreCard_ScoreCard"));
            columnNames.Add(1, Translation.GetTranslatedMessage("DORBEFEN_SupplierScoreCard_WeightedValues"));
            columnNames.Add(2, Translation.GetTranslatedMessage("DORBEFEN_SupplierScoreCard_MonthToDate"));
            columnNames.Add(3, Translation.GetTranslatedMessage("DORBEFEN_SupplierScoreCard_PreviousMonth"));
            columnNames.Add(4, Translation.GetTranslatedMessage("DORBEFEN_SupplierScoreCard_YearsToDate"));
            columnNames.Add(5, Translation.GetTranslatedMessage("DORBEFEN_SupplierScoreCard_PreviousYear"));
        }

        /// <summary>
        /// Details captions alternate a period and a weighted value after the label column, which
        /// is why 2, 4, 6 and 8 are the columns summed in ExecuteSummaryAndDetailsQueries.
        /// </summary>
        private static void PrepareDetailsColumnNames(Dictionary<int, string> columnNames)
        {
            columnNames.Add(0, Translation.GetTranslatedMessage("DORBEFEN_SupplierScoreCard_ScoreCard"));
            columnNames.Add(1, Translation.GetTranslatedMessage("DORBEFEN_SupplierScoreCard_MonthToDate"));
            columnNames.Add(2, Translation.GetTranslatedMessage("DORBEFEN_SupplierScoreCard_WeightedValue"));
            columnNames.Add(3, Translation.GetTranslatedMessage("DORBEFEN_SupplierScoreCard_PreviousMonth"));
            columnNames.Add(4, Translation.GetTranslatedMessage("DORBEFEN_SupplierScoreCard_WeightedValue"));
            columnNames.Add(5, Translation.GetTranslatedMessage("DORBEFEN_SupplierScoreCard_YearsToDate"));
            columnNames.Add(6, Translation.GetTranslatedMessage("DORBEFEN_SupplierScoreCard_WeightedValue"));
            columnNames.Add(7, Translation.GetTranslatedMessage("DORBEFEN_SupplierScoreCard_PreviousYear"));
            columnNames.Add(8, Translation.GetTranslatedMessage("DORBEFEN_SupplierScoreCard_WeightedValue"));
        }

        // matrix columns collection has GetIndex method based on column mapping, we don't have it in grid. So initial approach with column names in bindings:
        private static void SetColumnNames(SAPbouiCOM.Grid grid, Dictionary<int, string> columnNames)
        {
            // Walks every grid column by index and sets a caption only where the dictionary has
            // that key. Extra columns keep the names from the query, and extra keys are ignored.
            // Each title and column is released inside the loop, and the collection at the end.
            SAPbouiCOM.GridColumns gridColumns = grid.Columns;
            try
            {
                for (int i = 0; i < gridColumns.Count; i++)
                {
                    SAPbouiCOM.GridColumn gridColumn = gridColumns.Item(i);
                    SAPbouiCOM.ColumnTitle gridColTitle = gridColumn.TitleObject;

                    try
                    {
                        if (columnNames.ContainsKey(i))
                            gridColTitle.Caption = columnNames[i];
                    }
                    finally
                    {
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(gridColTitle);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(gridColumn);
                    }
                }
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(gridColumns);
            }
        }

        /// <summary>
        /// Handles three buttons over the attachment matrix "SSCAttMtx". Each one loads the
        /// document from the form and releases the form in finally.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "attBrwBtn")
            {
                SAPbouiCOM.Form form = itemEvent.CurrentForm;
                try
                {
                    ISupplierScoreCard supplierScoreCard = (CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OSSC) as ISupplierScoreCard);
                    supplierScoreCard.LoadFromForm(form);
                    var matrixOfOutbWhs = form.Items.Item("SSCAttMtx").Specific as SAPbouiCOM.Matrix;
                    try
                    {
                        // Matrix rows count from 1, so the attachment count is the row of the last
                        // attachment: with 3 attachments this focuses and double-clicks row 3 in
                        // column 5. When that column is "fpathCol", the click passes through the
                        // double-click handlers below.
                        matrixOfOutbWhs.SetCellFocus(supplierScoreCard.Attachments.Count, 5);
                        matrixOfOutbWhs.Columns.Item(5).Cells.Item(supplierScoreCard.Attachments.Count).Click(SAPbouiCOM.BoCellClickType.ct_Double);
                    }
                    finally
                    {
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(matrixOfOutbWhs);
                    }
                }
                finally
                {
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }

            }
            else
            if (itemEvent.ItemUID == "attDspBtn")
            {
                SAPbouiCOM.Form form = itemEvent.CurrentForm;
                try
                {
                    ISupplierScoreCard supplierScoreCard = (CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OSSC) as ISupplierScoreCard);
                    supplierScoreCard.LoadFromForm(form);
                    // GetSelectedRow returns a row counted from 1, or -1. The check needs a
                    // selected row whose row - 1 is a valid attachment index counted from 0. Row 2
                    // with 2 attachments passes as index 1; row 3 does not.
                    int row = GetSelectedRow(form, "SSCAttMtx");

                    if (row != -1 && row - 1 < supplierScoreCard.Attachments.Count)
                    {
                        supplierScoreCard.Attachments.SetCurrentLine(row - 1);

                        // Only a line with a full path gets a regular click on its column 5 cell;
                        // otherwise the button does nothing.
                        if (!string.IsNullOrEmpty(supplierScoreCard.Attachments.U_FullPath))
                        {
                            var matrix = form.Items.Item("SSCAttMtx").Specific as SAPbouiCOM.Matrix;
                            try
                            {
                                var objectLink = matrix.Columns.Item(5);
                                var cell = objectLink.Cells.Item(row);

                                cell.Click(SAPbouiCOM.BoCellClickType.ct_Regular);
                            }
                            finally
                            {
                                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(matrix);
                            }
                        }
                    }
                }
                finally
                {
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
            else
            if (itemEvent.ItemUID == "attDelBtn")
            {
                SAPbouiCOM.Form form = itemEvent.CurrentForm;
                try
                {
                    // The form stays frozen while the line is removed and the document is written
                    // back, then is unfrozen in finally.
                    form.Freeze(true);
                    ISupplierScoreCard supplierScoreCard = (CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OSSC) as ISupplierScoreCard);
                    supplierScoreCard.LoadFromForm(form);
                    int row = GetSelectedRow(form, "SSCAttMtx");

                    if (row != -1 && row - 1 < supplierScoreCard.Attachments.Count)
                    {
                        supplierScoreCard.Attachments.SetCurrentLine(row - 1);

                        // A line is removed only if its U_Path is not empty, and the form is
                        // refreshed only then.
                        if (!string.IsNullOrEmpty(supplierScoreCard.Attachments.U_Path))
                        {
                            supplierScoreCard.Attachments.DelRowAtPos(row - 1);
                            supplierScoreCard.LoadToForm(form);
                        }
                    }
                    // The form goes into update mode whether or not a row was removed, unless it is
                    // in add mode.
                    if (form.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                        form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                }
                finally
                {
                    form.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
        }

        /// <summary>
        /// Every item press, after the fact, goes to SwitchPanel, which acts only on the tab items.
        /// </summary>
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SwitchPanel(ref itemEvent);
        }

        /// <summary>
        /// On a double click in column "fpathCol", a line with a full path is just written back to
        /// the form. An empty one sets the static SupplierScoreCardForm.IsFileDialogDisplayed flag,
        /// which OnDoubleClickAfter reads. Row - 1 turns the matrix row, counted from 1, into the
        /// attachment line index.
        /// </summary>
        public override void OnDoubleClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "SSCAttMtx" && itemEvent.ColUID == "fpathCol")
            {
                SAPbouiCOM.Form form = itemEvent.CurrentForm;
                try
                {
                    form.Freeze(true);
                    ISupplierScoreCard supplierScoreCard = (CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OSSC) as ISupplierScoreCard);
                    supplierScoreCard.LoadFromForm(form);

                    supplierScoreCard.Attachments.SetCurrentLine(itemEvent.Row - 1);

                    if (!string.IsNullOrEmpty(supplierScoreCard.Attachments.U_FullPath))
                        supplierScoreCard.LoadToForm(form);
                    else
                        SupplierScoreCardForm.IsFileDialogDisplayed = true;
                }
                finally
                {
                    form.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }


        }

        /// <summary>
        /// Picks up the flag set in OnDoubleClickBefore and clears it at once, so it covers one
        /// double click only. Either way the current line is set and the document is written back
        /// to the form.
        /// </summary>
        public override void OnDoubleClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "SSCAttMtx" && itemEvent.ColUID == "fpathCol")
            {
                SAPbouiCOM.Form form = itemEvent.CurrentForm;
                try
                {
                    form.Freeze(true);
                    ISupplierScoreCard supplierScoreCard = (CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OSSC) as ISupplierScoreCard);
                    supplierScoreCard.LoadFromForm(form);
                    // trigger to open directory window
                    if (SupplierScoreCardForm.IsFileDialogDisplayed == true)
                    {
                        SupplierScoreCardForm.IsFileDialogDisplayed = false;
                        supplierScoreCard.Attachments.SetCurrentLine(itemEvent.Row - 1);

                        // If a full path is present by now, U_FullPath is set to empty and then
                        // back to its own value, and the form goes into update mode.
                        if (!string.IsNullOrEmpty(supplierScoreCard.Attachments.U_FullPath))
                        {
                            var suggestedToLoad = supplierScoreCard.Attachments.U_FullPath;
                            supplierScoreCard.Attachments.U_FullPath = "";
                            supplierScoreCard.Attachments.U_FullPath = suggestedToLoad;
                            form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                        }
                    }
                    else
                    {
                        supplierScoreCard.Attachments.SetCurrentLine(itemEvent.Row - 1);
                    }
                    supplierScoreCard.LoadToForm(form);
                }
                finally
                {
                    form.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
        }

        /// <summary>
        /// Maps "tab_0" through "tab_3" to pane levels 1 through 4, freezing the form while the
        /// level changes. Any other item leaves the pane as it is. An exception from any step is
        /// shown on the status bar as a long error message instead of being thrown.
        /// </summary>
        private void SwitchPanel(ref PItemEvent itemEvent)
        {
            try
            {
                // The form is looked up by UID through GetApplication() on every item press,
                // before the tab ID is checked.
                SAPbouiCOM.Form Form = GetApplication().Forms.Item(itemEvent.FormUID);
                if (itemEvent.ItemUID == "tab_0")
                {
                    try
                    {
                        Form.Freeze(true);
                        Form.PaneLevel = 1;
                    }
                    catch (Exception ex)
                    {
                        throw ex;
                    }
                    finally
                    {
                        Form.Freeze(false);
                    }
                }
                if (itemEvent.ItemUID == "tab_1")
                {
                    try
                    {
                        Form.Freeze(true);
                        Form.PaneLevel = 2;
                    }
                    catch (Exception ex)
                    {
                        throw ex;
                    }
                    finally
                    {
                        Form.Freeze(false);
                    }
                }
                if (itemEvent.ItemUID == "tab_2")
                {
                    try
                    {
                        Form.Freeze(true);
                        Form.PaneLevel = 3;
                    }
                    catch (Exception ex)
                    {
                        throw ex;
                    }
                    finally
                    {
                        Form.Freeze(false);
                    }
                }
                if (itemEvent.ItemUID == "tab_3")
                {
                    try
                    {
                        Form.Freeze(true);
                        Form.PaneLevel = 4;
                    }
                    catch (Exception ex)
                    {
                        throw ex;
                    }
                    finally
                    {
                        Form.Freeze(false);
                    }
                }
            }
            catch (Exception ex)
            {
                application.StatusBar.SetText(ex.Message, SAPbouiCOM.BoMessageTime.bmt_Long, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
            }
        }

        /// <summary>
        /// Scans rows 1 to RowCount and returns the first selected row, counted from 1, or -1 when
        /// nothing is selected or the matrix has no rows.
        /// </summary>
        private int GetSelectedRow(SAPbouiCOM.Form form, string matrixUid)
        {
            var matrix = form.Items.Item(matrixUid).Specific as SAPbouiCOM.Matrix;
            int row = -1;

            for (int i = 1; i <= matrix.RowCount; i++)
            {
                if (matrix.IsRowSelected(i))
                {
                    row = i;
                    break;
                }
            }

            return row;
        }
    }
}
