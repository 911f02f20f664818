/*
 * Loads, checks and saves time and quantity registrations for one manufacturing order on an SAP
 * Business One UI form. LoadDataToForm resolves the order, operation and resource the user typed,
 * and opens a picker when one of them is "*" or blank. It then queries the matching registrations,
 * fills the QtyTable data table and the qtyMtx matrix, and sets the header quantity.
 * RecalculateTotalQuantity derives the total from that header quantity. ValidateQuantity and
 * IsEmptyReasonsForSetLines check the entries, and SaveData writes one record for the header
 * quantity plus one per reason-coded row. The methods share state through the form's user data
 * sources (DocNum, OprCode, RscCode, RscLineNum, Type, QuantityH, TlQt, EmpID) and the static
 * DataSelectorForm settings, and release most of the COM objects they fetch.
 */
namespace CylaLia.ProcessForce.UI.Forms.Custom.ManufacturingTimeQuantityRegistration
{
    using CylaLia.Core.DI.Database;
    using CylaLia.Core.Translations;
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.API.Core.Factory;
    using CylaLia.ProcessForce.API.Documents.Production_Planing.Manufacturing_Order.TimeQuantityRegistration;
    using static CylaLia.ProcessForce.API.Queries.Query;
    using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
    using SAPbouiCOM;
    using System;
    using System.Globalization;

    partial class ManufacturingTimeQuantityRegistrationTools
    {
        /// <summary>
        /// Picker query listing each manufacturing order that has at least one OTQY registration,
        /// as DocEntry, DocNum and description, ordered by DocNum; its three columns line up with
        /// the three GridVisibles and GridCaptions entries set in PrepareManufacturingOrdersCFL.
        /// </summary>
        public static readonly string MorQuery = "SELECT DISTINCT T2.\"DocEntry\", T2.\"DocNum\", T2.\"U_Description\" FROM \"@DORBEFEN_OTQY\" T1 INNER JOIN \"@DORBEFEN_OMOR\" T2 on T1.\"U_BaseEntry\" = T2.\"DocEntry\" ORDER BY T2.\"DocNum\"";
        /// <summary>
        /// Picker query for the distinct operation codes on order lines that carry registrations;
        /// {0} takes the order's DocEntry as a bare number.
        /// </summary>
        public static readonly string OprQuery = "SELECT DISTINCT T2.\"U_OprCode\" FROM \"@DORBEFEN_OTQY\" T1 INNER JOIN \"@DORBEFEN_MOR16\" T2 on T1.\"U_BaseEntry\" = T2.\"DocEntry\" AND T1.\"U_BaseLine\" = T2.\"U_LineNum\" WHERE T2.\"DocEntry\" = {0}";
        /// <summary>
        /// Like OprQuery but returns resource codes for one operation; {1} sits inside single
        /// quotes, so the caller must double any quote in the operation code first.
        /// </summary>
        public static readonly string RscQuery = "SELECT DISTINCT T2.\"U_RscCode\" FROM \"@DORBEFEN_OTQY\" T1 INNER JOIN \"@DORBEFEN_MOR16\" T2 on T1.\"U_BaseEntry\" = T2.\"DocEntry\" AND T1.\"U_BaseLine\" = T2.\"U_LineNum\" WHERE T2.\"DocEntry\" = {0} AND T2.\"U_OprCode\" = '{1}'";

        public static bool RefreshFind { get; internal set; }

