/*
 * Builds and fills the manufacturing order selector grid. InitializeForm reads the selection
 * criteria stored under "morSelector" in FormDataHolder and binds them, with translated status
 * names and a list of user-defined-field columns, into a SQL resource. Running that SQL yields a
 * table name; the form reads that table as recordset XML, converts its time values, applies an XSL
 * transform and loads the result into the morOrdrs grid. The grid helpers then run in a fixed
 * order: SetGridState, SetCellState, SetCellVisible and finally SetGridColumnTranslation, so
 * translated captions overwrite the earlier U_-stripped ones. The two static lookup collections
 * are shared by every instance of the form. The finally block stops the progress bar, shows and
 * unfreezes the form and warns about an empty result, even after an exception.
 */
namespace CylaLia.ProcessForce.UI.Forms.Custom.MORSelector
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Threading;
    using System.Xml;
    using System.Xml.Xsl;
    using API.Core;
    using API.Core.ManufacturingOrderStatuses;
    using API.Documents.ManufacturingOrder;
    using API.UI.Tools;
    using Core.DI.Database;
    using Core.Exceptions;
    using Core.UI.Attributes;
    using Core.UI.Forms;
    using Core.UI.ProgressBars;
    using Core.UI.Tools;
    using Core.Translations;
    using ProcessForce.Tools.MORSelector;
    using UIApplication = Core.Connection.ConnectionHolder;

    [LoadForm("DORBEFEN_MORSS", "UI/Forms/Custom/MOR Selector/MORSelector.xml",
        new[] {"MORSel"}, RequiredLicenceType.OwnProcess, RequiredLicenceType.OperationPlanning)]
    public partial class MORSelectorForm : AbstractFormInitializer
    {
        // Only hands the application to the base initializer; this class has no state of its own
        // to set up here.
        public MORSelectorForm(SAPbouiCOM.Application application) : base(application)
        {
        }

        // Every exception from the loading steps below is caught and reported through
        // ExceptionHandler, so the form still opens, possibly with an empty or partly configured
        // grid.
        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            var form1 = form;
            ProgressBarManager progressBar = null;
            // Set only when the query returns no rows, and read only in the finally block, so the
            // "no data" warning appears after the form is visible and unfrozen.
            bool dt_Empty = false;

            try
            {
                // Add scheduling board button
                SAPbouiCOM.ButtonCombo oButtonCombo = form1.Items.Item("11").Specific as SAPbouiCOM.ButtonCombo;

                // Adds the scheduling board entry under the key "SB". The description-only expand
                // type makes the combo show the translated caption instead of that key.
                oButtonCombo.ValidValues.Add("SB", Translation.GetTranslatedMessage("DORBEFEN_SchedulingBoard"));
                oButtonCombo.ExpandType = SAPbouiCOM.BoExpandType.et_DescriptionOnly;
                // In the browser client this hides the combo that was just configured and shows
                // plain button "12" in its place.
                SwitchComboButtonWithButtonByClientType(form1);

                // Adding PF UDF fiels to dTables
                var mor =
                    API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty,
                        ObjectTypes.ProcessForceManufacturingOrder) as IManufacturingOrder;
                // The manufacturing order document is created only to supply UDF metadata, here
                // and again in GetUdfCollection. Passing form1 by ref leaves the parameter form
                // untouched, and form is what the resize thread and the final Freeze(false) use.
                API.UI.Tools.UDFInitializator.InitializeDataTableUserFieldsHeader(mor, ref form1,
                    "morOrdrs",
                    "DORBEFEN_OMOR");

                // The bar has a maximum of 3 and is advanced to 1 and 2 below. If an exception
                // occurs before this line, progressBar stays null, which is why the finally block
                // uses null-conditional calls.
                progressBar = new ProgressBarManager(UIApplication.Application, string.Empty, 3);

                progressBar.SetValue(1);
                // Set back button
				SAPbouiCOM.PictureBox oPictureBox = form1.Items.Item("back").Specific as SAPbouiCOM.PictureBox;
				// The image path resolves against the process working directory, so it becomes
				// <working directory>\UI\Images\RoundBackButton.png. Changing the working
				// directory changes which file is loaded.
				string currDir = Environment.CurrentDirectory;
				string connStr = Path.Combine(currDir, "UI\\Images\\RoundBackButton.png");
				oPictureBox.Picture = connStr;
                // Redrawing stays suspended through the whole grid load and is released only by
                // form.Freeze(false) in the finally block.
                form1.Freeze(true);

                SAPbouiCOM.DataTable morDT = form1.DataSources.DataTables.Item("morDT");

                // These six labels are bound positionally as par25 to par30 in NS, SC, ST, RL, FI,
                // CL order, so this order must match the order the SQL resource expects.
                var statusNSTranslation = Translation.GetTranslatedMessage("DORBEFEN_MORC_STATUS_NS");
                var statusSCTranslation = Translation.GetTranslatedMessage("DORBEFEN_MORC_STATUS_SC");
                var statusSTTranslation = Translation.GetTranslatedMessage("DORBEFEN_MORC_STATUS_ST");
                var statusRLTranslation = Translation.GetTranslatedMessage("DORBEFEN_MORC_STATUS_RL");
                var statusFITranslation = Translation.GetTranslatedMessage("DORBEFEN_MORC_STATUS_FI");
                var statusCLTranslation = Translation.GetTranslatedMessage("DORBEFEN_MORC_STATUS_CL");
                // This variable is reused: it first holds the "gathering" text shown at step 1 and
                // is then replaced by the load message, which is shown only when rows exist.
                var messageTranslation = Translation.GetTranslatedMessage("DORBEFEN_GatheringInformations");

                // If the resource is missing or has another type, the as cast yields null. The
                // first AddParameter call then throws a NullReferenceException, which the outer
                // catch reports.
                var currentArg =
                    FormDataHolder.GetResource(
                            "morSelector",
                            "morSelector")
                        as Events.Custom.CloseManufacturingOrdersSelectionCriteria.MORSelectorArguments;

                // Produces a SQL column-list fragment for par24. For example, UDFs U_A (non-time)
                // and U_B (time) give ,t1."U_A". It is empty when no non-time UDF exists.
                string udfCollection = GetUdfCollection(
                    mor);
                // par1 to par31 are bound by name to the SQL resource text, and GetPreparedSQL
                // returns the final statement handed to CreateMorSelectorTable.
                var queryManager = new QueryManager();
                queryManager.CommandText = API.Resources.MORSelector.MORSelectorResourceManager.GetResurce("GetMORSelectorDynSQL");
                queryManager.AddParameter("par1", currentArg.FromDocNum);
                queryManager.AddParameter("par2", currentArg.ToDocNum);
                queryManager.AddParameter("par3", currentArg.FromRequiredDate);
                queryManager.AddParameter("par4", currentArg.ToRequiredDate);
                queryManager.AddParameter("par5", currentArg.FromPlannedStartDate);
                queryManager.AddParameter("par6", currentArg.ToPlannedStartDate);
                queryManager.AddParameter("par7", currentArg.FromPlannedEndDate);
                queryManager.AddParameter("par8", currentArg.ToPlannedEndDate);
                queryManager.AddParameter("par9", currentArg.DistributionRules1From);
                queryManager.AddParameter("par10", currentArg.DistributionRules1To);
                queryManager.AddParameter("par11", currentArg.SalesOrderNumberFrom);
                queryManager.AddParameter("par12", currentArg.SalesOrderNumberTo);
                queryManager.AddParameter("par13", currentArg.CardCodeFrom);
                queryManager.AddParameter("par14", currentArg.CardCodeTo);
                queryManager.AddParameter("par15", currentArg.ResourceCodeFrom);
                queryManager.AddParameter("par16", currentArg.ResourceCodeTo);
                queryManager.AddParameter("par17", currentArg.ResourceGroup);
                queryManager.AddParameter("par18", currentArg.ItemCodePart1From);
                queryManager.AddParameter("par19", currentArg.ItemCodePart1To);
                queryManager.AddParameter("par20", currentArg.ItemGroupCodesPart1);
                queryManager.AddParameter("par21", currentArg.Warehouses);
                queryManager.AddParameter("par22", currentArg.Statuses);
                queryManager.AddParameter("par23", currentArg.Series);
                queryManager.AddParameter("par24", udfCollection);
                queryManager.AddParameter("par25", statusNSTranslation);
                queryManager.AddParameter("par26", statusSCTranslation);
                queryManager.AddParameter("par27", statusSTTranslation);
                queryManager.AddParameter("par28", statusRLTranslation);
                queryManager.AddParameter("par29", statusFITranslation);
                queryManager.AddParameter("par30", statusCLTranslation);
                queryManager.AddParameter("par31", currentArg.ItemsProps);
                string preparedQuery = queryManager.GetPreparedSQL();

                // The prepared SQL does not return the orders directly. It returns a TableName
                // column, and the next query reads that table in full.
                string fromTableName = CreateMorSelectorTable(preparedQuery);

                var recordSet = QueryManager.CreateSAPRecordset(string.Empty);

                // The double quotes keep the returned name as an exact identifier, including its
                // letter case.
                recordSet.DoQuery($"SELECT * FROM \"{fromTableName}\"");

                progressBar.SetText(messageTranslation);

                messageTranslation = Translation.GetTranslatedMessage("DORBEFEN_CloseManufacturingOrderLoadMessage");

                progressBar.SetValue(2);

                // With zero rows, loading does not stop. The empty recordset XML still passes
                // through conversion and the transform, and the grid receives no rows.
                if (recordSet.RecordCount > 0)
                {
                    progressBar.SetText(messageTranslation);
                }
                else
                {
                    dt_Empty = true;
                }

                string xmlResult = string.Empty; // Make sure empty

                // Removing the default DI namespace from the Recordset element leaves every
                // element in no namespace, which is what unprefixed XPath patterns in a stylesheet
                // match.
                var tVC = new TimeValueConverter(recordSet.
                    origRec.GetFixedXML(SAPbobsCOM.RecordsetXMLModeEnum.rxmData).
                    Replace(@"<Recordset xmlns=""http://www.sap.com/SBO/SDK/DI"">",
                        "<Recordset>"));

                // From here on only the XML string is used, so the recordset can be released
                // before the transform.
                recordSet.Dispose();

                // ConvertTimeValues must run before GetConverterString, otherwise the transform
                // receives the unconverted XML.
                tVC.ConvertTimeValues();

                using (StringReader sr = new StringReader(tVC.GetConverterString()))
                {
                    using (XmlReader reader = XmlReader.Create(sr))
                    {
                        using (StringWriter strWriter = new StringWriter())
                        {
                            using (XmlWriter xWriter = XmlWriter.Create(strWriter))
                            {
                                // The stylesheet is loaded from xslFilePath on every form
                                // initialization and turns the recordset XML into the serialized
                                // DataTable form the grid loads.
                                XslCompiledTransform xslt = new XslCompiledTransform();
                                xslt.Load(xslFilePath);
                                xslt.Transform(reader, xWriter);
                                xmlResult = strWriter.ToString();
                            }
                        }
                    }
                }

                // This is the same morOrdrs item whose data tables received the UDF columns at
                // initialization, so the loaded XML can contain those UDF values.
                SAPbouiCOM.Grid whsGrid = form1.Items.Item("morOrdrs").Specific as SAPbouiCOM.Grid;

                // xmlResult is passed by ref, so the grid loads whatever string the helper leaves
                // after processing the three date columns.
                API.UI.XmlHelper.RemoveDatesBelow1899(ref xmlResult,
                    new List<string>()
                    {
                        "U_PlannedEndDate",
                        "U_PlannedStartDate",
                        "U_RequiredDate"
                    }
                );
                // dxs_DataOnly loads only rows, so every column named in the XML must already
                // exist in the grid's DataTable from the form definition and the UDF
                // initialization.
                whsGrid.DataTable.LoadSerializedXML(
                    SAPbouiCOM.BoDataTableXmlSelect.dxs_DataOnly,
                    xmlResult);

                // Order matters: SetGridState strips the U_ prefix from captions first, and
                // SetGridColumnTranslation at the end can replace those captions again.
                SetGridState(whsGrid);
                SetCellState(whsGrid);

                progressBar.SetText("");

                SetCellVisible(whsGrid);

                SetGridColumnTranslation(whsGrid);

                // Reads U_DflCbMor from the configuration table. A missing value yields null and
                // keeps the Close values set by SetCellState.
                var defValue = QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_CONFIG", "U_DflCbMor")?.ToString();

                // Only a configured value other than Y changes anything. For example, N is written
                // into the Close cell of every row of morDT.
                if (defValue != null && defValue != "Y")
                {
                    form1.Freeze(true);
                    SAPbouiCOM.DataTable dTable = form1.DataSources.DataTables.Item("morDT");
                    for (int i = 0; i < dTable.Rows.Count; i++)
                    {
                        dTable.SetValue("Close", i, defValue);
                    }

                    form1.Freeze(false);
                }

                // The delayed background resize enforces a minimum size. Each dimension becomes
                // the larger of the current size and originalXmlWidth or originalXmlHeight.
                new Thread(() =>
                {
                    try
                    {
                        System.Threading.Thread.Sleep(10);
                        form.Freeze(true);

                        // Example: a height of 300 with originalXmlHeight 450 becomes 450, while a
                        // height of 600 stays 600.
                        int height = form.Height < originalXmlHeight ? originalXmlHeight : form.Height;
                        int width = form.Width < originalXmlWidth ? originalXmlWidth : form.Width;

                        form.Resize(width, height);
                        form.Freeze(false);
                    }
                    catch
                    {
                    }
                }).Start();
            }
            catch (Exception ex)
            {
                // The message and the exception object are both passed, so the error is recorded
                // as well as shown to the user.
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                progressBar?.Stop();
                progressBar?.Dispose();
                form1.Visible = true;
                // This releases the freeze set during loading, even when an exception occurred
                // earlier.
                form.Freeze(false);

                if (dt_Empty)
                {
                    // The warning uses the short display time and warning type and appears only
                    // when the query returned no rows.
                    UIApplication.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_NoDataToLoadMessage"), SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Warning);
                }
            }
        }

        // Desktop clients keep the combo button. Browser clients get plain button "12" placed
        // where the combo was, and any other client type is left unchanged.
        private void SwitchComboButtonWithButtonByClientType(SAPbouiCOM.Form form)
        {
            var clientType = UIApplication.Application.ClientType;
            switch (clientType)
            {
                case SAPbouiCOM.BoClientType.ct_Desktop:
                    // no change
                    break;
                case SAPbouiCOM.BoClientType.ct_Browser:
                    var schedulingBoardButtonCombo = form.Items.Item("11");
                    var schedulingBoardButton = form.Items.Item("12");
                    var cancelButton = form.Items.Item("cancel");
                    schedulingBoardButtonCombo.Visible = false;
                    schedulingBoardButton.Visible = true;
                    schedulingBoardButton.Left = schedulingBoardButtonCombo.Left;
                    // The cancel button's left offset doubles, e.g. 80 becomes 160, to make room
                    // for the swapped-in button.
                    cancelButton.Left = cancelButton.Left * 2;
                    (schedulingBoardButton.Specific as SAPbouiCOM.Button).Caption =
                        Translation.GetTranslatedMessage("DORBEFEN_SchedulingBoard");
                    break;
            }
        }

        // Runs the prepared query and returns the TableName field of the recordset's current row.
        // The using block disposes the recordset even if reading the field throws.
        private string CreateMorSelectorTable(string query)
        {
            string tableName = string.Empty;

            using (CTRecordset recordSet = QueryManager.CreateSAPRecordset(string.Empty))
            {
                recordSet.DoQuery(query);
                tableName = recordSet.Fields.Item("TableName").Value;
            }

            return tableName;
        }
        
        // Builds one ",t1.\"name\"" entry per UDF whose IsTime flag is false, so time UDFs never
        // appear in par24.
        private string GetUdfCollection(IManufacturingOrder mor)
        {
            var command = new StringBuilder();

            foreach (var udfName in mor.UDFItems.getUDFNames())
                if (mor.UDFItems.Item(udfName).IsTime == false)
                    command.AppendFormat(",t1.\"{0}\"", udfName);
            
            if (command.Length > 0)
                return command.ToString();

            return string.Empty;
        }
        
        // Appends a comma followed by the value's string form, e.g. "a" plus 5 gives "a,5". A null
        // value throws at ToString.
        private void BuildUdfList(
            StringBuilder sb,
            object value)
        {
            var stringValue = value.ToString();

            sb.Append(',');
            sb.Append(stringValue);
        }
        
        // Adds one grid row per recordset row, reading until EoF, and leaves the recordset
        // positioned at EoF.
        private void SetMorData(
            SAPbouiCOM.DataTable morDataTable,
            SAPbobsCOM.Recordset rs)
        {
            while (!rs.EoF)
            {
                SetMorDataDetails(morDataTable, rs);
                rs.MoveNext();
            }
        }

        private void SetMorDataDetails(
            SAPbouiCOM.DataTable morDataTable,
            SAPbobsCOM.Recordset rs)
        {
            // Records with an empty routing code get no row in the table.
            var mOrderRouting = rs.Fields.Item("U_RtgCode").Value;
            if (String.IsNullOrEmpty(mOrderRouting))
                return;

            // A single row is appended, and every SetValue below writes to that new last row at
            // index count - 1.
            morDataTable.Rows.Add(1);

            int count = morDataTable.Rows.Count;

            morDataTable.SetValue("StatusName", count - 1, rs.Fields.Item("StatusName").Value);
            morDataTable.SetValue("DocEntry", count - 1, rs.Fields.Item("DocEntry").Value);
            morDataTable.SetValue("DocNum", count - 1, rs.Fields.Item("DocNum").Value);
            morDataTable.SetValue("U_Type", count - 1, rs.Fields.Item("U_Type").Value);
            morDataTable.SetValue("U_ItemCode", count - 1, rs.Fields.Item("U_ItemCode").Value);
            morDataTable.SetValue("U_Description", count - 1, rs.Fields.Item("U_Description").Value);
            morDataTable.SetValue("U_Status", count - 1, rs.Fields.Item("U_Status").Value);
            morDataTable.SetValue("U_Revision", count - 1, rs.Fields.Item("U_Revision").Value);
            morDataTable.SetValue("U_Quantity", count - 1, rs.Fields.Item("U_Quantity").Value);
            morDataTable.SetValue("U_ActualQty", count - 1, rs.Fields.Item("U_ActualQty").Value);
            morDataTable.SetValue("U_InventoryUoM", count - 1, rs.Fields.Item("U_InventoryUoM").Value);
            morDataTable.SetValue("U_RequiredDate", count - 1, rs.Fields.Item("U_RequiredDate").Value);
            morDataTable.SetValue("U_ActualQty", count - 1, rs.Fields.Item("U_ActualQty").Value);
            morDataTable.SetValue("U_InventoryUoM", count - 1, rs.Fields.Item("U_InventoryUoM").Value);
            morDataTable.SetValue("U_RequiredDate", count - 1, rs.Fields.Item("U_RequiredDate").Value);
            morDataTable.SetValue("U_PlannedStartDate", count - 1, rs.Fields.Item("U_PlannedStartDate").Value);
            morDataTable.SetValue("U_PlannedEndDate", count - 1, rs.Fields.Item("U_PlannedEndDate").Value);
            morDataTable.SetValue("U_Priority", count - 1, rs.Fields.Item("U_Priority").Value);
            morDataTable.SetValue("U_SchedulingMtd", count - 1, rs.Fields.Item("U_SchedulingMtd").Value);
            morDataTable.SetValue("U_Warehouse", count - 1, rs.Fields.Item("U_Warehouse").Value);
            morDataTable.SetValue("U_Factor", count - 1, rs.Fields.Item("U_Factor").Value);
            // The grid's U_Series column receives the series name from the query, not a series
            // number.
            morDataTable.SetValue("U_Series", count - 1, rs.Fields.Item("SeriesName").Value);
            morDataTable.SetValue("U_BOMCode", count - 1, rs.Fields.Item("U_BOMCode").Value);
            morDataTable.SetValue("U_RtgCode", count - 1, rs.Fields.Item("U_RtgCode").Value);
            morDataTable.SetValue("U_OcrCode", count - 1, rs.Fields.Item("U_OcrCode").Value);
            morDataTable.SetValue("U_OcrCode2", count - 1, rs.Fields.Item("U_OcrCode2").Value);
            morDataTable.SetValue("U_OcrCode3", count - 1, rs.Fields.Item("U_OcrCode3").Value);
            morDataTable.SetValue("U_OcrCode4", count - 1, rs.Fields.Item("U_OcrCode4").Value);
            morDataTable.SetValue("U_OcrCode5", count - 1, rs.Fields.Item("U_OcrCode5").Value);
            morDataTable.SetValue("U_Project", count - 1, rs.Fields.Item("U_Project").Value);
            morDataTable.SetValue("U_Remarks", count - 1, rs.Fields.Item("U_Remarks").Value);
            morDataTable.SetValue("U_Price", count - 1, rs.Fields.Item("U_Price").Value);

            // converting time
            var TS = TimeSpan.FromSeconds((int) rs.Fields.Item("U_AbsManTime").Value);
            var time = string.Format("{0}:{1:D2}:{2:D2}", (TS.Days * 24 + TS.Hours), TS.Minutes, TS.Seconds);
            morDataTable.SetValue("U_AbsManTime", count - 1, time);

            // Converting time
            var tempTime = (string) rs.Fields.Item("U_PlannedStartTime").Value.ToString();
            // The stored time is an integer rendered as text. "0" becomes "00:00", "5" becomes
            // "00:05" and "45" becomes "00:45".
            if (tempTime.Equals("0"))
            {
                morDataTable.SetValue("U_PlannedStartTime", count - 1, "00:00");
            }
            else if (tempTime.Length == 1)
            {
                morDataTable.SetValue("U_PlannedStartTime", count - 1, "00:0" + tempTime);
            }
            else if (tempTime.Length == 2)
            {
                morDataTable.SetValue("U_PlannedStartTime", count - 1, "00:" + tempTime);
            }
            else
            {
                // Longer values get a colon after the first two characters, e.g. "1430" becomes
                // "14:30".
                tempTime = tempTime.Insert(2, ":");
                morDataTable.SetValue("U_PlannedStartTime", count - 1, tempTime);
            }

            // The planned end time uses the same padding and colon rules as the start time.
            tempTime = (string) rs.Fields.Item("U_PlannedEndTime").Value.ToString();
            if (tempTime.Equals("0"))
            {
                morDataTable.SetValue("U_PlannedEndTime", count - 1, "00:00");
            }
            else if (tempTime.Length == 1)
            {
                morDataTable.SetValue("U_PlannedEndTime", count - 1, "00:0" + tempTime);
            }
            else if (tempTime.Length == 2)
            {
                morDataTable.SetValue("U_PlannedEndTime", count - 1, "00:" + tempTime);
            }
            else
            {
                tempTime = tempTime.Insert(2, ":");
                morDataTable.SetValue("U_PlannedEndTime", count - 1, tempTime);
            }
        }

        // Each grid column is compared with every entry of nonVisibleFieldsList. The match is
        // exact and case-sensitive, and hidden columns keep their data.
        private void SetCellVisible(SAPbouiCOM.Grid morDataGrid)
        {
            foreach (SAPbouiCOM.GridColumn column in morDataGrid.Columns)
            {
                foreach (string id in nonVisibleFieldsList)
                {
                    if (column.UniqueID.Equals(id))
                    {
                        column.Visible = false;
                    }
                }
            }

        }

        // Only columns listed in columnNameToTranslationMessageMapping are retitled; every other
        // column keeps its current caption.
        private void SetGridColumnTranslation(SAPbouiCOM.Grid whsGrid)
        {
            foreach (SAPbouiCOM.GridColumn column in whsGrid.Columns)
            {
                string id = column.UniqueID;
                if (TryGetValue(id))
                {
                    string translationResult = Translation.GetTranslatedColumnName(columnNameToTranslationMessageMapping[id]);
                    // A result starting with "Translation" is treated as a failed lookup, so the
                    // caption produced earlier by FixColumnNames stays.
                    if (!translationResult.StartsWith("Translation"))
                    {
                        column.TitleObject.Caption = translationResult;
                    }
                }
            }
        }

        // Reports only whether the key exists. The caller then looks the message key up again
        // through the indexer.
        private bool TryGetValue(string id)
        {
            return columnNameToTranslationMessageMapping.ContainsKey(id);
        }

        // Sets the Close cell of every row to "Y", which ticks the checkbox once SetGridState has
        // made the column a checkbox. With zero rows the loop does nothing.
        private void SetCellState(SAPbouiCOM.Grid morDataGrid)
        {
            var dt = morDataGrid.DataTable;
            var closeCell = GetColumn(dt, "Close");
            var finishCell = GetColumn(dt, "Finish");

            var grid = morDataGrid.CommonSetting;

            // The Close column has one cell per data row, so this count equals the row count.
            var columnHeadersCount = closeCell.Count;

            for (int i = 0; i < columnHeadersCount; i++)
            {
                SetCellCheckStatus(closeCell.Item(i), "Y");
            }
        }

        // Reads U_Status from @DORBEFEN_OMOR for the given DocEntry and returns it as text.
        private string GetManufacturingOrderStatus(string docEntryValue)
        {
            CTRecordset recordSet = null;
            try
            {
                var qm = new QueryManager();
                qm.SimpleTableName = "@DORBEFEN_OMOR";
                qm.SetSimpleResultFields("U_Status");
                qm.SetSimpleWhereFields("DocEntry");
                recordSet = qm.ExecuteSimpleParameters(string.Empty, docEntryValue);
                var statusValue = recordSet.Fields.Item("U_Status").Value;
                return statusValue.ToString();
            }
            finally
            {
                // CleanMemory runs even when the query or the field read throws, but only if a
                // recordset was obtained.
                if (recordSet != null)
                {
                    recordSet.CleanMemory();
                }
            }
        }

        // Returns the cell collection of the named DataTable column, which SetCellState uses to
        // address cells by row index.
        private static SAPbouiCOM.DataCells GetColumn(SAPbouiCOM.DataTable dt, string columnUid)
        {
            return dt.Columns.Item(columnUid).Cells;
        }

        // Returns the DocEntry cell value of row i as text.
        private static string GetManufacturingOrderDocEntry(SAPbouiCOM.DataCells docEntryColumnRows, int i)
        {
            var docEntryValue = docEntryColumnRows.Item(i).Value;
            return docEntryValue.ToString();
        }

        // Passes straight through to the grid's CommonSetting. Row and column are indexes, not
        // IDs.
        private void SetCellEditable(
            int rowNum,
            int columnNum,
            bool isEditable,
            SAPbouiCOM.CommonSetting commonSettings)
        {
            commonSettings.SetCellEditable(rowNum, columnNum, isEditable);
        }

        // Checkbox cells in these grids hold text values, so "Y" ticks the box.
        private void SetCellCheckStatus(
            SAPbouiCOM.DataCell dataCell,
            string status)
        {
            dataCell.Value = status;
        }

        private static string query = string.Empty;

        // Keys are grid column UniqueIDs and values are message keys for GetTranslatedColumnName.
        // Status and U_Status share one message key, as do Series and U_Series.
        private static Dictionary<string, string> columnNameToTranslationMessageMapping = new Dictionary<string, string>()
        {
            {"Close", "CloseManufacturingOrderShowGanttColumn"},
            {"Finish", "CloseManufacturingOrderFinishColumn"},
            {"StatusName","CloseManufacturingOrderStatusNameColumn"},
            {"DocEntry", "CloseManufacturingOrderDocEntryColumn"},
            {"DocNum", "CloseManufacturingOrderDocNumColumn"},
            {"Period", "CloseManufacturingOrderPeriodColumn"},
            {"Instance", "CloseManufacturingOrderInstanceColumn"},
            {"Series", "CloseManufacturingOrderSeriesColumn"},
            {"Handwrtten", "CloseManufacturingOrderHandwrttenColumn"},
            {"Canceled", "CloseManufacturingOrderCanceledColumn"},
            {"Object", "CloseManufacturingOrderObjectColumn"},
            {"LogInst", "CloseManufacturingOrderLogInstColumn"},
            {"UserSign", "CloseManufacturingOrderUserSignColumn"},
            {"Transfered", "CloseManufacturingOrderTransferedColumn"},
            {"Status", "CloseManufacturingOrderStatusColumn"},
            {"CreateDate", "CloseManufacturingOrderCreateDateColumn"},
            {"CreateTime", "CloseManufacturingOrderCreateTimeColumn"},
            {"UpdateDate", "CloseManufacturingOrderUpdateDateColumn"},
            {"UpdateTime", "CloseManufacturingOrderUpdateTimeColumn"},
            {"DataSource", "CloseManufacturingOrderDataSourceColumn"},
            {"Type", "CloseManufacturingOrderTypeColumn"},
            {"U_ItemCode", "CloseManufacturingOrderItemCodeColumn"},
            {"U_Description", "CloseManufacturingOrderDescriptionColumn"},
            {"U_Status", "CloseManufacturingOrderStatusColumn"},
            {"U_Revision", "CloseManufacturingOrderRevisionColumn"},
            {"U_Quantity", "CloseManufacturingOrderQuantityColumn"},
            {"U_ActualQty", "CloseManufacturingOrderActualQtyColumn"},
            {"U_InventoryUoM", "CloseManufacturingOrderInventoryUoMColumn"},
            {"U_RequiredDate", "CloseManufacturingOrderRequiredDateColumn"},
            {"U_PlannedStartDate", "CloseManufacturingOrderPlannedStartDateColumn"},
            {"U_PlannedEndDate", "CloseManufacturingOrderPlannedEndDateColumn"},
            {"U_Priority", "CloseManufacturingOrderPriorityColumn"},
            {"U_SchedulingMtd", "CloseManufacturingOrderSchedulingMtdColumn"},
            {"U_Warehouse", "CloseManufacturingOrderWarehouseColumn"},
            {"U_Factor", "CloseManufacturingOrderFactorColumn"},
            {"U_Series", "CloseManufacturingOrderSeriesColumn"},
            {"U_BOMCode", "CloseManufacturingOrderBOMCodeColumn"},
            {"U_RtgCode", "CloseManufacturingOrderRtgCodeolumn"},
            {"U_OcrCode", "CloseManufacturingOrderOcrCodeColumn"},
            {"U_OcrCode2", "CloseManufacturingOrderOcrCode2Column"},
            {"U_OcrCode3", "CloseManufacturingOrderOcrCode3Column"},
            {"U_OcrCode4", "CloseManufacturingOrderOcrCode4Column"},
            {"U_OcrCode5", "CloseManufacturingOrderOcrCode5Column"},
            {"U_Project", "CloseManufacturingOrderProjectColumn"},
            {"U_PFVersion", "CloseManufacturingOrderPFVersionColumn"},
            {"U_PFDBVersion", "CloseManufacturingOrderPFDBVersionColumn"},
            {"U_Remarks", "CloseManufacturingOrderRemarksColumn"},
            {"U_Price", "CloseManufacturingOrderPriceColumn"},
            {"U_AbsManTime", "CloseManufacturingOrderAbsManTimeColumn"}
        };
        // Column UniqueIDs hidden by SetCellVisible after the data loads. DocEntry stays in the
        // data table even though it is not shown.
        private static List<string> nonVisibleFieldsList = new List<string>()
        {
            {"DocEntry"},
            {"Period"},
            {"Instance"},
            {"Series"},
            {"Handwrtten"},
            {"Canceled"},
            {"Object"},
            {"LogInst"},
            {"UserSign"},
            {"Transfered"},
            {"Status"},
            {"CreateDate"},
            {"CreateTime"},
            {"UpdateDate"},
            {"UpdateTime"},
            {"DataSource"},
            {"Type"},
            {"U_PFVersion"},
            {"U_PFDBVersion"}
        };

        // Every column becomes read-only except Close and Finish, which become checkboxes.
        // RowsHeader is hidden, and five columns get linked buttons. Each named column must exist
        // in the grid.
        private static void SetGridState(SAPbouiCOM.Grid morDataGrid)
        {
            List<string> exceptions = new List<string>()
            {
                "Close",
                "Finish"
            };

            SetAllColumnsEditable(morDataGrid, false, exceptions);

            SetColumnType(morDataGrid.Columns.Item("Close"), SAPbouiCOM.BoGridColumnType.gct_CheckBox);
            SetColumnType(morDataGrid.Columns.Item("Finish"), SAPbouiCOM.BoGridColumnType.gct_CheckBox);

            SetColumnVisible(morDataGrid.Columns.Item("RowsHeader"), false);

            // Linked object types are passed as string codes. U_Warehouse uses a different code
            // from the other four columns.
            SetColumnLinkedButton(morDataGrid.Columns.Item("U_ItemCode"), "4");
            SetColumnLinkedButton(morDataGrid.Columns.Item("DocNum"), "4");
            SetColumnLinkedButton(morDataGrid.Columns.Item("U_RtgCode"), "4");
            SetColumnLinkedButton(morDataGrid.Columns.Item("U_Warehouse"), "64");
            SetColumnLinkedButton(morDataGrid.Columns.Item("U_Revision"), "4");


            // Runs last, so the captions it strips are the ones SetGridColumnTranslation later may
            // replace.
            FixColumnNames(morDataGrid, "U_");
        }

        // Removes the prefix from every caption that starts with it, leaving other captions
        // unchanged.
        private static void FixColumnNames(SAPbouiCOM.Grid morDataGrid, string sequenceToRemove)
        {
            int columnsCount = morDataGrid.Columns.Count;

            var dt = morDataGrid.DataTable;

            string columnCaption = string.Empty;

            for (int i = 0; i < columnsCount; i++)
            {
                var column = morDataGrid.Columns.Item(i);
                var currentColumnCaption = column.TitleObject.Caption;

                if(currentColumnCaption.StartsWith(sequenceToRemove))
                {
                    // The first characters are skipped and the rest joined, e.g. "U_ItemCode"
                    // becomes "ItemCode".
                    columnCaption = currentColumnCaption.Skip(sequenceToRemove.Length).Select(x => x.ToString()).Aggregate((x, y) => x + y);
                    column.TitleObject.Caption = columnCaption;
                }
            }
        }

        // The column must be an edit-text column; SetGridState calls this only on columns it does
        // not turn into checkboxes.
        private static void SetColumnLinkedButton(
            SAPbouiCOM.GridColumn gridColumn,
            string objectType)
        {
            (gridColumn as SAPbouiCOM.EditTextColumn).LinkedObjectType = objectType;
        }

        // Sets Sortable on every column header whose UniqueID is not in exceptColumns.
        private static void SetAllColumnsSortable(
            SAPbouiCOM.GridColumns gridColumns,
            bool isSortable,
            List<string> exceptColumns)
        {
            foreach (SAPbouiCOM.GridColumn column in gridColumns)
            {
                string columnUid = column.UniqueID;

                if (!exceptColumns.Contains(columnUid))
                {
                    column.TitleObject.Sortable = isSortable;
                }
            }
        }

        private static void SetColumnVisible(
            SAPbouiCOM.GridColumn rowsHeaderColumn,
            bool isVisible)
        {
            rowsHeaderColumn.Visible = isVisible;
        }

        private static void SetColumnType(
            SAPbouiCOM.GridColumn column,
            SAPbouiCOM.BoGridColumnType gridColumnType)
        {
            column.Type = gridColumnType;
        }

        // Columns whose UniqueID is listed in exceptColumns keep their current editable state.
        private static void SetAllColumnsEditable(
            SAPbouiCOM.Grid morDataGrid,
            bool isEditable,
            List<string> exceptColumns)
        {
            foreach (SAPbouiCOM.GridColumn column in morDataGrid.Columns)
            {
                string columnUid = column.UniqueID;
                if (!exceptColumns.Contains(columnUid))
                {
                    SetColumnEditable(column, isEditable);
                }
            }
        }

        // Editability is set for the whole column, not for individual cells.
        private static void SetColumnEditable(SAPbouiCOM.GridColumn column, bool isEditable)
        {
            column.Editable = isEditable;
        }
    }
}
