/*
 * Handles SAP Business One UI events for forms of type DORBEFEN_SupplierSC: sizing on load and
 * resize, picking a business partner, filling the KPI detail and summary grids, working the
 * attachment matrix and switching tab panes. Several handlers follow one pattern: create a
 * supplier score card document, copy the form's values into it with LoadFromForm, change it, copy
 * it back with LoadToForm, then release the COM form in a finally block. The isInitResizing field
 * links load and resize, so the first resize after a load skips the notes box. The static
 * SupplierScoreCardForm.IsFileDialogDisplayed flag carries state from the double-click Before
 * handler to the After handler. The detail grid is filled before the summary grid, because the
 * summary totals are summed from the detail grid's rows.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Other.SupplierScoreCard;
using CylaLia.ProcessForce.API.Queries.SupplierScoreCard;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Forms.Custom.SupplierScoreCard;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.IO;
namespace CylaLia.ProcessForce.UI.Events.Custom.SupplierScoreCard
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_SupplierSC")]
    class SupplierScoreCardEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Starts in the initial-resizing state, registers the attachment matrix ID in the
        /// inherited validatingControls list, and builds the resize info from the form's XML
        /// definition.
        /// </summary>
        public SupplierScoreCardEventHandler()
        {
            isInitResizing = true;
            validatingControls = new List<string>();
            validatingControls.Add("SSCAttMtx");
            InitializeFormResizeInfo();
        }

        /// <summary>
        /// Creates the form resizer from the form XML under the working directory. The list of item
        /// resize rules passed with it is empty.
        /// </summary>
        public void InitializeFormResizeInfo()
        {
            List<IItemResizeInfo> resizeItemInfos = new List<IItemResizeInfo>(1);
            formresizer = new FormResizeInfo(Environment.CurrentDirectory + @"\UI\Forms\Custom\SupplierScoreCard\DORBEFEN_SupplierScoreCardForm.xml", resizeItemInfos);
        }

        /// <summary>
        /// Filters events to this form type; events from any other form return false.
        /// </summary>
        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_SupplierSC";
        }

        /// <summary>
        /// Picks the default form size from the form XML, keyed by the DORBEFEN_SupplierSC_ prefix.
        /// If either dimension reads as 0, or reading throws, it falls back to height 490 and width
        /// 750; for example, a height of 600 with a width of 0 still gives 490 by 750. The resizer
        /// takes height first, then width.
        /// </summary>
        public override void OnFormLoadAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                int Height = RectangleResizer.GetDefaultHeight(System.IO.Path.Combine(System.Environment.CurrentDirectory, "UI/Forms/Custom/SupplierScoreCard/DORBEFEN_SupplierScoreCardForm.xml"), "DORBEFEN_SupplierSC_");
                int Width = RectangleResizer.GetDefaultWidth(System.IO.Path.Combine(System.Environment.CurrentDirectory, "UI/Forms/Custom/SupplierScoreCard/DORBEFEN_SupplierScoreCardForm.xml"), "DORBEFEN_SupplierSC_");
                if (Height == 0 || Width == 0)
                {
                    resizer = new RectangleResizer(490, 750);
                }
                else
                {
                    resizer = new RectangleResizer(Height, Width);
                }
            }
            catch
            {
                resizer = new RectangleResizer(490, 750);

            }
            // Re-arms the initial-resizing flag so the first resize after this load leaves
            // NotesTbx as it is.
            isInitResizing = true;
        }

        /// <summary>
        /// Sizes the notes box, then applies the XML-based form resizer. oForm is replaced by the
        /// instance fetched from application.Forms when the type matches, and whichever instance it
        /// holds is released in finally.
        /// </summary>
        public override void OnFormResizeAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            SAPbouiCOM.Form oForm = itemEvent.CurrentForm;
            // NotesTbx is sized only after the action, and only once isInitResizing has been
            // cleared, so the resize that follows a load is skipped.
            if (!itemEvent.BeforeAction && !isInitResizing)
            {
                SAPbouiCOM.Item item = oForm.Items.Item("NotesTbx");
                // NotesTbx follows the form size above minimum values and stays fixed below them.
                // For example, a form height of 700 gives a height of 370, and a width of 1000
                // gives a width of 888. Smaller heights give 272, and smaller widths give 760.
                item.Height = Math.Max(oForm.Height - 330, 272);
                item.Width = Math.Max(oForm.Width - 112, 760);
            }

            try
            {
                // Cleared on every call, so every later resize sizes NotesTbx.
                isInitResizing = false;
                if (itemEvent.FormTypeEx == "DORBEFEN_SupplierSC")
                {
                    oForm = application.Forms.Item(itemEvent.FormUID);
                    try
                    {
                        // The resizer runs only for a visible form, and any exception from it is
                        // swallowed so the form is still released in finally.
                        if (oForm.VisibleEx == true)
                            formresizer.Resize(ref oForm);
                    }
                    catch { }
                }

            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(oForm);
            }
        }

        /// <summary>
        /// Handles a choice made from a choose-from-list. Any exception is reported through
        /// ExceptionHandler with an error window rather than propagating out of the handler.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {

            try
            {
                var chooseEvenet = itemEvent.CFL_Event;


                if (chooseEvenet.SelectedObjects != null)
                {
                    // Only the CFL_BpNamDs list is handled, and only when at least one row was
                    // chosen; other lists and empty selections do nothing.
                    if (chooseEvenet.SelectedObjects.Rows.Count > 0 && chooseEvenet.ChooseFromListUID == "CFL_BpNamDs")
                    {
                        var oForm = itemEvent.CurrentForm;
                        var ssc = UdoFactoryClass.CreateDocument("", ObjectTypes.SupplierScoreCard) as ISupplierScoreCard;
                        (ssc as UIUDOBean).LoadFromForm(oForm);
                        // In Find mode the chosen values are not written, so the form keeps what
                        // it already holds when the document is loaded back.
                        if (oForm.Mode != SAPbouiCOM.BoFormMode.fm_FIND_MODE)
                        {
                            // Only the first selected row, index 0, is used when several are
                            // chosen.
                            ssc.U_BpCode = (chooseEvenet.SelectedObjects.GetValue("CardCode", 0)).ToString();
                            ssc.DS_BpName = (chooseEvenet.SelectedObjects.GetValue("CardName", 0)).ToString();
                        }

                        (ssc as UIUDOBean).LoadToForm(oForm);
                        // Add mode is kept; any other mode becomes Update so the new partner
                        // counts as a change.
                        if (oForm.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                        {
                            oForm.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                        }

                        // Both grids are recomputed from the partner code now in bpcEdt, and this
                        // happens in Find mode too.
                        ExecuteSummaryAndDetailsQueries(oForm);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterError(ex.Message, errorDisplayWindow: true, ex: ex);
            }

        }

        public static void ExecuteSummaryAndDetailsQueries(SAPbouiCOM.Form oForm)
        {
            Grid oGrid = null, oDetailsGrid = null;
            EditText edt = null;
            DataTable dataTable = null;
            CommonSetting oSettings = null;
            try
            {
                // Freezing stops the form repainting while both grids are rebuilt; finally always
                // unfreezes it, even when a query throws.
                oForm.Freeze(true);
                oGrid = (Grid)oForm.Items.Item("SSCsmM").Specific;
                oDetailsGrid = (Grid)oForm.Items.Item("SSCdtM").Specific;
                edt = (EditText)oForm.Items.Item("bpcEdt").Specific;
                string bpCode = edt.Value.ToString();

                SupplierScoreCardQueries q = new SupplierScoreCardQueries();
                var ssc = UdoFactoryClass.CreateDocument("", ObjectTypes.SupplierScoreCard) as ISupplierScoreCard;
                (ssc as UIUDOBean).LoadFromForm(oForm, true);
                double DeliveryComplianceKpiCurrentMonth = 0;
                double FirstQualityControlAcceptKpiCurrentMonth = 0;
                double ReturnRatioKpiCurrentMonth = 0;
                double OnTimeKpiCurrentMonth = 0;
                double EarlyKpiCurrentMonth = 0;
                double LateKpiCurrentMonth = 0;
                double QuantityUnderOrEqualKpiCurrentMonth = 0;
                double QuantityUnderKpiCurrentMonth = 0;
                double QuantityOverKpiCurrentMonth = 0;

                int earlyPenaltyDays = ssc.U_NoOfDaysEarly;
                int latePenaltyDays = ssc.U_NoOfDaysLate;
                // The under and over quantity settings are percentages turned into fractions, so 5
                // becomes 0.05 and 12 becomes 0.12.
                double quantityUnderFactor = (double)ssc.U_QuantityUnder / 100;
                double quantityOverFactor = (double)ssc.U_QuantityOver / 100;

                // Reads the nine KPI weights from the configuration table. Values are taken from
                // the recordset's current row without moving it, so one row of settings is used.
                QueryManager queryManager = new QueryManager();
                queryManager.SimpleTableName = "@DORBEFEN_CONFIG";
                queryManager.SetSimpleResultFields("U_SSCCmpl", "U_SSCFQCT", "U_SSCRet", "U_SSCOnTime", "U_SSCEarly", "U_SSCLate", "U_SSCEqQt", "U_SSCUdQt", "U_SSCOvQt");
                using (CTRecordset resultSet = queryManager.ExecuteSimpleParameters(""))
                {
                    DeliveryComplianceKpiCurrentMonth = (double)resultSet.Fields.Item("U_SSCCmpl").Value;
                    FirstQualityControlAcceptKpiCurrentMonth = (double)resultSet.Fields.Item("U_SSCFQCT").Value;
                    ReturnRatioKpiCurrentMonth = (double)resultSet.Fields.Item("U_SSCRet").Value;

                    OnTimeKpiCurrentMonth = (double)resultSet.Fields.Item("U_SSCOnTime").Value;
                    EarlyKpiCurrentMonth = (double)resultSet.Fields.Item("U_SSCEarly").Value;
                    LateKpiCurrentMonth = (double)resultSet.Fields.Item("U_SSCLate").Value;

                    QuantityUnderOrEqualKpiCurrentMonth = (double)resultSet.Fields.Item("U_SSCEqQt").Value;
                    QuantityUnderKpiCurrentMonth = (double)resultSet.Fields.Item("U_SSCUdQt").Value;
                    QuantityOverKpiCurrentMonth = (double)resultSet.Fields.Item("U_SSCOvQt").Value;
                }
                // The detail query receives the partner code, all nine weights, the early and late
                // day limits and the two quantity fractions. The sums below rely on the rows and
                // columns it returns.
                string sqlDetailsString = q.GetSSCDetailsQueryString(bpCode, DeliveryComplianceKpiCurrentMonth, FirstQualityControlAcceptKpiCurrentMonth,
                    ReturnRatioKpiCurrentMonth, OnTimeKpiCurrentMonth, EarlyKpiCurrentMonth, LateKpiCurrentMonth,
                    QuantityUnderOrEqualKpiCurrentMonth, QuantityUnderKpiCurrentMonth, QuantityOverKpiCurrentMonth,
                    earlyPenaltyDays, latePenaltyDays, quantityUnderFactor, quantityOverFactor);
                oDetailsGrid.DataTable.ExecuteQuery(sqlDetailsString);

                oSettings = oDetailsGrid.CommonSetting;

                // Rows 1, 5 and 9 of the detail grid get the same back colour, and the settings
                // object is released right after use.
                oSettings.SetRowBackColor(1, 176224230);
                oSettings.SetRowBackColor(5, 176224230);
                oSettings.SetRowBackColor(9, 176224230);
                System.Runtime.InteropServices.Marshal.ReleaseComObject(oSettings);

                // The nine columns are titled in a fixed order: the score name, then a value and
                // weighted value pair for month to date, previous month, year to date and previous
                // year. Their unique IDs are captured so the data table can be read by column ID.
                oDetailsGrid.Columns.Item(0).TitleObject.Caption = "Score Card";
                var p1 = oDetailsGrid.Columns.Item(0).UniqueID;
                oDetailsGrid.Columns.Item(1).TitleObject.Caption = "Month to Date";
                var cl1 = oDetailsGrid.Columns.Item(1).UniqueID;
                oDetailsGrid.Columns.Item(2).TitleObject.Caption = "Weighted Value";
                var cl2 = oDetailsGrid.Columns.Item(2).UniqueID;
                oDetailsGrid.Columns.Item(3).TitleObject.Caption = "Previous Month";
                var cl3 = oDetailsGrid.Columns.Item(3).UniqueID;
                oDetailsGrid.Columns.Item(4).TitleObject.Caption = "Weighted Value";
                var cl4 = oDetailsGrid.Columns.Item(4).UniqueID;
                oDetailsGrid.Columns.Item(5).TitleObject.Caption = "Year to Date";
                var cl5 = oDetailsGrid.Columns.Item(5).UniqueID;
                oDetailsGrid.Columns.Item(6).TitleObject.Caption = "Weighted Value";
                var cl6 = oDetailsGrid.Columns.Item(6).UniqueID;
                oDetailsGrid.Columns.Item(7).TitleObject.Caption = "Previous Year";
                var cl7 = oDetailsGrid.Columns.Item(7).UniqueID;
                oDetailsGrid.Columns.Item(8).TitleObject.Caption = "Weighted Value";
                var cl8 = oDetailsGrid.Columns.Item(8).UniqueID;

                // Weights are summed per group of three and then overall. For example, weights of
                // 10, 15 and 5 in every group give group sums of 30 each and a kpiTotal of 90.
                double complianceKpiSum = DeliveryComplianceKpiCurrentMonth + FirstQualityControlAcceptKpiCurrentMonth + ReturnRatioKpiCurrentMonth;
                double deliveryKpiSum = OnTimeKpiCurrentMonth + EarlyKpiCurrentMonth + LateKpiCurrentMonth;
                double quantityKpiSum = QuantityUnderOrEqualKpiCurrentMonth + QuantityUnderKpiCurrentMonth + QuantityOverKpiCurrentMonth;
                double kpiTotal = complianceKpiSum + deliveryKpiSum + quantityKpiSum;
                dataTable = oDetailsGrid.DataTable;

                // Each period total sums the weighted value column over data table rows 1 to 3, 5
                // to 7 and 9 to 11, counted from 0. Rows 0, 4 and 8 are left out of every sum, so
                // the detail query needs at least 12 rows in this layout. For example, weighted
                // values 8, 9 and 7 in rows 1 to 3 give a monthCompliance of 24.
                double monthCompliance = dataTable.GetValue(cl2, 1) + dataTable.GetValue(cl2, 2) + dataTable.GetValue(cl2, 3);
                double monthDelivery = dataTable.GetValue(cl2, 5) + dataTable.GetValue(cl2, 6) + dataTable.GetValue(cl2, 7);
                double monthQuantity = dataTable.GetValue(cl2, 9) + dataTable.GetValue(cl2, 10) + dataTable.GetValue(cl2, 11);
                double monthTotal = monthCompliance + monthDelivery + monthQuantity;

                double previousMonthCompliance = dataTable.GetValue(cl4, 1) + dataTable.GetValue(cl4, 2) + dataTable.GetValue(cl4, 3);
                double previousMonthDelivery = dataTable.GetValue(cl4, 5) + dataTable.GetValue(cl4, 6) + dataTable.GetValue(cl4, 7);
                double previousMonthQuantity = dataTable.GetValue(cl4, 9) + dataTable.GetValue(cl4, 10) + dataTable.GetValue(cl4, 11);
                double previousMonthTotal = previousMonthCompliance + previousMonthDelivery + previousMonthQuantity;

                // Year to date (cl6) and previous year (cl8) totals use the same row layout as the
                // month totals.
                double yearCompliance = dataTable.GetValue(cl6, 1) + dataTable.GetValue(cl6, 2) + dataTable.GetValue(cl6, 3);
                double yearDelivery = dataTable.GetValue(cl6, 5) + dataTable.GetValue(cl6, 6) + dataTable.GetValue(cl6, 7);
                double yearQuantity = dataTable.GetValue(cl6, 9) + dataTable.GetValue(cl6, 10) + dataTable.GetValue(cl6, 11);
                double yearTotal = yearCompliance + yearDelivery + yearQuantity;

                double previousYearCompliance = dataTable.GetValue(cl8, 1) + dataTable.GetValue(cl8, 2) + dataTable.GetValue(cl8, 3);
                double previousYearDelivery = dataTable.GetValue(cl8, 5) + dataTable.GetValue(cl8, 6) + dataTable.GetValue(cl8, 7);
                double previousYearQuantity = dataTable.GetValue(cl8, 9) + dataTable.GetValue(cl8, 10) + dataTable.GetValue(cl8, 11);
                double previousYearTotal = previousYearCompliance + previousYearDelivery + previousYearQuantity;

                // The summary query receives the overall totals first. It then receives the
                // compliance, delivery and quantity groups, each as the weight sum followed by the
                // month, previous month, year and previous year values.
                string sqlSummaryString = q.GetSSCSummaryQueryString(kpiTotal, monthTotal, previousMonthTotal, yearTotal, previousYearTotal,
                    complianceKpiSum, monthCompliance, previousMonthCompliance, yearCompliance, previousYearCompliance,
                    deliveryKpiSum, monthDelivery, previousMonthDelivery, yearDelivery, previousYearDelivery,
                    quantityKpiSum, monthQuantity, previousMonthQuantity, yearQuantity, previousYearQuantity
                     );
                oGrid.DataTable.ExecuteQuery(sqlSummaryString);

                oSettings = oGrid.CommonSetting;
                // Only row 1 of the summary grid is coloured.
                oSettings.SetRowBackColor(1, 176224230);
                System.Runtime.InteropServices.Marshal.ReleaseComObject(oSettings);

                // Columns are resized after the data and captions are in place, so the widths fit
                // the loaded values.
                oDetailsGrid.AutoResizeColumns();
                oGrid.AutoResizeColumns();
            }
            finally
            {
                oForm.Freeze(false);
                // Releases the settings, edit text, grids and data table references whether or not
                // the queries succeeded.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(new object[] { oSettings, edt, oDetailsGrid, oGrid, dataTable });
            }

        }

        /// <summary>
        /// Handles the three attachment buttons before the press is processed: browse, display and
        /// delete. Each one loads the document from the form to read the attachment lines and
        /// releases the form in finally.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "attBrwBtn")
            {
                SAPbouiCOM.Form oForm = itemEvent.CurrentForm;

                try
                {
                    // The document is loaded here only to count the attachment lines.
                    var ssc = UdoFactoryClass.CreateDocument("", ObjectTypes.SupplierScoreCard) as ISupplierScoreCard;
                    (ssc as UIUDOBean).LoadFromForm(oForm);
                    Matrix oMatrix = oForm.Items.Item("SSCAttMtx").Specific as SAPbouiCOM.Matrix;

                    try
                    {
                        // Attachments.Count + 1 is used as a 1-based matrix row, which targets the
                        // empty trailing row. The double-click on column 5 is then handled by the
                        // double-click handlers for the path column.
                        oMatrix.SetCellFocus(ssc.Attachments.Count + 1, 5);
                        oMatrix.Columns.Item(5).Cells.Item(ssc.Attachments.Count + 1).Click(BoCellClickType.ct_Double);
                    }
                    finally
                    {
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(oMatrix);
                    }
                }
                finally
                {
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(oForm);
                }
            }
            else if (itemEvent.ItemUID == "attDspBtn")
            {
                SAPbouiCOM.Form oForm = itemEvent.CurrentForm;
                try
                {
                    var ssc = UdoFactoryClass.CreateDocument("", ObjectTypes.SupplierScoreCard) as ISupplierScoreCard;
                    (ssc as UIUDOBean).LoadFromForm(oForm);
                    int selectedRow = GetSelectedRow(oForm, "SSCAttMtx");
                    if (selectedRow != -1 && selectedRow - 1 < ssc.Attachments.Count)
                    {
                        ssc.Attachments.SetCurrentLine(selectedRow - 1);
                        // Only a line that already holds a full path is acted on; its cell in
                        // column 5 then gets a single click.
                        if (!string.IsNullOrEmpty(ssc.Attachments.U_FullPath))
                        {
                            Matrix oMatrix = oForm.Items.Item("SSCAttMtx").Specific as SAPbouiCOM.Matrix;
                            try
                            {
                                oMatrix.Columns.Item(5).Cells.Item(selectedRow).Click();
                            }
                            finally
                            {
                                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(oMatrix);
                            }
                        }
                    }
                }
                finally
                {
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(oForm);
                }
            }
            else if (itemEvent.ItemUID == "attDelBtn")
            {
                SAPbouiCOM.Form oForm = itemEvent.CurrentForm;
                try
                {
                    // The form is frozen so that deleting the line and reloading the matrix shows
                    // as one update.
                    oForm.Freeze(true);
                    var ssc = UdoFactoryClass.CreateDocument("", ObjectTypes.SupplierScoreCard) as ISupplierScoreCard;
                    (ssc as UIUDOBean).LoadFromForm(oForm);
                    int selectedRow = GetSelectedRow(oForm, "SSCAttMtx");
                    if (selectedRow != -1 && selectedRow - 1 < ssc.Attachments.Count)
                    {
                        ssc.Attachments.SetCurrentLine(selectedRow - 1);
                        // This check uses U_Path, while the display button checks U_FullPath; a
                        // line with no U_Path is not deleted.
                        if (!string.IsNullOrEmpty(ssc.Attachments.U_Path))
                        {
                            // The line is removed from the document, and the whole document is
                            // written back to the form, which rebuilds the matrix without it.
                            ssc.Attachments.DelRowAtPos(selectedRow - 1);
                            (ssc as UIUDOBean).LoadToForm(oForm);
                        }
                    }

                    // Update mode is set even when nothing was deleted, unless the form is in add mode.
                    if (oForm.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                        oForm.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                }
                finally
                {
                    oForm.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(oForm);
                }

            }

        }
        /// <summary>
        /// Every pressed item is passed to SwitchPanel after the press, and only the four tab IDs
        /// change anything.
        /// </summary>
        public override void OnItemPressedAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            SwitchPanel(ref itemEvent);
        }

        /// <summary>
        /// Runs before a double-click on the fpathCol column of the attachment matrix and decides
        /// whether the After handler should treat the click as a file pick.
        /// </summary>
        public override void OnDoubleClickBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "SSCAttMtx" && itemEvent.ColUID == "fpathCol")
            {
                SAPbouiCOM.Form oForm = itemEvent.CurrentForm;
                try
                {
                    oForm.Freeze(true);
                    var ssc = UdoFactoryClass.CreateDocument("", ObjectTypes.SupplierScoreCard) as ISupplierScoreCard;
                    (ssc as UIUDOBean).LoadFromForm(oForm);
                    ssc.Attachments.SetCurrentLine(itemEvent.Row - 1);
                    if (!string.IsNullOrEmpty(ssc.Attachments.U_FullPath))
                    {
                        (ssc as UIUDOBean).LoadToForm(oForm);
                        // Returning here still runs finally, so the form is unfrozen and released,
                        // and IsFileDialogDisplayed keeps whatever value it had.
                        return;
                    }

                    // A line with no full path sets the static flag that OnDoubleClickAfter reads
                    // and clears.
                    SupplierScoreCardForm.IsFileDialogDisplayed = true;
                }
                finally
                {
                    oForm.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(oForm);
                }
            }
        }

        /// <summary>
        /// Runs after the same double-click. When the Before handler set the flag, the flag is
        /// cleared first, so it applies to one double-click only. The clicked line is then checked
        /// for a full path; otherwise the line is just selected before the document is written
        /// back.
        /// </summary>
        public override void OnDoubleClickAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "SSCAttMtx" && itemEvent.ColUID == "fpathCol")
            {
                SAPbouiCOM.Form oForm = itemEvent.CurrentForm;
                try
                {
                    oForm.Freeze(true);
                    var ssc = UdoFactoryClass.CreateDocument("", ObjectTypes.SupplierScoreCard) as ISupplierScoreCard;
                    (ssc as UIUDOBean).LoadFromForm(oForm);
                    if (SupplierScoreCardForm.IsFileDialogDisplayed)
                    {
                        SupplierScoreCardForm.IsFileDialogDisplayed = false;
                        ssc.Attachments.SetCurrentLine(itemEvent.Row - 1);
                        if (!string.IsNullOrEmpty(ssc.Attachments.U_FullPath))
                        {
                            // The path is cleared and then written back with the same value, so
                            // the field gets a new assignment before the form is marked as
                            // updated.
                            string uFullPath = ssc.Attachments.U_FullPath;
                            ssc.Attachments.U_FullPath = "";
                            ssc.Attachments.U_FullPath = uFullPath;
                            oForm.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                        }
                    }
                    else
                        ssc.Attachments.SetCurrentLine(itemEvent.Row - 1);
                    (ssc as UIUDOBean).LoadToForm(oForm);
                }
                finally
                {
                    oForm.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(oForm);
                }
            }
        }

        /// <summary>
        /// Maps tab_0 through tab_3 to pane levels 1 through 4; for example, tab_2 shows pane 3.
        /// The form is frozen while the level changes. Errors are rethrown to the outer catch and
        /// shown in the status bar, so a failed switch does not leave the handler. Other item IDs
        /// leave the pane unchanged.
        /// </summary>
        private void SwitchPanel(ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                SAPbouiCOM.Form oForm = base.GetApplication().Forms.Item(itemEvent.FormUID);
                if (itemEvent.ItemUID == "tab_0")
                {
                    try
                    {
                        oForm.Freeze(true);
                        oForm.PaneLevel = 1;
                    }
                    catch (Exception ex)
                    {
                        throw ex;
                    }
                    finally
                    {
                        oForm.Freeze(false);
                    }
                }

                else if (itemEvent.ItemUID == "tab_1")
                {
                    try
                    {
                        oForm.Freeze(true);
                        oForm.PaneLevel = 2;
                    }
                    catch (Exception ex)
                    {
                        throw ex;
                    }
                    finally
                    {
                        oForm.Freeze(false);
                    }
                }

                else if (itemEvent.ItemUID == "tab_2")
                {
                    try
                    {
                        oForm.Freeze(true);
                        oForm.PaneLevel = 3;
                    }
                    catch (Exception ex)
                    {
                        throw ex;
                    }
                    finally
                    {
                        oForm.Freeze(false);
                    }

                }
                else if (itemEvent.ItemUID == "tab_3")
                {
                    try
                    {
                        oForm.Freeze(true);
                        oForm.PaneLevel = 4;
                    }
                    catch (Exception ex)
                    {
                        throw ex;
                    }
                    finally
                    {
                        oForm.Freeze(false);
                    }
                }
            }
            catch (Exception ex)
            {
                application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Long, BoStatusBarMessageType.smt_Error);
            }

        }

        /// <summary>
        /// Scans the matrix from row 1 and returns the first selected row, 1-based. It returns -1
        /// when no row is selected or the matrix is empty; with rows 2 and 4 selected, it returns
        /// 2.
        /// </summary>
        private int GetSelectedRow(SAPbouiCOM.Form form, string matrixUid)
        {
            var oMatrix = form.Items.Item(matrixUid).Specific as SAPbouiCOM.Matrix;
            int selectedRow = -1;
            for (int i = 1; i <= oMatrix.RowCount; i++)
            {
                if (oMatrix.IsRowSelected(i))
                {
                    selectedRow = i;
                    break;
                }
            }
            return selectedRow;
        }
    }
}