        /// <summary>
        /// Fills the quantity matrix and header fields from stored registrations and returns true
        /// only when the query produced at least one row. In add mode it may instead open a picker
        /// and return false, so the caller must rerun it once a value has been chosen.
        /// </summary>
        internal static bool LoadDataToForm(SAPbouiCOM.Form form)
        {
            bool result = false;
            try
            {
                int RowCount = 0;

                // Redraw stays off for all matrix and data source updates; the outer finally turns
                // it back on on every return path, including the early picker returns.
                form.Freeze(true);

                SAPbouiCOM.Items FormItems = form.Items;
                Item MatrixItem = FormItems.Item("qtyMtx");
                Matrix distributionMatrix = MatrixItem.Specific as Matrix;

                DataSource dataSources = form.DataSources;
                UserDataSources udds = dataSources.UserDataSources;
                DataTables dataTables = dataSources.DataTables;
                DataTable distributionTable = dataTables.Item("QtyTable");
                DataRows distributionTableRows = distributionTable.Rows;

                var DocNum = udds.Item("DocNum");
                var OprCode = udds.Item("OprCode");
                var RscCode = udds.Item("RscCode");
                var RscLineNum = udds.Item("RscLineNum");
                var Type = udds.Item("Type");
                var QuantityH = udds.Item("QuantityH");

                // The document object is used only as a carrier for form values: LoadFromForm
                // reads the current header into it, and U_BaseEntry and U_BaseLine on it drive the
                // rest of the method.
                var head = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.TimeQuantityRegistration) as ITimeQuantityRegistration;

                head.LoadFromForm(form);

                // Only in add mode are the typed entry fields copied into the user data sources
                // and resolved; in other modes the base entry comes straight from LoadFromForm.
                if (form.Mode == BoFormMode.fm_ADD_MODE)
                {
                    var BaseEntryI = 0;
                    DocNum.Value = (form.Items.Item("tbxOrder").Specific as EditText).Value;
                    OprCode.Value = (form.Items.Item("tbxopr").Specific as EditText).Value;
                    RscCode.Value = (form.Items.Item("tbxrsc").Specific as EditText).Value;
                    Type.Value = (form.Items.Item("tbxTimeT").Specific as ComboBox).Value;

                    if (!string.IsNullOrWhiteSpace(DocNum.Value))
                    {
                        // A literal "*" as the order number opens the full order picker, but only
                        // when itemEvent is set; otherwise the "*" is looked up as a DocNum like
                        // any other value.
                        if (DocNum.Value.Equals("*", StringComparison.InvariantCultureIgnoreCase) && itemEvent != null)
                        {
                            PrepareManufacturingOrdersCFL(form.UniqueID);
                            DataSelectorForm.OpenForm("ALL_MOR_CFL", itemEvent, true);
                            // COM objects are released by hand before each early return, because
                            // the outer finally only unfreezes the form and the inner finally is
                            // not reached yet.
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(QuantityH, Type, RscCode, OprCode, DocNum, distributionTableRows, distributionTable, dataTables, udds, dataSources, distributionMatrix, MatrixItem, FormItems);
                            return false;
                        }
                        else
                            BaseEntryI = QueryManager.ExecuteSimpleQuery<int>(string.Empty, "@DORBEFEN_OMOR", "DocEntry", "DocNum", DocNum.Value);

                        // A blank or "*" operation opens the operation picker for the resolved
                        // order. When itemEvent is null the method carries on, and the blank value
                        // simply adds no operation filter later.
                        if (string.IsNullOrWhiteSpace(OprCode.Value) || OprCode.Value.Equals("*", StringComparison.InvariantCultureIgnoreCase))
                        {
                            if (itemEvent != null)
                            {
                                PrepareOperationsCFL(form.UniqueID, BaseEntryI);
                                DataSelectorForm.OpenForm("MOR_OPR_CFL", itemEvent, true);
                                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(QuantityH, Type, RscCode, OprCode, DocNum, distributionTableRows, distributionTable, dataTables, udds, dataSources, distributionMatrix, MatrixItem, FormItems);
                                return false;
                            }
                        }

                        // Same pattern for the resource, with the picker limited to the chosen
                        // operation code.
                        if (string.IsNullOrWhiteSpace(RscCode.Value) || RscCode.Value.Equals("*", StringComparison.InvariantCultureIgnoreCase))
                        {
                            if (itemEvent != null)
                            {
                                PrepareResourcesCFL(form.UniqueID, BaseEntryI, OprCode.Value);
                                DataSelectorForm.OpenForm("MOR_OPR_RSC_CFL", itemEvent, true);
                                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(QuantityH, Type, RscCode, OprCode, DocNum, distributionTableRows, distributionTable, dataTables, udds, dataSources, distributionMatrix, MatrixItem, FormItems);
                                return false;
                            }
                        }
                    }

                    // BaseEntryI stays 0 when no order number was typed, which the check below
                    // turns into a false return.
                    head.U_BaseEntry = BaseEntryI;

                    // Writes the resolved base entry back to the form so the header shows the
                    // order that was found.
                    head.LoadToForm(form);
                }

                // Without a positive DocEntry there is nothing to query, so the method stops with
                // false.
                if (head.U_BaseEntry <= 0)
                {
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(QuantityH, Type, RscCode, OprCode, DocNum, distributionTableRows, distributionTable, dataTables, udds, dataSources, distributionMatrix, MatrixItem, FormItems);
                    return false;
                }

                // The lookup runs the other way from the one in add mode: it fetches DocNum for
                // the stored DocEntry, so the DocNum field shows the order number rather than the
                // internal key.
                var baseEntry = QueryManager.ExecuteSimpleQuery<int>(
                    string.Empty,
                    "@DORBEFEN_OMOR",
                    "DocNum",
                    "DocEntry",
                    head.U_BaseEntry
                    );

                DocNum.Value = baseEntry.ToString();

                var total = 0.0;

                try
                {
                    var rscLineNumInt = 0;
                    // A missing or non-numeric RscLineNum gives 0, which both triggers the lookup
                    // below and drops the base line filter.
                    int.TryParse(RscLineNum.Value, out rscLineNumInt);
                    // When no resource line is set but the header has a base line, the operation
                    // and resource codes are taken from that line. This happens only if the lookup
                    // returns exactly one record; with zero or several records the current values
                    // are kept.
                    if (rscLineNumInt == 0 && head.U_BaseLine > 0)
                    {
                        using (var rs = TechnologyQueries.GetOperationAndResourceCodes(string.Empty, head.U_BaseEntry, head.U_BaseLine))
                        {
                            if (rs.RecordCount == 1)
                            {
                                OprCode.Value = rs.Fields.Item("U_OprCode").Value.ToString();
                                RscCode.Value = rs.Fields.Item("U_RscCode").Value.ToString();
                            }
                        }
                    }

                    // Doubling single quotes keeps each value valid inside the N'...' literals
                    // built below; a null value stays null and counts as "no filter".
                    var OprSearch = OprCode.Value?.Replace("'", "''");
                    var RscSearch = RscCode.Value?.Replace("'", "''");
                    var TypSearch = Type.Value?.Replace("'", "''");

                    var rscLineNum = rscLineNumInt > 0 ?
                        $" and t0.\"U_BaseLine\"={rscLineNumInt.ToString()}" : "";

                    var oprCode = string.IsNullOrWhiteSpace(OprSearch) ? "" :
                        $" and t1.\"U_OprCode\"=N'{OprSearch}'";

                    var rscCode = string.IsNullOrWhiteSpace(RscSearch) ? "" :
                        $" and t1.\"U_RscCode\"=N'{RscSearch}'";

                    var typCode = string.IsNullOrWhiteSpace(TypSearch) ? "" :
                        $" and t0.\"U_Type\"=N'{TypSearch}'";

                    // Both reason-name tables are left-joined on the same reason code, and the
                    // loop picks one name by reason type. The employee join is a left join, so
                    // registrations without an employee are still returned.
                    string normalFormat = // Only \n and not \r\n!

                        "select\n" +
                            "t0.\"U_Quantity\" \"U_Quantity\", t0.\"U_BaseLine\", t2.\"U_OprSequence\", t0.\"U_ReasonCode\", t0.\"U_ReasonType\", t0.\"U_Type\", t1.\"U_OprCode\", t1.\"U_RscCode\", t3.\"Name\" \"RwReasonName\", t4.\"Name\" \"ScReasonName\", CAST(t0.\"U_Remarks\" AS NVARCHAR(500)) \"U_Remarks\", t5.\"firstName\", t5.\"lastName\", t5.\"empID\"\n" +
                        "FROM \"@DORBEFEN_OTQY\" t0\n" +
                        "inner join \"@DORBEFEN_MOR16\" t1 on t0.\"U_BaseEntry\"=t1.\"DocEntry\" and t0.\"U_BaseLine\"=t1.\"U_LineNum\"\n" +
                        "inner join \"@DORBEFEN_MOR12\" t2 on t2.\"U_OprCode\"=t1.\"U_OprCode\" and t2.\"U_RtgOprCode\"=t1.\"U_RtgOprCode\" and t2.\"DocEntry\"=t1.\"DocEntry\"\n" +
                        "left join \"@DORBEFEN_ORWRS\" t3 on t3.\"Code\" = t0.\"U_ReasonCode\"\n" +
                        "left join \"@DORBEFEN_OSCRS\" t4 on t4.\"Code\" = t0.\"U_ReasonCode\"\n" +
                        "left join \"OHEM\" t5 on t5.\"empID\" = t0.\"U_EmpID\"\n" +
                        $"where t0.\"U_BaseEntry\"={head.U_BaseEntry} /*and t0.\"U_Quantity\" > 0*/{typCode}{rscLineNum}{oprCode}{rscCode}\n" +
                        $"order by t0.\"U_ReasonType\", t0.\"U_Type\"";


                    using (var recordSet = QueryManager.CreateSAPRecordset(string.Empty))
                    {
                        recordSet.DoQuery(normalFormat);
                        // RowCount both sizes the loop and becomes the method's result.
                        RowCount = recordSet.RecordCount;
                        // Clearing first means a reload replaces the matrix contents instead of
                        // appending to them.
                        distributionTableRows.Clear();
                        for (int index = 1; index <= RowCount; index++)
                        {
                            string reasonCode = recordSet.Fields.Item(@"U_ReasonCode").Value;
                            string reasonType = recordSet.Fields.Item(@"U_ReasonType").Value;
                            // The name comes from the RW lookup only when the reason type is
                            // exactly "RW"; any other type, including an empty one, uses the
                            // ScReasonName column.
                            string reasonName = reasonType == "RW" ? recordSet.Fields.Item("RwReasonName").Value : recordSet.Fields.Item("ScReasonName").Value;
                            string remarks = recordSet.Fields.Item(@"U_Remarks").Value;
                            string oprCodeL = recordSet.Fields.Item(@"U_OprCode").Value;
                            string rscCodeL = recordSet.Fields.Item(@"U_RscCode").Value;
                            int seq = recordSet.Fields.Item(@"U_OprSequence").Value;
                            string tyType = recordSet.Fields.Item(@"U_Type").Value;
                            double quantity = recordSet.Fields.Item(@"U_Quantity").Value;
                            // Name is built as "first last"; the employee ID column is read as an
                            // int.
                            string empName = string.Format("{0} {1}", recordSet.Fields.Item("firstName").Value, recordSet.Fields.Item("lastName").Value);
                            int empID = recordSet.Fields.Item("empID").Value;

                            // Add(1) appends one row, so the new row is always at Count - 1;
                            // RowNumDA stores the 1-based row number shown to the user.
                            distributionTableRows.Add(1);

                            var rowIndex = distributionTableRows.Count - 1;

                            distributionTable.SetValue(@"RowNumDA", rowIndex, rowIndex + 1);
                            distributionTable.SetValue(@"RsnTypeL", rowIndex, reasonType);
                            distributionTable.SetValue(@"RsnCodeL", rowIndex, reasonCode);
                            distributionTable.SetValue(@"RsnNameL", rowIndex, reasonName);
                            distributionTable.SetValue(@"QuantityL", rowIndex, quantity);
                            distributionTable.SetValue(@"RemarksL", rowIndex, remarks);
                            distributionTable.SetValue(@"OperationL", rowIndex, oprCodeL);
                            distributionTable.SetValue(@"ResourceL", rowIndex, rscCodeL);
                            distributionTable.SetValue(@"SequenceL", rowIndex, seq);
                            distributionTable.SetValue(@"TimeTypeL", rowIndex, tyType);
                            distributionTable.SetValue(@"EmpName", rowIndex, empName);
                            distributionTable.SetValue(@"EmpIDCol", rowIndex, empID);

                            // Only registrations without a reason code count toward the header
                            // quantity. Each quantity passes through decimal, which rounds it to
                            // at most 15 significant digits before it is added; for example, rows
                            // of 2 and 3 with blank reasons and 1 with a reason give a total of 5.
                            if (string.IsNullOrEmpty(reasonCode.Trim())) { total += Decimal.ToDouble(new Decimal(quantity)); }

                            // The first returned row sets the header operation and resource, so
                            // the header follows the query order when several lines match.
                            if (index == 1)
                            {
                                OprCode.Value = oprCodeL;
                                RscCode.Value = rscCodeL;
                            }

                            // Without MoveNext the same record would be read on every pass.
                            recordSet.MoveNext();
                        }
                    }
                    // Pushes the refilled QtyTable into the qtyMtx matrix; the data table is the
                    // source the other methods read back.
                    distributionMatrix.LoadFromDataSourceEx(false);
                    // The invariant-culture format matches the invariant parsing in
                    // RecalculateTotalQuantity, ValidateQuantity and SaveData.
                    QuantityH.ValueEx = total.ToString(CultureInfo.InvariantCulture);
                    // Must run after the matrix is loaded and QuantityH is set, because it flushes
                    // the matrix back to the table and adds reason-coded quantities to QuantityH.
                    RecalculateTotalQuantity(form);
                }
                catch (Exception)
                {
                }
                finally
                {
                    // Exceptions inside this block are caught and not rethrown; the COM objects
                    // are released either way, and the result still comes from RowCount as it was
                    // set before the failure.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(QuantityH, Type, RscCode, OprCode, DocNum, distributionTableRows, distributionTable, dataTables, udds, dataSources, distributionMatrix, MatrixItem, FormItems);
                }

                // A successful load with zero registrations returns false just like a failed
                // lookup does.
                result = RowCount > 0;
            }
            finally
            {
                form.Freeze(false);
            }

