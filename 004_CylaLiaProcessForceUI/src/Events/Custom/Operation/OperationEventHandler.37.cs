/*
 * Reacts to item events on the operation form: it opens linked master data forms, narrows
 * choose-from-list entries before a list opens, and writes the chosen values back after it closes.
 * Most handlers build an IOperation from the form with LoadFromForm, move to the line for the
 * clicked row (matrix row minus one), change it and push it back with LoadToForm. The respeopGrd
 * grid shows the PerRes data table, which holds only the @DORBEFEN_OPR3 rows for one U_OprRscCode.
 * Grid edits are copied back into that data source before the object is rebuilt or the filter
 * changes, and the matching rows are copied into the grid again afterwards. The frm field links
 * the two choose-from-list handlers, so the Before handler must have run for a form before its
 * After handler uses the field.
 */
using CylaLia.Core;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Operation;
using CylaLia.ProcessForce.API.Documents.SelectDistributionRule;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Events.Custom.SelectDistributionRule;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.ProcessForce.Tools;
using CylaLia.ProcessForce.API.Documents.DistributionRules;
using IMasterDataBean = SAPbouiCOM.Form;

namespace CylaLia.ProcessForce.UI.Events.Custom.Operation
{
    /// <summary>
    /// Handles item events only for forms of type DORBEFEN_Operation (HandleEvent repeats the same
    /// check).
    /// </summary>
    [EnableEvent("DORBEFEN_Operation")]
    public class OperationEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Form shared between handlers. OnChooseFromListBefore sets it, and so does
        /// OnValidateAfter when the operation code changes. OnChooseFromListAfter reads it without
        /// setting it, so it is null or points at an older form if no Before event came first.
        /// </summary>
        private Form frm;
        /// <summary>
        /// True only while ResourceIsDefaultCliced is rewriting the default check boxes, and reset
        /// in its finally block.
        /// </summary>
        private bool clicking;
        /// <summary>
        /// Sets up the resize layout and the restore helper once per handler instance, before any
        /// form event reaches OnFormResizeAfter.
        /// </summary>
        public OperationEventHandler()
        {
            isFormResizedForInitialization = true;
            ItemsToValidate = new List<string>();
            InitializeFormResizeInfo();
            formRestoreAdjHelper = new FormRestoreAdjustHelper();
        }

        #region FormResizing
        public void InitializeFormResizeInfo()
        {
            // The layout description is read from this XML path, and formresizer uses it in
            // OnFormResizeAfter.
            formresizer = new FormResizeInfo(@"UI/Forms/Custom/Operation/DORBEFEN_OperationForm.xml");
        }
        #endregion
        #region Overrides

        private string GetCodeFor(string tableName, string Field, string Value)
        {
            QueryManager qm = new QueryManager();
            qm.SimpleTableName = tableName;
            qm.SetSimpleResultFields("Code");
            qm.SetSimpleWhereFields(Field);
            // The recordset is disposed by the using block even when reading the field throws.
            using (var rs = qm.ExecuteSimpleParameters("", new object[] { Value }))
            {
                if (rs.RecordCount == 0)
                    return "";
                return rs.Fields.Item("Code").Value;
            }

        }
        /// <summary>
        /// Handles the link arrows in the Parameters and Resources matrices and in the respeopGrd
        /// grid. Each branch resolves the linked value to its Code key with GetCodeFor, opens the
        /// matching master data form and cancels the default link handling with
        /// SetBubbleEvent(false). Columns not listed here fall through with the event still
        /// bubbling.
        /// </summary>
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            var UID = itemEvent.ItemUID;

            switch (UID)
            {
                case "Parameters":
                    if (itemEvent.ColUID == "ResCodCol")
                    {
                        // The object is rebuilt from the form on each click, so unsaved edits in
                        // the row are what get looked up.
                        IOperation obj = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Operation) as IOperation;
                        obj.LoadFromForm(form);
                        obj.OperationProperties.SetCurrentLine(itemEvent.Row - 1);

                        string code = GetCodeFor("@DORBEFEN_OPRO", "U_OprPrpCode", obj.OperationProperties.U_PrpCode);
                        IMasterDataBean masterDataForm = FormOpener.OpenMasterDataForm("DORBEFEN_16", code, ObjectTypes.OperationProperties);
                        // The code field of the opened form is disabled, so the record reached
                        // through the link cannot be rekeyed there.
                        masterDataForm.Items.Item("oprCodBox").Enabled = false;
                        this.SetBubbleEvent(false);

                    }
                    else if (itemEvent.ColUID == "WordCodCol")
                    {
                        IOperation obj = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Operation) as IOperation;
                        obj.LoadFromForm(form);
                        obj.OperationProperties.SetCurrentLine(itemEvent.Row - 1);
                        string code = GetCodeFor("@DORBEFEN_OWRD", "U_WordCode", obj.OperationProperties.U_WordCode);

