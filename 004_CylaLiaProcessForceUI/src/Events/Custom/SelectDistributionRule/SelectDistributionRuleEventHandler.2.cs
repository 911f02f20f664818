/*
 * Handles the item events of a picker form that holds one code per dimension, and moves those
 * codes between that picker and a base document form. The two Dispatch methods open the picker and
 * store the base form's UID and object type in user data sources. They then fill matrix "3" from
 * the five U_OcrCode fields of either the document header or one child line. Focusing Col02 points
 * its choose-from-list at the row's dimension, and a pick writes the code and name into that row
 * and puts the picker in update mode. Clicking item "1" writes the rows back to the base form only
 * in that mode, refreshes dependent views and closes the picker. The SetOcrCodes methods split a
 * semicolon-separated string typed on the base form, check each code by position against OOCR and
 * store it, while the Clean methods blank the same six fields.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Routing;
using CylaLia.ProcessForce.API.Documents.SelectDistributionRule;
using CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrder;
using CylaLia.ProcessForce.UI.Events.Custom.Routing;
using CylaLia.ProcessForce.UI.Events.Custom.BillOfMaterialsTechnology;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Reflection;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.Documents.DistributionRules;
using CT = CylaLia;
namespace CylaLia.ProcessForce.UI.Events.Custom.SelectDistributionRule
{
    /// <summary>
    /// The handler is registered for the picker's form type, and HandleEvent repeats that same
    /// check at runtime.
    /// </summary>
    [EnableEvent("DORBEFEN_DistrRule")]
    internal class SelectDistributionRuleEventHandler : ApplicationItemEvent
    {
        public static void LoadDistributionRules(Form form, string[] ocrCodes)
        {
            // Matrix "3" is the picker's grid, with one row per active dimension. Its columns are
            // read and written through the CodeDS and NameDS user data sources.
            Matrix GrdDistributionRules = form.Items.Item("3").Specific as Matrix;
            IDimensions idms = new Dimensions(string.Empty);
            UserDataSource uds_Code = form.DataSources.UserDataSources.Item("CodeDS");
            UserDataSource uds_Name = form.DataSources.UserDataSources.Item("NameDS");

            // Matrix rows are 1-based and increase only for active dimensions, so row numbers and
            // dimension numbers can differ.
            int index = 1;

            // Dimensions are numbered from 1, and ocrCodes is indexed by dimension number minus 1,
            // so the array needs at least DimensionNumber entries. For example, if only dimensions
            // 1 and 3 are active, row 1 gets ocrCodes[0] and row 2 gets ocrCodes[2].
            for (int i = 1; i <= idms.DimensionNumber; i++)
            {
                if (idms.DimensionsList[i].IsActive == SAPbobsCOM.BoYesNoEnum.tYES)
                {
                    // GetLineData copies the row into the bound user data sources, and SetLineData
                    // writes them back. Columns this loop does not touch therefore keep their
                    // current values.
                    GrdDistributionRules.GetLineData(index);
                    uds_Code.Value = ocrCodes[i - 1];
                    uds_Name.Value = GetOcrname(ocrCodes[i - 1]);
                    GrdDistributionRules.SetLineData(index);
                    index++;
                }
            }
        }

        /// <summary>
        /// Looks up OcrName in OOCR for the given OcrCode. Null or empty input returns an empty
        /// string without running a query.
        /// </summary>
        private static string GetOcrname(string ocrCode)
        {
            if (String.IsNullOrEmpty(ocrCode))
                return string.Empty;
            else
                return CT.Core.DI.Database.QueryManager.ExecuteSimpleQuery<string>("", "OOCR", "OcrName", "OcrCode", ocrCode);
        }

        /// <summary>
        /// Item "1" both writes the result back and closes the picker. Outside update mode nothing
        /// is written back, but the picker is still closed.
        /// </summary>
        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "1")
            {
                oForm = itemEvent.CurrentForm;
                // BaseFormDS holds the UID that a Dispatch method stored when it opened the
                // picker. That UID is how the picker finds the document form it edits.
                string BaseFormUID = (oForm.DataSources.UserDataSources.Item("BaseFormDS").ValueEx);
                var BaseForm = CT.Core.Connection.ConnectionHolder.Application.Forms.Item(BaseFormUID);

                // Update mode is set by OnChooseFromListAfter after a pick. Without a pick, the
                // base document is left as it was.
                if (oForm.Mode == BoFormMode.fm_UPDATE_MODE)
                {
                    var baseObj = (oForm.DataSources.UserDataSources.Item("BaseObjDS").ValueEx);
                    ISelectDistributionRule sdr = new CylaLia.ProcessForce.API.Documents.SelectDistributionRule.SelectDistributionRule(string.Empty);
                    sdr.SetObjectName(baseObj);
                    // BaseRowDS is the line of the base object being edited. It is passed to
                    // LoadFromForm together with the picker and base forms.
                    int BaseObjRowDS = Convert.ToInt32(oForm.DataSources.UserDataSources.Item("BaseRowDS").ValueEx);
                    if (sdr.ObjectName == Objects.MO)
                    {
                        // After the picked codes are loaded into the manufacturing order form, its
                        // operation matrix selection logic is re-run.
                        sdr.LoadFromForm(ref oForm, "3", ref BaseForm, BaseObjRowDS);
                        ManufacturingOrderEventHandler.OperationMatrixSelectionChanging(BaseForm, false);
                    }
                    else if (sdr.ObjectName == Objects.RTG)
                    {
                        // For routings, LoadFromForm is told to skip loading to the form. The
                        // Routing object then pushes its distribution rules to the base form
                        // itself.
                        sdr.OmmitLoadingTo = true;
                        sdr.LoadFromForm(ref oForm, "3", ref BaseForm, BaseObjRowDS);
                        (sdr.UdoObject as CylaLia.ProcessForce.API.Documents.Routing.Routing).LoadToFormDistibutionRules(BaseForm);
                        // The resource handler is re-run with the value currently selected in
                        // rtgOprCbx, so the routing form shows the updated codes for that
                        // operation.
                        var rsc = int.Parse((BaseForm.Items.Item("rtgOprCbx").Specific as ComboBox).Selected.Value.ToString());
                        RoutingEventHandler.ResourceComboBoxChanged(BaseForm, rsc, false);
                    }
                    else if (sdr.ObjectName == Objects.BOMT)
                    {
                        BaseObjRowDS = Convert.ToInt32(oForm.DataSources.UserDataSources.Item("BaseRowDS").ValueEx);
                        sdr.LoadFromForm(ref oForm, "3", ref BaseForm, BaseObjRowDS);
                        // The selection handler is re-run with the first selected row of OprGrd in
                        // selection order. This needs at least one row to be selected there.
                        BillOfMaterialsTechnologyEventHandler.SelectionChanged((BaseForm.Items.Item("OprGrd").Specific as Grid).Rows.SelectedRows.Item(0, BoOrderType.ot_SelectionOrder)
                            , -1, "OprGrd", BaseForm.UniqueID.ToString());
                    }
                    else
                        sdr.LoadFromForm(ref oForm, "3", ref BaseForm, BaseObjRowDS);
                }

                // Switching a base form from OK mode to update mode marks it as changed, so the
                // user is prompted to save the new codes.
                if (BaseForm.Mode == BoFormMode.fm_OK_MODE)
                    BaseForm.Mode = BoFormMode.fm_UPDATE_MODE;
                oForm.Close();
            }
        }

        /// <summary>
        /// Each time Col02 gets focus, its choose-from-list is swapped, because every row can
        /// belong to a different dimension.
        /// </summary>
        public override void OnGotFocusAfter(string FormUID, ref PItemEvent itemEvent)
        {
            oForm = itemEvent.CurrentForm;
            if (itemEvent.ColUID == "Col02")
                SwitchChooseFromList(itemEvent.Row);
        }

        /// <summary>
        /// Handles a pick from the choose-from-list that SwitchChooseFromList attached to Col02.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            oForm = itemEvent.CurrentForm;
            ChooseFromListEvent cfle = itemEvent.CFL_Event;
            if (itemEvent.ColUID == "Col02")
            {
                // The selection's column 0 is taken as the code and column 1 as the name. Both are
                // written into the focused row through the same GetLineData and SetLineData steps
                // used in LoadDistributionRules.
                if (cfle.SelectedObjects != null && cfle.SelectedObjects.Rows.Count > 0)
                {
                    Matrix GrdDestribution = oForm.Items.Item("3").Specific as Matrix;
                    var CodeDS = oForm.DataSources.UserDataSources.Item("CodeDS");
                    var NameDS = oForm.DataSources.UserDataSources.Item("NameDS");
                    GrdDestribution.GetLineData(itemEvent.Row);
                    CodeDS.ValueEx = (string)cfle.SelectedObjects.GetValue(0, 0);
                    NameDS.ValueEx = (string)cfle.SelectedObjects.GetValue(1, 0);
                    GrdDestribution.SetLineData(itemEvent.Row);
                }

                // Putting the picker in update mode is what lets OnClickBefore write the pick back
                // to the base form.
                if (cfle.SelectedObjects != null && cfle.SelectedObjects.Rows.Count != 0)
                {
                    oForm.Mode = BoFormMode.fm_UPDATE_MODE;
                }

            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_DistrRule";
        }

        /// <summary>
        /// GetLineData loads the row into the user data sources, so DimNoDS holds that row's
        /// dimension number before it is read.
        /// </summary>
        private void SwitchChooseFromList(int row)
        {
            Matrix oMatrix = oForm.Items.Item("3").Specific as Matrix;
            Column Col2 = oMatrix.Columns.Item("Col02");
            oMatrix.GetLineData(row);
            int DimNoDS = Convert.ToInt32(oForm.DataSources.UserDataSources.Item("DimNoDS").ValueEx);

            Col2.ChooseFromListUID = GetCFLCode(DimNoDS);
            // With alias OcrCode, the list returns records by that field, which
            // OnChooseFromListAfter then reads.
            Col2.ChooseFromListAlias = "OcrCode";
        }

        /// <summary>
        /// The parameter is named row, but it receives a dimension number. For example, 3 maps to
        /// "CFLOcrCode3", and any number outside 1 to 5 gives null.
        /// </summary>
        private string GetCFLCode(int row)
        {
            switch (row)
            {
                case 1:
                    return "CFLOcrCode";

                case 2:
                    return "CFLOcrCode2";

                case 3:
                    return "CFLOcrCode3";

                case 4:
                    return "CFLOcrCode4";

                case 5:
                    return "CFLOcrCode5";

                default:
                    return null;
            }
        }

        /// <summary>
        /// Returns the text in the cell the event points to when the event item is a matrix. For a
        /// grid or any other item type it returns an empty string.
        /// </summary>
        public static string GetInsertedOcrCodesFromMatrix(PItemEvent itemEvent)
        {
            var item = itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID);
            string rtg_ocrCodes;

            if (item.Type == SAPbouiCOM.BoFormItemTypes.it_MATRIX)
            {
                Matrix matrix = item.Specific as Matrix;
                rtg_ocrCodes = (matrix.GetCellSpecific(itemEvent.ColUID, itemEvent.Row) as EditText).Value;
            }
            else if (item.Type == SAPbouiCOM.BoFormItemTypes.it_GRID)
                rtg_ocrCodes = string.Empty;
            else
                rtg_ocrCodes = "";
            return rtg_ocrCodes;
        }

        /// <summary>
        /// Reads the value of the header edit text that raised the event. The item is expected to
        /// be an EditText.
        /// </summary>
        public static string GetInsertedOcrCodesFromHeader(PItemEvent itemEvent)
        {
            string rtg_ocrCodes = (itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific as EditText).Value;
            return rtg_ocrCodes;
        }

        /// <summary>
        /// Every failure, including a code that is not valid for its dimension and any exception,
        /// comes back as false, and in that case nothing is loaded to ParentForm.
        /// </summary>
        public static bool SetOcrCodesIntoUdoAndDisplayOnMatrix(ObjectTypes udoType, string childConst, int row, SAPbouiCOM.Form ParentForm, string fullOcrCodes)
        {
            try
            {
                // fullOcrCodesTemp is the copy the split loop consumes, which leaves fullOcrCodes
                // whole for the OcrCodes field. For example, "A;B" becomes ["A","B","","",""]
                // after padding.
                string fullOcrCodesTemp = fullOcrCodes.Substring(0);
                List<string> TempOcrCodeList = new List<string>();
                // Null or empty input leaves the list empty. The existence check then returns
                // false, so nothing is stored.
                if (!string.IsNullOrEmpty(fullOcrCodes))
                {
                    while (fullOcrCodesTemp.Contains(";"))
                    {
                        TempOcrCodeList.Add(fullOcrCodesTemp.Substring(0, fullOcrCodesTemp.IndexOf(';')));
                        fullOcrCodesTemp = fullOcrCodesTemp.Substring(fullOcrCodesTemp.IndexOf(';') + 1);
                    }
                    TempOcrCodeList.Add(fullOcrCodesTemp);
                    // Padding to five entries lines the list up with U_OcrCode to U_OcrCode5.
                    // Input with more than five segments keeps the extra entries, but only the
                    // first five are stored.
                    while (TempOcrCodeList.Count < 5)
                        TempOcrCodeList.Add("");
                }

                if (CheckIfWrittenOcrCodesExistsInDatabase(TempOcrCodeList.ToArray()))
                {
                    // A fresh UDO of the given type is filled from ParentForm, changed, and loaded
                    // back, so the form shows the new values.
                    var d = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", udoType) as CylaLia.ProcessForce.API.Core.UDOBean;
                    d.LoadFromForm(ParentForm);
                    var child = d.Childs[childConst];
                    // The row is 1-based in the form, while child lines are selected by 0-based
                    // index.
                    child.SetCurrentLine(row - 1);
                    child = child.CurrentChild as ChildBeans;
                    // With NewMechanism the values go through FieldDictionary. Otherwise,
                    // properties with the same names as the fields are set by reflection on the
                    // child object.
                    if (d.NewMechanism)
                    {
                        child.FieldDictionary["U_OcrCode"].Value = TempOcrCodeList[0];
                        child.FieldDictionary["U_OcrCode2"].Value = TempOcrCodeList[1];
                        child.FieldDictionary["U_OcrCode3"].Value = TempOcrCodeList[2];
                        child.FieldDictionary["U_OcrCode4"].Value = TempOcrCodeList[3];
                        child.FieldDictionary["U_OcrCode5"].Value = TempOcrCodeList[4];
                        child.FieldDictionary["OcrCodes"].Value = fullOcrCodes;
                    }
                    else
                    {
                        Type within = child.GetType();
                        PropertyInfo U_OcrCode = within.GetProperty("U_OcrCode");
                        PropertyInfo U_OcrCode2 = within.GetProperty("U_OcrCode2");
                        PropertyInfo U_OcrCode3 = within.GetProperty("U_OcrCode3");
                        PropertyInfo U_OcrCode4 = within.GetProperty("U_OcrCode4");
                        PropertyInfo U_OcrCode5 = within.GetProperty("U_OcrCode5");
                        PropertyInfo OcrCodes = within.GetProperty("OcrCodes");

                        U_OcrCode.SetValue(child, TempOcrCodeList[0], null);
                        U_OcrCode2.SetValue(child, TempOcrCodeList[1], null);
                        U_OcrCode3.SetValue(child, TempOcrCodeList[2], null);
                        U_OcrCode4.SetValue(child, TempOcrCodeList[3], null);
                        U_OcrCode5.SetValue(child, TempOcrCodeList[4], null);
                        OcrCodes.SetValue(child, fullOcrCodes, null);
                    }
                    d.LoadToForm(ParentForm);
                    return true;
                }
                else
                    return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Works like the matrix variant, but it writes to the document's own fields instead of a
        /// child line. The row parameter is not read.
        /// </summary>
        public static bool SetOcrCodesIntoUdoAndDisplayOnHeader(ObjectTypes udoType, int row, SAPbouiCOM.Form ParentForm, string fullOcrCodes)
        {
            try
            {
                // The split loop below consumes fullOcrCodes itself, so fullOcrCodesTemp keeps the
                // original string for the OcrCodes field.
                string fullOcrCodesTemp = fullOcrCodes;
                List<string> TempOcrCodeList = new List<string>();
                if (!string.IsNullOrEmpty(fullOcrCodes))
                {
                    while (fullOcrCodes.Contains(";"))
                    {
                        TempOcrCodeList.Add(fullOcrCodes.Substring(0, fullOcrCodes.IndexOf(';')));
                        fullOcrCodes = fullOcrCodes.Substring(fullOcrCodes.IndexOf(';') + 1);
                    }
                    TempOcrCodeList.Add(fullOcrCodes);
                    while (TempOcrCodeList.Count < 5)
                        TempOcrCodeList.Add("");
                }

                // The codes are stored only if every non-empty code exists as active in its own
                // dimension.
                if (CheckIfWrittenOcrCodesExistsInDatabase(TempOcrCodeList.ToArray()))
                {
                    var d = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", udoType) as CylaLia.ProcessForce.API.Core.UDOBean;
                    d.LoadFromForm(ParentForm);
                    d.FieldDictionary["U_OcrCode"].Value = TempOcrCodeList[0];
                    d.FieldDictionary["U_OcrCode2"].Value = TempOcrCodeList[1];
                    d.FieldDictionary["U_OcrCode3"].Value = TempOcrCodeList[2];
                    d.FieldDictionary["U_OcrCode4"].Value = TempOcrCodeList[3];
                    d.FieldDictionary["U_OcrCode5"].Value = TempOcrCodeList[4];
                    d.FieldDictionary["OcrCodes"].Value = fullOcrCodesTemp;
                    d.LoadToForm(ParentForm);
                    return true;
                }
                else
                    return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Exceptions are swallowed, so on any error the picker may stay open partly filled or not
        /// open at all, and no error is reported.
        /// </summary>
        public static void DispatchDistributionRuleFormFromYellowArrowMatrix(ObjectTypes udoType, string childConst, int row, SAPbouiCOM.Form ParentForm, string formUniqueID, string distRuleBaseObj)
        {
            try
            {
                // After LoadForm, the picker is taken as the application's active form. Its user
                // data sources then get the base form UID and object type that OnClickBefore reads
                // back.
                CT.Core.UI.Forms.FormDispatcher.Dispatch("DORBEFEN_SDRF").LoadForm();

                var form = CT.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;

                form.DataSources.UserDataSources.Item("BaseFormDS").ValueEx = formUniqueID;
                form.DataSources.UserDataSources.Item("BaseObjDS").ValueEx = distRuleBaseObj;
                var sdr = new CylaLia.ProcessForce.API.Documents.SelectDistributionRule.SelectDistributionRule(String.Empty);

                var d = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", udoType) as CylaLia.ProcessForce.API.Core.UDOBean;
                d.LoadFromForm(ParentForm);
                var child = d.Childs[childConst];
                // The child line is chosen the same way as in
                // SetOcrCodesIntoUdoAndDisplayOnMatrix, row minus 1. The five codes are read from
                // it with either FieldDictionary or reflection.
                child.SetCurrentLine(row - 1);
                child = child.CurrentChild as ChildBeans;
                string[] ocrCodes = new string[5];
                if (d.NewMechanism)
                {
                    ocrCodes = new string[] { child.FieldDictionary["U_OcrCode"].Value,
                    child.FieldDictionary["U_OcrCode2"].Value,
                    child.FieldDictionary["U_OcrCode3"].Value,
                    child.FieldDictionary["U_OcrCode4"].Value,
                    child.FieldDictionary["U_OcrCode5"].Value
                };
                }
                else
                {
                    Type within = child.GetType();
                    PropertyInfo U_OcrCode = within.GetProperty("U_OcrCode");
                    PropertyInfo U_OcrCode2 = within.GetProperty("U_OcrCode2");
                    PropertyInfo U_OcrCode3 = within.GetProperty("U_OcrCode3");
                    PropertyInfo U_OcrCode4 = within.GetProperty("U_OcrCode4");
                    PropertyInfo U_OcrCode5 = within.GetProperty("U_OcrCode5");
                    PropertyInfo OcrCodes = within.GetProperty("OcrCodes");

                    ocrCodes = new string[] {
                          U_OcrCode.GetValue(child, null).ToString()
                        , U_OcrCode2.GetValue(child, null).ToString()
                        , U_OcrCode3.GetValue(child, null).ToString()
                        , U_OcrCode4.GetValue(child, null).ToString()
                        , U_OcrCode5.GetValue(child, null).ToString() };
                }
                // The five codes in dimension order are handed to SelectDistributionRule, which
                // fills matrix "3" of the picker.
                sdr.SetLines(ocrCodes);
                sdr.LoadToForm(ref form, "3");
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Opens the picker for header codes. It reads the five fields from the document itself
        /// rather than a child line, and the row parameter is not read.
        /// </summary>
        public static void DispatchDistributionRuleFormFromYellowArrowHeader(ObjectTypes udoType, int row, SAPbouiCOM.Form ParentForm, string formUniqueID, string distRuleBaseObj)
        {
            try
            {
                CT.Core.UI.Forms.FormDispatcher.Dispatch("DORBEFEN_SDRF").LoadForm();

                var form = CT.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;

                form.DataSources.UserDataSources.Item("BaseFormDS").ValueEx = formUniqueID;
                form.DataSources.UserDataSources.Item("BaseObjDS").ValueEx = distRuleBaseObj;
                var sdr = new CylaLia.ProcessForce.API.Documents.SelectDistributionRule.SelectDistributionRule(String.Empty);

                var d = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", udoType) as CylaLia.ProcessForce.API.Core.UDOBean;
                d.LoadFromForm(ParentForm);
                string[] ocrCodes = new string[]
                {
                      d.FieldDictionary["U_OcrCode"].Value
                    , d.FieldDictionary["U_OcrCode2"].Value
                    , d.FieldDictionary["U_OcrCode3"].Value
                    , d.FieldDictionary["U_OcrCode4"].Value
                    , d.FieldDictionary["U_OcrCode5"].Value
                };
                sdr.SetLines(ocrCodes);
                sdr.LoadToForm(ref form, "3");
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Blanks the five per-dimension fields and the combined OcrCodes field of the document
        /// header, then shows the result on ParentForm. Exceptions are not caught here.
        /// </summary>
        public static void CleanOcrCodesHeader(ObjectTypes udoType, int row, SAPbouiCOM.Form ParentForm)
        {
            var d = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", udoType) as CylaLia.ProcessForce.API.Core.UDOBean;
            d.LoadFromForm(ParentForm);
            d.FieldDictionary["U_OcrCode"].Value = "";
            d.FieldDictionary["U_OcrCode2"].Value = "";
            d.FieldDictionary["U_OcrCode3"].Value = "";
            d.FieldDictionary["U_OcrCode4"].Value = "";
            d.FieldDictionary["U_OcrCode5"].Value = "";
            d.FieldDictionary["OcrCodes"].Value = "";
            d.LoadToForm(ParentForm);
        }

        /// <summary>
        /// Blanks the same six fields on child line row minus 1, using the same NewMechanism branch
        /// as the other matrix methods.
        /// </summary>
        public static void CleanOcrCodesMatrix(ObjectTypes udoType, string childConst, int row, SAPbouiCOM.Form ParentForm)
        {
            var d = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", udoType) as CylaLia.ProcessForce.API.Core.UDOBean;
            d.LoadFromForm(ParentForm);
            var child = d.Childs[childConst];
            child.SetCurrentLine(row - 1);
            child = child.CurrentChild as ChildBeans;
            if (d.NewMechanism)
            {
                child.FieldDictionary["U_OcrCode"].Value = "";
                child.FieldDictionary["U_OcrCode2"].Value = "";
                child.FieldDictionary["U_OcrCode3"].Value = "";
                child.FieldDictionary["U_OcrCode4"].Value = "";
                child.FieldDictionary["U_OcrCode5"].Value = "";
                child.FieldDictionary["OcrCodes"].Value = "";
            }
            else
            {
                Type within = child.GetType();
                PropertyInfo U_OcrCode = within.GetProperty("U_OcrCode");
                PropertyInfo U_OcrCode2 = within.GetProperty("U_OcrCode2");
                PropertyInfo U_OcrCode3 = within.GetProperty("U_OcrCode3");
                PropertyInfo U_OcrCode4 = within.GetProperty("U_OcrCode4");
                PropertyInfo U_OcrCode5 = within.GetProperty("U_OcrCode5");
                PropertyInfo OcrCodes = within.GetProperty("OcrCodes");

                U_OcrCode.SetValue(child, "", null);
                U_OcrCode2.SetValue(child, "", null);
                U_OcrCode3.SetValue(child, "", null);
                U_OcrCode4.SetValue(child, "", null);
                U_OcrCode5.SetValue(child, "", null);
                OcrCodes.SetValue(child, "", null);
            }
            d.LoadToForm(ParentForm);
        }

        /// <summary>
        /// Returns true only if every non-empty entry among the first five is an active OcrCode
        /// whose DimCode equals its position plus one. An array with fewer than five entries, or
        /// any exception, gives false.
        /// </summary>
        public static bool CheckIfWrittenOcrCodesExistsInDatabase(string[] ocrCodes)
        {
            try
            {
                List<Tuple<string, int>> ocrCodeAndDimList = new List<Tuple<string, int>>();
                var queryManager = new QueryManager();
                queryManager.SimpleTableName = "OOCR";
                queryManager.SimpleWhereFields = new string[] { "Active", "OcrCode" };
                queryManager.SimpleReultFields = new string[] { "OcrCode", "DimCode" };
                // A single query fetches the active OOCR rows whose OcrCode is in the given list,
                // together with their DimCode.
                using (var recordSet = queryManager.ExecuteSimpleParameters("", "Y", QueryManager.GenerateSqlInStatment<string>(ocrCodes)))
                    for (int i = recordSet.RecordCount, index = 0; index < i; index++)
                    {
                        ocrCodeAndDimList.Add(new Tuple<string, int>(recordSet.Fields.Item("OcrCode").Value, recordSet.Fields.Item("DimCode").Value));
                        recordSet.MoveNext();
                    }
                // Position matters here. For example, for ["A","","B","",""], A must belong to
                // dimension 1 and B to dimension 3, and empty entries are skipped.
                for (int index = 0; index < 5; index++)
                    if (!string.IsNullOrEmpty(ocrCodes[index]))
                    {
                        bool found = false;
                        for (int j = 0; j < ocrCodeAndDimList.Count; j++)
                        {
                            if (ocrCodeAndDimList[j].Item1 == ocrCodes[index] && ocrCodeAndDimList[j].Item2 == index + 1)
                                found = true;
                            if (found)
                                break;
                        }
                        // The first code without a matching code and dimension pair ends the check
                        // with false.
                        if (!found)
                            return false;
                    }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