            return result;
        }

        /// <summary>
        /// Configures the shared static DataSelectorForm for a single-select resource picker with
        /// one visible column. It must be called just before DataSelectorForm.OpenForm, because
        /// these static settings are overwritten by every Prepare call.
        /// </summary>
        private static void PrepareResourcesCFL(string formUniqueID, int docEntry, string oprCode)
        {
            DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_GANTTChartResourcesString");
            // DocEntry goes in unquoted and the operation code has its quotes doubled to fit the
            // quoted {1} slot; a null code leaves the slot empty.
            DataSelectorForm.DataTable = string.Format(RscQuery, docEntry.ToString(), oprCode?.Replace("'", "''"));
            DataSelectorForm.MultipleSelection = false;
            DataSelectorForm.FormUid = formUniqueID;
            DataSelectorForm.GridVisibles = new bool[] { true };
            DataSelectorForm.GridCaptions = new string[] { Translation.GetTranslatedMessage("CostedBillOfMaterialsForm_TypeColumnValidValue_Resource") };
        }

        /// <summary>
        /// Same setup for the operation picker, listing the operations of the given order that have
        /// registrations.
        /// </summary>
        private static void PrepareOperationsCFL(string formUniqueID, int docEntry)
        {
            DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_PORSEL_OperationsTitle");
            DataSelectorForm.DataTable = string.Format(OprQuery, docEntry.ToString());
            DataSelectorForm.MultipleSelection = false;
            DataSelectorForm.FormUid = formUniqueID;
            DataSelectorForm.GridVisibles = new bool[] { true };
            DataSelectorForm.GridCaptions = new string[] { Translation.GetTranslatedMessage("CostedBillOfMaterialsForm_TypeColumnValidValue_Operation") };
        }