                        FormOpener.OpenMasterDataForm("DORBEFEN_34", code, ObjectTypes.Words);
                        this.SetBubbleEvent(false);
                    }
                    break;

                case "Resources":
                    if (itemEvent.ColUID == "ResCodCol")
                    {
                        IOperation obj = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Operation) as IOperation;
                        obj.LoadFromForm(form);
                        obj.OperationResources.SetCurrentLine(itemEvent.Row - 1);
                        string code = GetCodeFor("@DORBEFEN_ORSC", "U_RscCode", obj.OperationResources.U_RscCode);

                        IMasterDataBean masterDataForm = FormOpener.OpenMasterDataForm("DORBEFEN_12", code, ObjectTypes.Resources);
                        masterDataForm.Items.Item("rscCodBox").Enabled = false;
                        this.SetBubbleEvent(false);

                    }
                    else if (itemEvent.ColUID == "MacCodCol")
                    {
                        IOperation obj = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Operation) as IOperation;
                        obj.LoadFromForm(form);
                        obj.OperationResources.SetCurrentLine(itemEvent.Row - 1);
                        // A machine is itself a resource, so its code is looked up in the same
                        // table and opened in the same resource form as the resource column.
                        string code = GetCodeFor("@DORBEFEN_ORSC", "U_RscCode", obj.OperationResources.U_MachineCode);

                        IMasterDataBean masterDataForm = FormOpener.OpenMasterDataForm("DORBEFEN_12", code, ObjectTypes.Resources);
                        masterDataForm.Items.Item("rscCodBox").Enabled = false;
                        this.SetBubbleEvent(false);

                    }

                    else if (itemEvent.ColUID.Equals("OcrCodeDS"))
                    {
                        var parentForm = application.Forms.Item(itemEvent.FormUID);
                        // The distribution rule column does not open a master data form. The
                        // select-distribution-rule handler is given the operation object type, the
                        // matrix name, the row and the parent form instead.
                        SelectDistributionRuleEventHandler.DispatchDistributionRuleFormFromYellowArrowMatrix(ObjectTypes.Operation, "Resources", itemEvent.Row, parentForm, itemEvent.CurrentForm.UniqueID, Convert.ToString(Objects.Resources));

                        this.SetBubbleEvent(false, "");
                    }
                    break;
                case "respeopGrd":
                    if (itemEvent.ColUID == "U_PrpCode")
                    {
                        var matrix = form.Items.Item("respeopGrd").Specific as Grid;
                        // The grid can be sorted, so the visual row is turned into a data table
                        // row before the value is read.
                        int row = matrix.GetDataTableRowIndex(itemEvent.Row);
                        string code = GetCodeFor("@DORBEFEN_OPRR", "U_RscPrpCode", matrix.DataTable.GetValue("U_PrpCode", row));

                        IMasterDataBean masterDataForm = FormOpener.OpenMasterDataForm("DORBEFEN_17", code, ObjectTypes.RecourceProperties);
                        masterDataForm.Items.Item("rscCodBox").Enabled = false;
                        this.SetBubbleEvent(false);

                    } else if (itemEvent.ColUID == "U_WordCode")
                    {
                        var matrix = form.Items.Item("respeopGrd").Specific as Grid;
                        var row = matrix.GetDataTableRowIndex(itemEvent.Row);
                        string code = GetCodeFor("@DORBEFEN_OWRD", "U_WordCode", matrix.DataTable.GetValue("U_WordCode", row));
                        FormOpener.OpenMasterDataForm("DORBEFEN_34", code, ObjectTypes.Words);
                        this.SetBubbleEvent(false);
                    }
                    break;
            }
        }
        /// <summary>
        /// Uses the "Load" user data source as a countdown of matrix loads to suppress. While it is
        /// positive, each load event is cancelled and the value drops by one. For example, "2"
        /// cancels the next two loads (2 to 1, 1 to 0) and the third load goes ahead. A missing
        /// data source or a non-numeric value throws inside the try, the exception is swallowed,
        /// and the load proceeds.
        /// </summary>
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var frm = ConnectionHolder.Application.Forms.Item(FormUID);
            try
            {

                var loaded = Convert.ToInt32(frm.DataSources.UserDataSources.Item("Load").Value);
                if (loaded > 0)
                {
                    this.SetBubbleEvent(false);
                    frm.DataSources.UserDataSources.Item("Load").Value = (loaded - 1).ToString();
                }
            }
            catch
            {

            }
        }
        /// <summary>
        /// Narrows what each choose-from-list offers by setting conditions just before it opens. It
        /// also stores the form in frm for OnChooseFromListAfter, so this assignment must stay
        /// ahead of any branch that can return early.
        /// </summary>
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            frm = itemEvent.CurrentForm;
            var cfl = itemEvent.CFL_Event;
            switch (cfl.ChooseFromListUID)
            {
                case "CFL_WordCode":

                    {
                        // Words are limited to those linked to the operation property on the
                        // current Parameters row.
                        IOperation obj = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Operation) as IOperation;
                        obj.LoadFromForm(frm);
                        obj.OperationProperties.SetCurrentLine(itemEvent.Row - 1);
                        var resProp = obj.OperationProperties.U_PrpCode;

                        var conditions = new List<string>();

                        // Each record in the recordset becomes one allowed U_WordCode value, so
                        // duplicates in the query result give duplicate conditions.
                        using (var rs = CylaLia.ProcessForce.API.Queries.Query.TechnologyQueries.GetOperationPropertyWordsCodes("", resProp))
                        {
                            //add codes for each PropertyCode record
                            for (int i = 0; i < rs.RecordCount; i++)
                            {
                                conditions.Add(rs.Fields.Item("U_WordCode").Value);
                                rs.MoveNext();
                            }
                        }
                        // With no linked words the list is not opened at all. The conditions call
                        // below still runs, with an empty array.
                        if (conditions.Count == 0)
                        {
                            this.SetBubbleEvent(false);
                        }
                        //add all property codes to condition list
                        frm.ChooseFromLists.Item(cfl.ChooseFromListUID).SetConditions(ChooseFromListConditionTools.AddConditions(conditions.ToArray(), "U_WordCode"));

                    }
                    break;
                case "CFL_ResourcePropertiesWordCode":
                    {
                        var dt = frm.DataSources.DataTables.Item("PerRes");
                        // The property code comes from the grid row that raised the list, mapped
                        // to its PerRes row because the grid can be sorted.
                        string resProp = dt.GetValue("U_PrpCode", (frm.Items.Item("respeopGrd").Specific as Grid).GetDataTableRowIndex(cfl.Row));


                        var conditions = new List<string>();

                        using (var rs = CylaLia.ProcessForce.API.Queries.Query.TechnologyQueries.GetResourcePropertyWordsCodes("", resProp))
                        {
                            //add codes for each record
                            for (int i = 0; i < rs.RecordCount; i++)
                            {
                                conditions.Add(rs.Fields.Item("U_WordCode").Value);
                                rs.MoveNext();
                            }
                        }
                        if (conditions.Count == 0)
                        {
                            this.SetBubbleEvent(false);
                        }
                        //add all property codes to condition list
                        frm.ChooseFromLists.Item(cfl.ChooseFromListUID).SetConditions(ChooseFromListConditionTools.AddConditions(conditions.ToArray(), "U_WordCode"));

                    }
                    break;

                // For resource property lists, every non-empty U_PrpCode already in the PerRes
                // grid becomes a NOT_EQUAL condition, and the conditions are joined by AND. For
                // example, grid rows A, blank and B give U_RscPrpCode <> A AND U_RscPrpCode <> B,
                // so a property cannot be chosen twice for the shown resource.
                case "CFL_4":
                case "CFL_5":
                    {
                        var chfl = frm.ChooseFromLists.Item(cfl.ChooseFromListUID);
                        var dt = frm.DataSources.DataTables.Item("PerRes");
                        var conditions = new List<string>();
                        for (int i = 0; i < dt.Rows.Count; i++)
                        {
                            // Blank property codes, such as an empty trailing row, are skipped so
                            // they do not become a condition.
                            string val = dt.GetValue("U_PrpCode", i).Trim();
                            if (!string.IsNullOrEmpty(val))
                            {
                                conditions.Add(val);
                            }
                        }
                        chfl.SetConditions(ChooseFromListConditionTools.AddConditions(conditions.ToArray(), "U_RscPrpCode", BoConditionOperation.co_NOT_EQUAL, BoConditionRelationship.cr_AND));
                    }
                    break;

                // Same exclusion for operation properties, read from the @DORBEFEN_OPR1 rows held by
                // the form.
                case "CFL_PropCode":
                case "CFL_PropName":
                    {
                        var chfl = frm.ChooseFromLists.Item(cfl.ChooseFromListUID);
                        var dbs = frm.DataSources.DBDataSources.Item("@DORBEFEN_OPR1");
                        var conditions = new List<string>();

                        // DBDataSource.Size counts every record held by the form, including an
                        // empty trailing row, which the IsNullOrEmpty check skips.
                        for (int i = 0; i < dbs.Size; i++)
                        {
                            string val = dbs.GetValue("U_PrpCode", i).Trim();
                            if (!string.IsNullOrEmpty(val))
                            {
                                conditions.Add(val);
                            }
                        }
                        chfl.SetConditions(ChooseFromListConditionTools.AddConditions(conditions.ToArray(), "U_OprPrpCode", BoConditionOperation.co_NOT_EQUAL, BoConditionRelationship.cr_AND));
                    }
                    break;

                // The machine list offers only resources that are already on the Resources tab
                // with type "M" and that also have U_Activity "A" in @DORBEFEN_ORSC.
                case "CFL_MacCode":
                    {
                        var chfl = frm.ChooseFromLists.Item(cfl.ChooseFromListUID);
                        var dbs = frm.DataSources.DBDataSources.Item("@DORBEFEN_OPR2");
                        dbs.Offset = 0;
                        var conditions = new List<string>();
                        for (int i = 0; i < dbs.Size; i++)
                        {
                            // U_RscType is trimmed before the comparison, so padded values such as
                            // "M " still count as machines.
                            var sel = dbs.GetValue("U_RscType", i).Trim();
                            if (sel == "M")
                            {
                                conditions.Add(dbs.GetValue("U_RscCode", i).Trim());
                            }
                        }

                        // The codes of the machine lines are passed as an IN list, and the query
                        // keeps only those whose U_Activity is "A".
                        var newConditions = new List<string>();
                        QueryManager qm = new QueryManager();
                        qm.SimpleTableName = "@DORBEFEN_ORSC";
                        qm.SetSimpleWhereFields("U_Activity", "U_RscCode");
                        qm.SetSimpleResultFields("U_RscCode");
                        using (var rs = qm.ExecuteSimpleParameters("", "A", QueryManager.GenerateSqlInStatment(conditions)))
                        {
                            for (int i = 0; i < rs.RecordCount; i++)
                            {
                                newConditions.Add(rs.Fields.Item(0).Value.ToString());
                                rs.MoveNext();
                            }

                        }

                        // The remaining codes are added with no operator argument, unlike the
                        // exclusion lists above that pass co_NOT_EQUAL.
                        chfl.SetConditions(ChooseFromListConditionTools.AddConditions(newConditions.ToArray(), "U_RscCode"));
                    }
                    break;
                case "CFLOcrCodeI":
                    {
                        // When UseMultiDimensions returns 0, the standard list is replaced by the
                        // select-distribution-rule form and the event is cancelled. Any other
                        // value lets the standard list open.
                        int multiDimensions = DistributionRules.UseMultiDimensions();
                        if (multiDimensions == 0)
                        {
                            OpenSelectDistributionRuleForm(cfl.ChooseFromListUID, itemEvent.Row, itemEvent.FormUID, ref itemEvent);
                            this.SetBubbleEvent(false, "");
                        }
                        else
                        {
                            CylaLia.ProcessForce.API.Documents.DistributionRules.DistributionRules.UseMultiDimensions();
                        }

                        break;
                    }
                case "CFL_ResCode":
                case "CFL_ResName":
                    {

                        // Unlike the machine list, this one is not limited to the resources
                        // already on the form: every resource with U_Activity "A" is offered.
                        var chfl = frm.ChooseFromLists.Item(cfl.ChooseFromListUID);
                        var conditions = new List<string>();

                        QueryManager qm = new QueryManager();
                        qm.SimpleTableName = "@DORBEFEN_ORSC";
                        qm.SetSimpleWhereFields("U_Activity");
                        qm.SetSimpleResultFields("U_RscCode");
                        using (var rs = qm.ExecuteSimpleParameters("", "A"))
                        {
                            for (int i = 0; i < rs.RecordCount; i++)
                            {
                                conditions.Add(rs.Fields.Item(0).Value.ToString());
                                rs.MoveNext();
                            }

                        }

                        chfl.SetConditions(ChooseFromListConditionTools.AddConditions(conditions.ToArray(), "U_RscCode"));
                    }
                    break;
            }
        }

        /// <summary>
        /// Fills distribution rules for one Resources row. It first tries codes already typed into
        /// the matrix row and writes them into the object through
        /// SelectDistributionRuleEventHandler. If there are none, or they could not be set, it
        /// opens the DORBEFEN_SDRF form and preloads it with the row's five current dimension
        /// codes.
        /// </summary>
        private void OpenSelectDistributionRuleForm(string cflUID, int row, string ParentForm, ref PItemEvent itemEvent)
        {
            Form FirstForm = base.application.Forms.Item(ParentForm);
            //if the distribution rules were already assigned using the yellow arrow
            string InsertedOcrCodes = SelectDistributionRuleEventHandler.GetInsertedOcrCodesFromMatrix(itemEvent);
            var SetedOcrCodesIntoUdo = false;
            if (!string.IsNullOrEmpty(InsertedOcrCodes))
            {
                // Typed codes are written back only for the Resources matrix. For any other item
                // SetedOcrCodesIntoUdo stays false, so the selection form opens instead.
                if (itemEvent.ItemUID.Equals("Resources"))
                {
                    SetedOcrCodesIntoUdo = SelectDistributionRuleEventHandler.SetOcrCodesIntoUdoAndDisplayOnMatrix(ObjectTypes.Operation, "Resources", row, FirstForm, InsertedOcrCodes);
                }

            }

            if (string.IsNullOrEmpty(InsertedOcrCodes) || (!SetedOcrCodesIntoUdo))
            {
                // The form just loaded is taken from Forms.ActiveForm, so nothing may activate
                // another form between the load and the next statement.
                FormDispatcher.Dispatch("DORBEFEN_SDRF").LoadForm();

                Form OpenedForm = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    OpenedForm.Freeze(true);


                    // The parent form UID, the row and the object kind are stored in the opened
                    // form's user data sources so its own handler can find where to write the
                    // result.
                    OpenedForm.DataSources.UserDataSources.Item("BaseFormDS").ValueEx = ParentForm;

                    OpenedForm.DataSources.UserDataSources.Item("BaseRowDS").ValueEx = row.ToString();
                    List<string> SelectedOcrCodes = new List<string>();
                    IOperation baseObj = UdoFactoryClass.CreateDocument("", ObjectTypes.Operation);
                    baseObj.LoadFromForm(ConnectionHolder.Application.Forms.Item(ParentForm));
                    OpenedForm.DataSources.UserDataSources.Item("BaseObjDS").ValueEx = Convert.ToString(Objects.Resources);
                    baseObj.OperationResources.SetCurrentLine(row - 1);
                    SelectedOcrCodes.Add(baseObj.OperationResources.U_OcrCode);
                    SelectedOcrCodes.Add(baseObj.OperationResources.U_OcrCode2);
                    SelectedOcrCodes.Add(baseObj.OperationResources.U_OcrCode3);
                    SelectedOcrCodes.Add(baseObj.OperationResources.U_OcrCode4);
                    SelectedOcrCodes.Add(baseObj.OperationResources.U_OcrCode5);

                    // All five dimension codes are passed in order 1 to 5, blanks included, so
                    // each value stays at its dimension's position.
                    SelectDistributionRuleEventHandler.LoadDistributionRules(OpenedForm, SelectedOcrCodes.ToArray());
                }
                finally
                {
                    // Unfreezing and cancelling the bubble sit in finally, so they run even when
                    // filling the opened form throws.
                    OpenedForm.Freeze(false);
                    this.SetBubbleEvent(false, "");
                }

            }

        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "TstPrNLnk")
            {
                try
                {
                    var frm = itemEvent.CurrentForm;
                    IOperation obj = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Operation) as IOperation;
                    obj.LoadFromForm(frm);
                    this.SetBubbleEvent(false);
                    var key = QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_OTCL", "Code", "U_TestPrclCode", obj.U_TestProtocolNo);
                    if (!string.IsNullOrEmpty(key))
                    {
                        FormOpener.OpenMasterDataForm("DORBEFEN_51", key, ObjectTypes.TestProtocol);
                    }
                }
                catch (Exception e)
                {
                    ExceptionHandler.RegisterError(e.Message, true, e);
                }
            }
        }
        /// <summary>
        /// After a click on the cycle check box in a Resources row, the cycle capacity cell of that
        /// row is made editable or locked to match the box. SwitchPanel then runs for every item
        /// press, so tab clicks are handled here as well.
        /// </summary>
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID.Equals("Resources") && itemEvent.ColUID.Equals("HCycCol"))
            {
                Form frm = itemEvent.CurrentForm;
                int row = itemEvent.Row;
                Matrix matrix = frm.Items.Item("Resources").Specific as Matrix;
                bool hasCycleCheckBox = ((CheckBox)matrix.Columns.Item("HCycCol").Cells.Item(row).Specific).Checked;
                // GetCyclesCapacityColumnNumber counts from 1 and the pre-decrement turns the
                // count into a 0-based index. For example, a CycCapCol in third place gives 3,
                // then 2, the same index that GetCycleCapacityColumnNumber returns.
                int cycCapacityCol = GetCyclesCapacityColumnNumber(matrix);
                CommonSetting oSetting = matrix.CommonSetting;
                if (hasCycleCheckBox)
                {
                    oSetting.SetCellEditable(row, --cycCapacityCol, true);
                }
                else if (!hasCycleCheckBox)
                {
                    oSetting.SetCellEditable(row, --cycCapacityCol, false);
                }
            }
            this.SwitchPanel(ref itemEvent);
        }
        /// <summary>
        /// Returns the 1-based position of CycCapCol among the matrix columns, or -1 when no column
        /// has that UniqueID.
        /// </summary>
        private int GetCyclesCapacityColumnNumber(Matrix matrix)
        {
            int itr = 0;
            foreach (Column column in matrix.Columns)
            {
                ++itr;
                if (column.UniqueID.Equals("CycCapCol"))
                {
                    return itr;
                }
            }
            return -1;
        }
        /// <summary>
        /// Used by MoveToDataTable to fill the property name for each copied row.
        /// </summary>
        private string getPrpName(string prpCode)
        {
            return ItemUtils.Technology.GetOperationPropertyName("", prpCode);
        }
        /// <summary>
        /// Only a real change of the resource combo box rebuilds the grid, and the form stays
        /// frozen during the rebuild so it is redrawn once. The finally block unfreezes it even
        /// when the rebuild throws.
        /// </summary>
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "resCbx" && itemEvent.ItemChanged)
            {
                Form frm = itemEvent.CurrentForm;
                try
                {
                    frm.Freeze(true);
                    ResourceComboBoxChanged(frm);
                }
                finally
                {
                    frm.Freeze(false);
                }
            }
        }

        /// <summary>
        /// Makes the given Matrix row the only checked one in defCol. With 4 rows and row 2, rows
        /// 1, 3 and 4 are unchecked and row 2 is checked. A click on the last row (row equal to
        /// RowCount) returns without changing anything.
        /// </summary>
        private void ResourceIsDefaultCliced(Form frm, int row)
        {
            Matrix mtx = frm.Items.Item("Resources").Specific as Matrix;
            if (row == mtx.RowCount)
            {
                return;
            }
            try
            {
                clicking = true;
                frm.Freeze(true);
                // Matrix cells are 1-based, so the loop runs from 1 through RowCount.
                for (int i = 1; i < mtx.RowCount + 1; i++)
                {
                    ((CheckBox)mtx.GetCellSpecific("defCol", i)).Checked = (row == i);
                }
            }
            finally
            {
                clicking = false;
                frm.Freeze(false);
            }
        }
        private void ResourceComboBoxChanged(Form frm)
        {
            var dbs = frm.DataSources.DataTables.Item("PerRes");
            string comboValue = frm.DataSources.UserDataSources.Item("OPRRsc").Value.Trim();
            var dbs2 = frm.DataSources.DBDataSources.Item("@DORBEFEN_OPR3");
            var fieldNames = new List<string> { "U_OprRscCode" };
            // Uses the same field lists as the save in OnChooseFromListAfter, U_OprRscCode and
            // U_LineNum.
            DataTableDbDataSourceTools.CopyDataTableToDBDataSource(dbs, dbs2, fieldNames, new List<string> { "U_LineNum" });
            dbs.Rows.Clear();
            // An empty combo value or "0" means no resource is chosen, so the grid is left empty.
            if (comboValue == "" || comboValue == "0")
            {
                return;
            }
            var additionalConditions = new Dictionary<string, string>();
            additionalConditions.Add("U_OprRscCode", comboValue);
            // Only OPR3 rows whose U_OprRscCode equals the combo value are copied into PerRes.
            DataTableDbDataSourceTools.CopyDbDataSourceToDataTable(dbs, dbs2, additionalConditions);

            FillResPropname(frm);
            FillResWordName(frm);
        }

        private void MoveToDataTable(DataTable datat, string comboValue, DBDataSource dbdatas)
        {
            int rowindex = 0;
            for (int i = 0; i < dbdatas.Size; i++)
            {
                if (Convert.ToInt32(dbdatas.GetValue("U_OprRscCode", i)) == Convert.ToInt32(comboValue))
                {
                    datat.Rows.Add();
                    string prpCode = dbdatas.GetValue("U_PrpCode", i);
                    datat.SetValue("PrpCode", rowindex, prpCode);
                    datat.SetValue("RscOprCode", rowindex, dbdatas.GetValue("U_OprRscCode", i));
                    datat.SetValue("PrpName", rowindex, getPrpName(prpCode));
                    datat.SetValue("PrpConType", rowindex, dbdatas.GetValue("U_PrpConType", i));
                    datat.SetValue("PrpConValue", rowindex, dbdatas.GetValue("U_PrpConValue", i));
                    datat.SetValue("PrpConValueTo", rowindex, dbdatas.GetValue("U_PrpConValueTo", i));
                    rowindex++;
                }
            }

        }
        /// <summary>
        /// Writes the condition type, value and upper value of each datat row into the first record
        /// of dbdatas with the same property code and U_OprRscCode. A datat row with no matching
        /// record is ignored, and later matching records are not changed.
        /// </summary>
        private void SaveToDbDataSource(DataTable datat, DBDataSource dbdatas)
        {
            for (int i = 0; i < datat.Rows.Count; i++)
            {//search for proper property line in dbdatasource
                int prpOprCode = Convert.ToInt32(datat.GetValue("RscOprCode", i));
                string prpCode = datat.GetValue("PrpCode", i);
                for (int k = 0; k < dbdatas.Size; k++)
                {
                    string currentStateDBPrpCode = dbdatas.GetValue("U_PrpCode", k).Trim();
                    int currentStateDBPrpOprCode = Convert.ToInt32(dbdatas.GetValue("U_OprRscCode", k));
                    if (prpCode == currentStateDBPrpCode && currentStateDBPrpOprCode == prpOprCode)
                    {//at the right property line

                        // The condition type is trimmed before it is stored, while the two values
                        // are copied exactly as read.
                        dbdatas.SetValue("U_PrpConType", k, ((string)datat.GetValue("PrpConType", i)).Trim());
                        dbdatas.SetValue("U_PrpConValue", k, datat.GetValue("PrpConValue", i));
                        dbdatas.SetValue("U_PrpConValueTo", k, datat.GetValue("PrpConValueTo", i));
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Clears outdb and copies every field of each indb record whose trimmed U_ResCode equals
        /// ResCode, packing the copies from row 0 up. For example, records with R1, R2, R1 and
        /// ResCode R1 give two output rows. Field values are trimmed and matched by field position,
        /// so both data sources need the same field order.
        /// </summary>
        private void CopyDataSources(DBDataSource indb, ref DBDataSource outdb, string ResCode)
        {
            outdb.Clear();
            int r = 0;
            for (int i = 0; i < indb.Size; i++)
            {
                if (indb.GetValue("U_ResCode", i).Trim() == ResCode)
                {
                    outdb.InsertRecord(r);
                    for (int f = 0; f < indb.Fields.Count; f++)
                    {// eg. copying the value of the field in the indb's ith row onto the rth row of the outb
                        string val = indb.GetValue(f, i).Trim();
                        outdb.SetValue(f, r, val);
                    }
                    r++;
                }
            }
        }

        private bool LoadAttributesToSeperateForm(IOperation operUdo, Form frm, string ResCode)
        {
            return false;
        }

        /// <summary>
        /// Reacts to changed values. A new operation code reloads the object from the form and
        /// writes it back, so the rest of the form follows the new code. An edited distribution
        /// rule cell in Resources clears that row's dimension codes through the
        /// select-distribution-rule handler.
        /// </summary>
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemChanged)
            {
                if (itemEvent.ItemUID == "oprCodBox")
                {
                    // The form is also stored in the shared frm field and passed to LoadFromForm
                    // through it.
                    this.frm = itemEvent.CurrentForm;
                    IOperation obj = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Operation) as IOperation;
                    obj.LoadFromForm(frm, true);
                    obj.LoadToForm(frm);

                }
                if (itemEvent.ItemChanged && itemEvent.ItemUID.Equals("Resources"))
                {
                    if (itemEvent.ColUID.Equals("OcrCodeDS"))
                    {
                        var parentForm = application.Forms.Item(itemEvent.FormUID);
                        SelectDistributionRuleEventHandler.CleanOcrCodesMatrix(ObjectTypes.Operation, "Resources", itemEvent.Row, parentForm);
                    }
                }
            }
        }
        /// <summary>
        /// Lets every validate event continue, whatever an earlier handler may have set.
        /// </summary>
        public override void OnValidateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.SetBubbleEvent(true);
        }
        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
        #endregion

        #region OperationsLogic

        /// <summary>
        /// For every PerRes row, fills PrpName from the row's U_PrpCode using
        /// GetResourcePropertyName.
        /// </summary>
        public static void FillResPropname(Form frm)
        {
            DataTableDbDataSourceTools.FillDynamicValuesForDataTable(frm.DataSources.DataTables.Item("PerRes"), "U_PrpCode",
                "PrpName", GetResourcePropertyName);
        }

        /// <summary>
        /// Static so it can be handed as a lookup to FillDynamicValuesForDataTable.
        /// </summary>
        public static string GetResourcePropertyName(string propertiesCode)
        {
            return ItemUtils.Technology.GetResourcePropertyName("", propertiesCode);
        }

        /// <summary>
        /// For every PerRes row, fills U_WordName from the row's U_WordCode using
        /// GetResourceWordName.
        /// </summary>
        public static void FillResWordName(Form frm)
        {
            DataTableDbDataSourceTools.FillDynamicValuesForDataTable(frm.DataSources.DataTables.Item("PerRes"), "U_WordCode",
                "U_WordName", GetResourceWordName);
        }

        public static string GetResourceWordName(string wordCode)
        {
            return ItemUtils.Technology.GetWordName("", wordCode);
        }

        #endregion

        #region event-overrides
        /// <summary>
        /// Skips all work while the restore helper reports that resize handling is turned off.
        /// Otherwise the helper sees the resize first, and the layout from the XML description is
        /// applied only to a visible form.
        /// </summary>
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (formRestoreAdjHelper.DisableEventAfterResize)
                return;

            Form frm = itemEvent.CurrentForm;
            formRestoreAdjHelper.OnFormResize(frm, ref itemEvent);
            if (frm.Visible)
            {
                formresizer.Resize(ref frm);
            }
        }

        #endregion

        /// <summary>
        /// Applies the values picked in a choose-from-list to the operation. Grid edits are saved
        /// and the object is rebuilt from the form, and each list writes into its own line. The
        /// object is then loaded back, except for CFL_4 and CFL_5, which refresh the form
        /// themselves. A form in OK mode is switched to update mode. It uses the frm field from
        /// OnChooseFromListBefore, and only a UDOException is shown in the status bar; other
        /// exceptions propagate after the finally block unfreezes the form.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                frm.Freeze(true);
                var cfl = itemEvent.CFL_Event;
                // A closed list without a choice gives null. Returning here still runs the finally
                // block, so the form is unfrozen.
                if (cfl.SelectedObjects == null)
                {
                    return;
                }
                var isFormUpdateNeeded = true;
                var dt = frm.DataSources.DataTables.Item("PerRes");
                var dbsc = frm.DataSources.DBDataSources.Item("@DORBEFEN_OPR3");
                // Grid edits are saved to @DORBEFEN_OPR3 before LoadFromForm, so the object built
                // next includes them.
                DataTableDbDataSourceTools.CopyDataTableToDBDataSource(dt, dbsc,
                    new List<string> { "U_OprRscCode" }, new List<string> { "U_LineNum" });
                IOperation obj = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Operation) as IOperation;
                obj.LoadFromForm(frm, true);
                switch (cfl.ChooseFromListUID)
                {
                    case "CFL_WordCode":
                        try
                        {
                            var cflres = cfl.SelectedObjects;
                            itemEvent.CurrentForm.Freeze(true);
                            // Only the first selected word is used, even if more are chosen.
                            string value = cflres.GetValue("U_WordCode", 0).ToString();
                            obj.OperationProperties.SetCurrentLine(itemEvent.Row - 1);
                            obj.OperationProperties.U_WordCode = value;
                            obj.LoadToForm(frm);
                            // A form in add mode stays in add mode, and any other mode becomes
                            // update mode so the change can be saved.
                            if (frm.Mode != BoFormMode.fm_ADD_MODE)
                            {
                                frm.Mode = BoFormMode.fm_UPDATE_MODE;
                            }

                        }
                        finally
                        {
                            itemEvent.CurrentForm.Freeze(false);
                        }

                        break;

                    case "CFL_ResourcePropertiesWordCode":
                        try
                        {
                            var cflres = cfl.SelectedObjects;
                            itemEvent.CurrentForm.Freeze(true);
                            string value = cflres.GetValue("U_WordCode", 0).ToString();
                            string valueName = cflres.GetValue("U_WordName", 0).ToString();
                            var dt3 = frm.DataSources.DataTables.Item("PerRes");
                            // The grid row is mapped to its data table row, then matched to its
                            // object line through U_OprRscCode and U_LineNum, because grid and object
                            // order can differ. The name goes only into the grid, as a display value.
                            int dtRow = (frm.Items.Item("respeopGrd").Specific as Grid).GetDataTableRowIndex(cfl.Row);
                            int lineNumForInsert = dt3.GetValue("U_LineNum", dtRow);
                            int oprRscCode = dt3.GetValue("U_OprRscCode", dtRow);
                            // If no object line matches, only the grid gets the new word and the
                            // object line stays unchanged.
                            var prop = obj.OperationResourceProperties.FirstOrDefault(p => p.U_OprRscCode == oprRscCode && p.U_LineNum == lineNumForInsert);
                            if (prop != null)
                            {
                                prop.U_WordCode = value;
                            }
                            dt3.SetValue("U_WordCode", dtRow, value);
                            dt3.SetValue("U_WordName", dtRow, valueName);
                            // With isFormUpdateNeeded still true, the object is loaded to the form
                            // again after the switch.
                            obj.LoadToForm(frm);
                            if (frm.Mode != BoFormMode.fm_ADD_MODE)
                            {
                                frm.Mode = BoFormMode.fm_UPDATE_MODE;
                            }

                        }
                        finally
                        {
                            itemEvent.CurrentForm.Freeze(false);
                        }

                        break;
                    case "CFL_MacCode":
                        // The machine code is set only on the object line. The LoadToForm after
                        // the switch puts it on the form.
                        var code = cfl.SelectedObjects.GetValue("U_RscCode", 0);

                        obj.OperationResources.SetCurrentLine(cfl.Row - 1);
                        obj.OperationResources.U_MachineCode = code;
                        break;
                    case "CFL_PropCode":
                        for (int i = 0; i < cfl.SelectedObjects.Rows.Count; i++)
                        {
                            string code1 = cfl.SelectedObjects.GetValue("U_OprPrpCode", i);
                            if (i == 0)
                            {
                                //use edited line
                                obj.OperationProperties.SetCurrentLine(cfl.Row - 1 + i);
                            }
                            else
                            {//create next lines
                                obj.OperationProperties.Add();
                            }

                            obj.OperationProperties.U_PrpCode = code1;
                            obj.OperationProperties.U_PrpConType = ConditionType.E;
                        }
                        break;
                    case "CFL_PropName":
                        for (int i = 0; i < cfl.SelectedObjects.Rows.Count; i++)
                        {
                            string code1 = cfl.SelectedObjects.GetValue("U_OprPrpCode", i);
                            if (i == 0)
                            {
                                //use edited line
                                obj.OperationProperties.SetCurrentLine(cfl.Row - 1 + i);
                            }
                            else
                            {//create next lines
                                obj.OperationProperties.Add();
                            }

                            obj.OperationProperties.U_PrpCode = code1;
                            obj.OperationProperties.U_PrpConType = ConditionType.E;
                        }
                        break;
                    // Resource lists follow the same pattern: the first resource fills the edited
                    // line and each further one adds a line. A code the object rejects is shown in
                    // the status bar and the line's code is set to empty. After the form is
                    // refreshed, cycle capacity cells are locked from the event row up to, but not
                    // including, the last row, wherever the cycle box is unchecked.
                    case "CFL_ResCode":
                    case "CFL_ResName":
                        {
                            Matrix matrix = frm.Items.Item("Resources").Specific as Matrix;
                            var row = itemEvent.Row;
                            CommonSetting oSetting = matrix.CommonSetting;
                            for (int i = 0; i < cfl.SelectedObjects.Rows.Count; i++)
                            {
                                string code1 = cfl.SelectedObjects.GetValue("U_RscCode", i);
                                if (i == 0)
                                {
                                    //use edited line
                                    obj.OperationResources.SetCurrentLine(cfl.Row - 1 + i);
                                }
                                else
                                {//create next lines
                                    obj.OperationResources.Add();
                                }
                                try
                                {
                                    obj.OperationResources.U_RscCode = code1;
                                }
                                catch (Exception ex)
                                {
                                    ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                                    obj.OperationResources.U_RscCode = string.Empty;
                                }
                            }
                            // The form is refreshed here, before the matrix is read, so the check
                            // box states below come from the new lines.
                            obj.LoadToForm(frm);

                            int rows = matrix.RowCount;
                            var oCol = matrix.Columns.Item("HCycCol");
                            // The 0-based index is passed to SetCellEditable, just as in
                            // OnItemPressedAfter.
                            var cycCapacityCol = GetCycleCapacityColumnNumber(matrix);
                            // With RowCount 5 and event row 2, rows 2, 3 and 4 are checked and row
                            // 5 is not.
                            for (int i = row; i < rows; i++)
                            {
                                var currentRow = i;
                                string isChecked = ((CheckBox)oCol.Cells.Item(currentRow).Specific).Checked ? "Y" : "N";
                                var newCurrentRow = i;
                                if (isChecked.Equals("N"))
                                {
                                    oSetting.SetCellEditable(newCurrentRow, cycCapacityCol, false);
                                }
                            }

                        }
                        break;


                    // Each of these lists sets one field of the current Resources line: PrjCode
                    // becomes the project, and OcrCode becomes the dimension with the matching
                    // number.
                    case "CFL_Project":
                        obj.OperationResources.SetCurrentLine(itemEvent.Row - 1);
                        obj.OperationResources.U_Project = cfl.SelectedObjects.GetValue("PrjCode", 0);
                        break;
                    case "CFL_Dim1":
                        obj.OperationResources.SetCurrentLine(itemEvent.Row - 1);
                        obj.OperationResources.U_OcrCode = cfl.SelectedObjects.GetValue("OcrCode", 0);
                        break;
                    case "CFL_Dim2":
                        obj.OperationResources.SetCurrentLine(itemEvent.Row - 1);
                        obj.OperationResources.U_OcrCode2 = cfl.SelectedObjects.GetValue("OcrCode", 0);
                        break;
                    case "CFL_Dim3":
                        obj.OperationResources.SetCurrentLine(itemEvent.Row - 1);
                        obj.OperationResources.U_OcrCode3 = cfl.SelectedObjects.GetValue("OcrCode", 0);
                        break;
                    case "CFL_Dim4":
                        obj.OperationResources.SetCurrentLine(itemEvent.Row - 1);
                        obj.OperationResources.U_OcrCode4 = cfl.SelectedObjects.GetValue("OcrCode", 0);
                        break;
                    case "CFL_Dim5":
                        obj.OperationResources.SetCurrentLine(itemEvent.Row - 1);
                        obj.OperationResources.U_OcrCode5 = cfl.SelectedObjects.GetValue("OcrCode", 0);
                        break;
                    // Adds resource properties to the grid row that raised the list. The row's
                    // U_OprRscCode and U_LineNum pick the matching object line, and the first
                    // chosen code replaces that line's property. Each Add then leaves a new line
                    // that carries only U_OprRscCode, and the next code fills it. Choosing two
                    // codes therefore gives the existing line, one new line with the second code,
                    // and a trailing line with no property.
                    case "CFL_4":
                    case "CFL_5":
                        var perRes = new PerResStruct();

                        var matrix1 = frm.Items.Item("respeopGrd").Specific as Grid;
                        int row1 = matrix1.GetDataTableRowIndex(itemEvent.Row);
                        var datatable1 = matrix1.DataTable;
                        perRes.OprRscCode = datatable1.GetValue("U_OprRscCode", row1);
                        string prpCode2 = datatable1.GetValue("U_PrpCode", row1);
                        perRes.linenum = datatable1.GetValue("U_LineNum", row1);
                        var attributesToInsertIntoUdoChildBean = obj.OperationResourceProperties.Where(p => p.U_OprRscCode == perRes.OprRscCode && p.U_LineNum == perRes.linenum);

                        // First() throws when no object line has this U_OprRscCode and U_LineNum
                        // pair, and the UDOException handler does not catch that.
                        var lineNumList = attributesToInsertIntoUdoChildBean.Select(p => (p as ChildBeans).CurrentPos);

                        for (int i1 = 0; i1 < cfl.SelectedObjects.Rows.Count; i1++)
                        {
                            string code1 = cfl.SelectedObjects.GetValue("U_RscPrpCode", i1);
                            if (i1 == 0)
                            {
                                obj.OperationResourceProperties.SetCurrentLine(lineNumList.First());
                                obj.OperationResourceProperties.U_PrpCode = code1;

                                obj.OperationResourceProperties.Add();
                                obj.OperationResourceProperties.U_OprRscCode = perRes.OprRscCode;
                            }
                            else
                            {
                                obj.OperationResourceProperties.U_OprRscCode = perRes.OprRscCode;
                                obj.OperationResourceProperties.U_PrpCode = code1;
                                obj.OperationResourceProperties.Add();
                                obj.OperationResourceProperties.U_OprRscCode = perRes.OprRscCode;
                            }
                        }

                        // The general LoadToForm is skipped. The grid is cleared and filled again
                        // from @DORBEFEN_OPR3 with only this resource's rows, and the names are
                        // looked up again.
                        isFormUpdateNeeded = false;
                        (obj as IUIOperation).LoadToFormWithoutComboBoxes(frm);
                        var values = new Dictionary<string, string>();
                        values.Add("U_OprRscCode", perRes.OprRscCode.ToString());
                        datatable1.Rows.Clear();
                        DataTableDbDataSourceTools.CopyDbDataSourceToDataTable(dt, dbsc, values);

                        FillResPropname(frm);
                        FillResWordName(frm);
                        break;


                    // Sets the operation's test protocol number to the chosen protocol code.
                    case "CFL_TestProtocolNo":
                        obj.U_TestProtocolNo = cfl.SelectedObjects.GetValue("U_TestPrclCode", 0);
                        break;


                }
                // Every other list, including lists with no case here, pushes the whole object
                // back to the form.
                if (isFormUpdateNeeded)
                    obj.LoadToForm(frm);

                // A form in OK mode has just been changed, so it moves to update mode, while add
                // mode is kept.
                if (frm.Mode == BoFormMode.fm_OK_MODE)
                {
                    frm.Mode = BoFormMode.fm_UPDATE_MODE;
                }


            }
            catch (UDOException e)
            {
                ConnectionHolder.Application.StatusBar.SetText(e.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
            }
            finally
            {
                frm.Freeze(false);
            }
        }

        /// <summary>
        /// Holds the key pair of the grid row being edited: the resource link U_OprRscCode and the
        /// U_LineNum.
        /// </summary>
        class PerResStruct
        {
            public int OprRscCode;
            public Int32 linenum;

        }
        /// <summary>
        /// Returns the 0-based index of CycCapCol. It returns 0 when the column is missing, which
        /// cannot be told apart from a CycCapCol that is the first column.
        /// </summary>
        private static int GetCycleCapacityColumnNumber(Matrix matrix)
        {
            var i = 0;
            foreach (Column column in matrix.Columns)
            {
                if (column.UniqueID == "CycCapCol")
                {
                    return i;
                }
                i++;
            }
            return 0;
        }
        /// <summary>
        /// Maps the three tab items to pane levels and sets which matrix the form settings act on.
        /// paramTab gives pane 1 and Parameters, resTab gives pane 2 and Resources, and resParTab
        /// gives pane 3 and respeopGrd. Any other item changes nothing, and errors go to the status
        /// bar.
        /// </summary>
        private void SwitchPanel(ref PItemEvent itemEvent)
        {
            try
            {
                var frm = itemEvent.CurrentForm;
                if (itemEvent.ItemUID == "paramTab")
                {
                    frm.Freeze(true);
                    frm.Settings.Enabled = true;
                    frm.Settings.MatrixUID = "Parameters";
                    frm.PaneLevel = 1;
                    frm.Freeze(false);
                }
                else if (itemEvent.ItemUID == "resTab")
                {
                    frm.Freeze(true);
                    frm.Settings.MatrixUID = "Resources";
                    frm.Settings.Enabled = true;
                    frm.PaneLevel = 2;
                    frm.Freeze(false);
                }
                if (itemEvent.ItemUID == "resParTab")
                {
                    frm.Freeze(true);
                    frm.Settings.MatrixUID = "respeopGrd";
                    frm.Settings.Enabled = true;
                    frm.PaneLevel = 3;
                    frm.Freeze(false);
                }
            }
            catch (Exception e)
            {
                application.StatusBar.SetText(e.Message, BoMessageTime.bmt_Long, BoStatusBarMessageType.smt_Error);
            }
        }

        /// <summary>
        /// Accepts only events whose form type is DORBEFEN_Operation, the same type named in the
        /// EnableEvent attribute.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_Operation";
        }

        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