        /// <summary>
        /// Sets up the order picker; the first column is DocEntry, which stays hidden while DocNum
        /// and the description are shown.
        /// </summary>
        private static void PrepareManufacturingOrdersCFL(string formUniqueID)
        {
            DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_GANTTChartManufacturingOrdersString");
            DataSelectorForm.DataTable = MorQuery;
            DataSelectorForm.MultipleSelection = false;
            DataSelectorForm.FormUid = formUniqueID;
            DataSelectorForm.GridVisibles = new bool[] { false, true, true };
            DataSelectorForm.GridCaptions = new string[] { "DocEntry", Translation.GetTranslatedMessage("DORBEFEN_COPY_TO_MOR"), Translation.GetTranslatedMessage("SubstituteItemNameColumn") };
        }

        /// <summary>
        /// Sets the OK button caption for add, OK and find modes; in any other mode the caption is
        /// left as it is.
        /// </summary>
        internal static void UpdateOKButtonCaption(SAPbouiCOM.Form form)
        {
            SAPbouiCOM.Items FormItems = form.Items;
            Item FormButtonOKItem = FormItems.Item("buttonOK");
            Button buttonOK = FormButtonOKItem.Specific as Button;
            try
            {
                switch (form.Mode)
                {
                    case BoFormMode.fm_ADD_MODE:
                        {
                            buttonOK.Caption = Translation.GetTranslatedMessage("DORBEFEN_Add");
                        }
                        break;

                    case BoFormMode.fm_OK_MODE:
                        {
                            buttonOK.Caption = Translation.GetTranslatedMessage("DORBEFEN_OK");
                        }
                        break;

                    case BoFormMode.fm_FIND_MODE:
                        {
                            buttonOK.Caption = Translation.GetTranslatedMessage("DORBEFEN_Find");
                        }
                        break;
                }
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(buttonOK, FormButtonOKItem, FormItems);
            }
        }

        /// <summary>
        /// Empties the operation, resource, resource line, type, employee name and employee ID
        /// fields; DocNum, QuantityH and TlQt keep their values.
        /// </summary>
        internal static void ClearHeaderDatasources(SAPbouiCOM.Form form)
        {
            DataSource dataSources = form.DataSources;
            UserDataSources userDataSources = dataSources.UserDataSources;

            var OprCodeDS = userDataSources.Item("OprCode");
            var RscCodeDS = userDataSources.Item("RscCode");
            var RscLineNumDS = userDataSources.Item("RscLineNum");
            var TypeDS = userDataSources.Item("Type");
            var EmpName = userDataSources.Item("Emp");
            var EmpID = userDataSources.Item("EmpID");

            try
            {
                EmpID.Value = EmpName.Value = TypeDS.Value = RscLineNumDS.Value = RscCodeDS.Value = OprCodeDS.Value = string.Empty;
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(EmpID, EmpName, TypeDS, RscLineNumDS, RscCodeDS, OprCodeDS, userDataSources, dataSources);
            }
        }

        /// <summary>
        /// Returns true as soon as a matrix row has a positive quantity but an empty reason code.
        /// It reads the visible cells directly rather than QtyTable, so it sees unflushed edits,
        /// and an unparseable quantity counts as 0.
        /// </summary>
        internal static bool IsEmptyReasonsForSetLines(SAPbouiCOM.Form form)
        {
            bool result = false;

            Matrix distributionMatrix = form.Items.Item("qtyMtx").Specific as Matrix;
            try
            {
                // Matrix rows are 1-based, unlike the 0-based QtyTable rows used in
                // RecalculateTotalQuantity.
                for (int i = 1; i <= distributionMatrix.RowCount; i++)
                {
                    string reasonCode = (distributionMatrix.Columns.Item("rsnCCol").Cells.Item(i).Specific as EditText).Value;
                    string reasonType = (distributionMatrix.Columns.Item("rsnTCol").Cells.Item(i).Specific as ComboBox).Value;
                    string reasonTLine = (distributionMatrix.Columns.Item("tmTCol").Cells.Item(i).Specific as ComboBox).Value;
                    string reasonDesc = (distributionMatrix.Columns.Item("remCol").Cells.Item(i).Specific as EditText).Value;
                    string reasonQty = (distributionMatrix.Columns.Item("qtCol").Cells.Item(i).Specific as EditText).Value;
                    double newQ = 0.0;
                    double.TryParse(reasonQty, NumberStyles.Any, CultureInfo.InvariantCulture, out newQ);

                    if (newQ > 0 && string.IsNullOrEmpty(reasonCode))
                    { result = true; break; }
                }
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(distributionMatrix);
            }

            return result;
        }

        /// <summary>
        /// Writes registrations through one reused document object: first one record for the header
        /// quantity with no reason, then one record for each matrix row that has a reason code.
        /// </summary>
        internal static void SaveData(SAPbouiCOM.Form form)
        {
            Matrix distributionMatrix = form.Items.Item("qtyMtx").Specific as Matrix;

            DataSource dataSources = form.DataSources;
            UserDataSources userDataSources = dataSources.UserDataSources;

            var OprCode = userDataSources.Item("OprCode");
            var RscCode = userDataSources.Item("RscCode");
            var RscLineNum = userDataSources.Item("RscLineNum");
            var Type = userDataSources.Item("Type");
            var QuantityH = userDataSources.Item("QuantityH");
            var TlQt = userDataSources.Item("TlQt");
            var EmpID = userDataSources.Item("EmpID");

            try
            {
                // A header quantity that fails to parse gives 0, which skips the header record
                // below.
                double.TryParse((QuantityH.ValueEx), NumberStyles.Any, CultureInfo.InvariantCulture, out var quantity);

                var head = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.TimeQuantityRegistration) as ITimeQuantityRegistration;

                ((AutoIncrementUDOBean)head).LoadFromForm(form, false);

                // The header record takes its type, employee and base line from the user data
                // sources and has its reason fields cleared. A non-numeric EmpID or RscLineNum is
                // stored as 0.
                if (quantity != 0)
                {
                    head.U_Quantity = quantity;
                    head.U_Type = Type.Value;

                    var empIDInt = 0;

                    if (int.TryParse(EmpID.Value, out empIDInt))
                        head.U_EmpID = empIDInt;
                    else
                        head.U_EmpID = 0;

                    var rscLineNumInt = 0;
                    int.TryParse(RscLineNum.Value, out rscLineNumInt);
                    head.U_BaseLine = rscLineNumInt;
                    head.U_ReasonType = string.Empty;
                    head.U_ReasonCode = string.Empty;

                    head.U_SourceType = "SBO";

                    head.Add();
                }

                // Each reason row overwrites only type, reason, quantity, remarks and source on
                // the same object before calling Add again, so the employee and base line set
                // above carry over. If the header quantity was 0, those two fields keep whatever
                // LoadFromForm set.
                for (int i = 1; i <= distributionMatrix.RowCount; i++)
                {
                    string reasonCode = (distributionMatrix.Columns.Item("rsnCCol").Cells.Item(i).Specific as EditText).Value;

                    // Rows with a blank reason code are skipped; their quantity is already part of
                    // the header quantity.
                    if (!string.IsNullOrWhiteSpace(reasonCode))
                    {
                        string reasonType = (distributionMatrix.Columns.Item("rsnTCol").Cells.Item(i).Specific as ComboBox).Value;
                        string reasonTLine = (distributionMatrix.Columns.Item("tmTCol").Cells.Item(i).Specific as ComboBox).Value;
                        string reasonDesc = (distributionMatrix.Columns.Item("remCol").Cells.Item(i).Specific as EditText).Value;
                        string reasonQty = (distributionMatrix.Columns.Item("qtCol").Cells.Item(i).Specific as EditText).Value;
                        double newQ = 0.0;
                        double.TryParse(reasonQty, NumberStyles.Any, CultureInfo.InvariantCulture, out newQ);

                        head.U_Type = reasonTLine;
                        head.U_ReasonType = reasonType;
                        head.U_ReasonCode = reasonCode;
                        head.U_Quantity = newQ;
                        head.U_Remarks = reasonDesc;
                        head.U_SourceType = "SBO";

                        head.Add();
                    }
                }
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(Type, QuantityH, TlQt, EmpID, OprCode, RscCode, RscLineNum, distributionMatrix, userDataSources, dataSources);
            }
        }

        /// <summary>
        /// Sets TlQt to the header quantity plus every quantity in QtyTable rows that have a reason
        /// code. For example, QuantityH 10 with reason rows of 2 and 1.5 and a blank-reason row of
        /// 4 gives 13.5.
        /// </summary>
        internal static void RecalculateTotalQuantity(SAPbouiCOM.Form form)
        {
            SAPbouiCOM.Items FormItems = form.Items;
            Item MatrixItem = FormItems.Item("qtyMtx");
            Matrix distributionMatrix = MatrixItem.Specific as Matrix;

            DataSource dataSources = form.DataSources;
            UserDataSources udds = dataSources.UserDataSources;
            DataTables dataTables = dataSources.DataTables;
            DataTable distributionTable = dataTables.Item("QtyTable");
            DataRows distributionTableRows = distributionTable.Rows;

            var QuantityH = udds.Item("QuantityH");
            var TlQt = udds.Item("TlQt");

            try
            {
                var total = 0.0;
                var quantity = 0.0;

                double.TryParse((QuantityH.ValueEx.ToString()), NumberStyles.Any, CultureInfo.InvariantCulture, out quantity);

                total = quantity;

                // Copies pending matrix edits into QtyTable first; otherwise the loop would read
                // the values from the last load.
                distributionMatrix.FlushToDataSource();
                for (int index = 0; index < distributionTableRows.Count; index++)
                {
                    string reasonCode = distributionTable.GetValue("RsnCodeL", index);
                    double reasonQuantity = distributionTable.GetValue("QuantityL", index);

                    if (!string.IsNullOrEmpty(reasonCode.Trim()))
                    {
                        total += Decimal.ToDouble(new Decimal(reasonQuantity));
                    }
                }
                TlQt.ValueEx = total.ToString(CultureInfo.InvariantCulture);
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TlQt, QuantityH, distributionTableRows, distributionTable, dataTables, udds, dataSources, distributionMatrix, MatrixItem, FormItems);
            }
        }

        /// <summary>
        /// Returns 1 when the header quantity is zero or unparseable, 2 when any reason-coded row
        /// has a zero quantity, and 0 otherwise. The header check takes precedence, so a form
        /// failing both checks returns 1.
        /// </summary>
        internal static int ValidateQuantity(SAPbouiCOM.Form form)
        {
            var allOK = true;
            var reasonsOK = true;

            DataSource dataSources = form.DataSources;
            UserDataSources udds = dataSources.UserDataSources;
            SAPbouiCOM.Items FormItems = form.Items;
            Item MatrixItem = FormItems.Item("qtyMtx");
            Matrix distributionMatrix = MatrixItem.Specific as Matrix;

            DataTables dataTables = dataSources.DataTables;
            DataTable distributionTable = dataTables.Item("QtyTable");
            DataRows distributionTableRows = distributionTable.Rows;

            var QuantityH = udds.Item("QuantityH");
            var TlQt = udds.Item("TlQt");

            double.TryParse((QuantityH.ValueEx.ToString()), NumberStyles.Any, CultureInfo.InvariantCulture, out var quantityH);
            allOK = quantityH != 0;

            int anyChanges = 0;

            // This flush makes the check use current matrix edits; it runs before the try, so a
            // failure here skips the release in the finally below.
            distributionMatrix.FlushToDataSource();
            try
            {
                for (int index = 0; index < distributionTableRows.Count; index++)
                {
                    string reasonCode = distributionTable.GetValue("RsnCodeL", index);
                    double reasonQuantity = distributionTable.GetValue("QuantityL", index);

                    if (!string.IsNullOrEmpty(reasonCode.Trim()))
                    {
                        anyChanges++;
                        // Once one zero-quantity reason row has been found, later rows cannot
                        // clear the flag again.
                        if (reasonsOK)
                            if (reasonQuantity == 0)
                                reasonsOK = false;
                    }
                }
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TlQt, QuantityH, distributionTableRows, distributionTable, dataTables, distributionMatrix, MatrixItem, FormItems, udds, dataSources);
            }

            if (!allOK)
                return 1;

            if (!reasonsOK)
                return 2;

            return 0;
        }
    }
}
