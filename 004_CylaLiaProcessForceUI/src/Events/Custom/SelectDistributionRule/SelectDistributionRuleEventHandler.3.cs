using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.DistributionRules;
using CylaLia.ProcessForce.API.Documents.Routing;
using CylaLia.ProcessForce.API.Documents.SelectDistributionRule;
using CylaLia.ProcessForce.UI.Events.Custom.BillOfMaterialsTechnology;
using CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrder;
using CylaLia.ProcessForce.UI.Events.Custom.Routing;
using CylaLia.ProcessForce.UI.Events.Custom.SelectDistributionRule;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Reflection;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.UI.Base;
using CylaLia.ProcessForce.API.Services.Gateway.ManufacturingOrder;
using CylaLia.ProcessForce.API.Services.Gateway.ManufacturingOrder.SelectOrders;
using CylaLia.ProcessForce.API.Services.Gateway.ManufacturingOrder.SelectOperations;
using SelectDistributionRuleDocument = CylaLia.ProcessForce.API.Documents.SelectDistributionRule.SelectDistributionRule;
using RoutingDocument = CylaLia.ProcessForce.API.Documents.Routing.Routing;

namespace CylaLia.ProcessForce.UI.Events.Custom.SelectDistributionRule
{
    /// <summary>
    /// This attribute and HandleEvent both compare against the same form type string, so a rename
    /// has to change both.
    /// </summary>
    [EnableEvent("DORBEFEN_DistrRule")]
    class SelectDistributionRuleEventHandler : ApplicationItemEvent
    {
        public static void LoadDistributionRules(Form form, string[] ocrCodes)
        {
            Matrix matrix = (Matrix)form.Items.Item("3").Specific;
            IDimensions dimensions = new Dimensions(string.Empty);
            UserDataSource usdCode = form.DataSources.UserDataSources.Item("CodeDS");
            UserDataSource usdName = form.DataSources.UserDataSources.Item("NameDS");

            // Matrix lines are numbered from 1, and startLine advances only for active dimensions,
            // so inactive dimensions leave no empty lines between filled ones.
            int startLine = 1;
            // best case scenario
            // active lines in ocrCode and in SelectDistributionRule are always in order
            // but in case not...
            for (int i = 1; i <= dimensions.DimensionNumber; i++)
                if (dimensions.DimensionsList[i].IsActive == SAPbobsCOM.BoYesNoEnum.tYES)
                {
                    // GetLineData copies the line into its bound data sources first, so columns
                    // not changed here keep their values when SetLineData writes the line back.
                    matrix.GetLineData(startLine);
                    usdCode.Value = ocrCodes[i - 1];
                    usdName.Value = GetOcrname(ocrCodes[i - 1]);
                    matrix.SetLineData(startLine);
                    startLine++;
                }
        }

        /// <summary>
        /// Returns an empty string for a null or empty code without querying; otherwise asks
        /// QueryManager for the OcrName column of table OOCR where OcrCode equals the code.
        /// </summary>
        private static string GetOcrname(string ocrCode)
        {
            if (string.IsNullOrEmpty(ocrCode))
            {
                return string.Empty;
            }
            return QueryManager.ExecuteSimpleQuery<string>("", "OOCR", "OcrName", "OcrCode", ocrCode);
        }

        /// <summary>
        /// Acts only when item "1" is clicked. The parent form is found by the unique ID the
        /// dispatch helpers stored in BaseFormDS. Only in update mode, which OnChooseFromListAfter
        /// sets after a pick, are the matrix lines loaded back for the stored object and row; the
        /// parent-mode change and the close below run either way.
        /// </summary>
        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "1")
                {
                    oForm = itemEvent.CurrentForm;
                    string BaseFormUID = oForm.DataSources.UserDataSources.Item("BaseFormDS").ValueEx;
                    Form ParentForm = ConnectionHolder.Application.Forms.Item(BaseFormUID);
                    if (oForm.Mode == BoFormMode.fm_UPDATE_MODE)
                    {
                        string BaseObject = oForm.DataSources.UserDataSources.Item("BaseObjDS").ValueEx;
                        // SetObjectName with the stored base object sets the ObjectName that the
                        // branches below compare against.
                        ISelectDistributionRule SelectDistributionRule = new SelectDistributionRuleDocument(string.Empty);
                        SelectDistributionRule.SetObjectName(BaseObject);
                        // BaseRowDS holds the row as text; Convert.ToInt32 throws FormatException
                        // on non-numeric text, and the catch below rethrows it.
                        int row = Convert.ToInt32(oForm.DataSources.UserDataSources.Item("BaseRowDS").ValueEx);
                        if (SelectDistributionRule.ObjectName == Objects.ManufacturingOrder)
                        {
                            SelectDistributionRule.LoadFromForm(ref oForm, "3", ref ParentForm, row);
                            // After loading, the manufacturing order's operation matrix selection
                            // handler is re-run on the parent with false.
                            ManufacturingOrderEventHandler.OperationMatrixSelectionChanging(ParentForm, false);
                        }
                        else if (SelectDistributionRule.ObjectName == Objects.Operation)
                        {
                            // OmmitLoadingTo is set before LoadFromForm here, and the rules are
                            // put on the parent through the document in UdoObject; if that is not
                            // a Routing document, the as-cast yields null and the next call throws
                            // NullReferenceException.
                            SelectDistributionRule.OmmitLoadingTo = true;
                            SelectDistributionRule.LoadFromForm(ref oForm, "3", ref ParentForm, row);
                            (SelectDistributionRule.UdoObject as RoutingDocument).LoadToFormDistibutionRules(ParentForm);
                            // The selected operation tab number comes from the parent's combo box
                            // "rtgOprCbx"; int.Parse throws if the selected value is not a whole
                            // number. The resource combo change handler is then re-run for that
                            // tab with false.
                            int TabNo = int.Parse(((ComboBox)ParentForm.Items.Item("rtgOprCbx").Specific).Selected.Value.ToString());
                            RoutingEventHandler.ResourceComboBoxChanged(ParentForm, TabNo, false);
                        }
                        else if (SelectDistributionRule.ObjectName == Objects.BillOfMaterialsOperation)
                        {
                            row = Convert.ToInt32(oForm.DataSources.UserDataSources.Item("BaseRowDS").ValueEx);
                            SelectDistributionRule.LoadFromForm(ref oForm, "3", ref ParentForm, row);
                            // The bill-of-materials handler is re-run for the first selected row
                            // of grid "OprGrd" in selection order, with -1 and the grid and parent
                            // form IDs.
                            BillOfMaterialsTechnologyEventHandler.SelectionChanged(((ParentForm.Items.Item("OprGrd").Specific as Grid).Rows.SelectedRows.Item(0, SAPbouiCOM.BoOrderType.ot_SelectionOrder)), -1, "OprGrd", ParentForm.UniqueID.ToString());
                        }
                        else
                        {
                            SelectDistributionRule.LoadFromForm(ref oForm, "3", ref ParentForm, row);
                        }
                    }
                    // Switching an OK-mode parent to update mode marks it as changed so the
                    // written-back rules can be saved; a parent in any other mode is left as it
                    // is.
                    if (ParentForm.Mode == BoFormMode.fm_OK_MODE)
                    {
                        ParentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                    // Closing comes last because BaseFormDS and the other data sources read above
                    // belong to this form.
                    oForm.Close();
                }
            }
            catch (Exception ex)
            {
                // throw; rethrows the original exception with its stack trace, as in the other
                // catch blocks of this class that rethrow.
                throw;
            }
        }

        /// <summary>
        /// Each time a cell in column Col02 gains focus, the column's choose-from-list is switched
        /// to the one for that row's dimension.
        /// </summary>
        public override void OnGotFocusAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                oForm = itemEvent.CurrentForm;
                if (itemEvent.ColUID == "Col02")
                {
                    SwitchChooseFromList(itemEvent.Row);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// After a choose-from-list pick in Col02, copies the first selected object into the event
        /// row and puts the form in update mode, so OnClickBefore writes the rows back. When
        /// SelectedObjects is null or has no rows, neither the row nor the mode changes.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                oForm = itemEvent.CurrentForm;
                ChooseFromListEvent oCFLEvento = itemEvent.CFL_Event;
                if (itemEvent.ColUID == "Col02")
                {
                    if (oCFLEvento.SelectedObjects != null && oCFLEvento.SelectedObjects.Rows.Count > 0)
                    {
                        Matrix matrix = (Matrix)oForm.Items.Item("3").Specific;
                        UserDataSource oCode = oForm.DataSources.UserDataSources.Item("CodeDS");
                        UserDataSource oName = oForm.DataSources.UserDataSources.Item("NameDS");
                        matrix.GetLineData(itemEvent.Row);
                        // Column 0 of the first selected row goes to the code and column 1 to the
                        // name.
                        oCode.ValueEx = oCFLEvento.SelectedObjects.GetValue(0, 0);
                        oName.ValueEx = oCFLEvento.SelectedObjects.GetValue(1, 0);
                        matrix.SetLineData(itemEvent.Row);
                    }
                    if (oCFLEvento.SelectedObjects != null && oCFLEvento.SelectedObjects.Rows.Count != 0)
                    {
                        // Update mode is what OnClickBefore checks before writing the lines back
                        // to the parent.
                        oForm.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Only events from DORBEFEN_DistrRule forms are handled here.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                return itemEvent.FormTypeEx == "DORBEFEN_DistrRule";
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Sets the choose-from-list of column Col02 for the given row. GetLineData loads that row
        /// into its bound user data sources before DimNoDS is read, so if DimNoDS is bound to a
        /// matrix column, it holds that row's value.
        /// </summary>
        private void SwitchChooseFromList(int row)
        {
            Matrix mtrx = (Matrix)oForm.Items.Item("3").Specific;
            Column col = mtrx.Columns.Item("Col02");
            mtrx.GetLineData(row);


            int dimNo = Convert.ToInt32(oForm.DataSources.UserDataSources.Item("DimNoDS").ValueEx);
            // Dimensions 1 to 5 map to the five choose-from-lists; any other number gives null
            // from GetCFLCode.
            col.ChooseFromListUID = GetCFLCode(dimNo);
            // The alias names the field the choose-from-list returns into the column.
            col.ChooseFromListAlias = "OcrCode";


        }
        /// <summary>
        /// Maps a dimension number, passed in as row, to a choose-from-list UID: 1 gives
        /// "CFLOcrCode" with no suffix, 3 gives "CFLOcrCode3", and 0 or 6 fall through to null.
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
            }
            return null;
        }

        /// <summary>
        /// Returns the text of the event's cell when the event item is a matrix; grids and other
        /// item types give an empty string. The cell is cast directly to EditText, so a cell of
        /// another kind throws InvalidCastException, which the catch rethrows.
        /// </summary>
        public static string GetInsertedOcrCodesFromMatrix(PItemEvent itemEvent)
        {
            try
            {
                Item item = itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID);
                if (item.Type == BoFormItemTypes.it_MATRIX)
                {
                    Matrix matrix = item.Specific as Matrix;
                    return ((EditText)matrix.GetCellSpecific(itemEvent.ColUID, itemEvent.Row)).Value;
                }
                else if (item.Type == BoFormItemTypes.it_GRID)
                {
                    return string.Empty;
                }
                else
                {
                    return "";
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Returns the text of the event item read as an EditText; an item of another kind throws
        /// InvalidCastException, rethrown by the catch.
        /// </summary>
        public static string GetInsertedOcrCodesFromHeader(PItemEvent itemEvent)
        {
            try
            {
                return ((EditText)itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific).Value;
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Parses a semicolon-separated code string into five positions and checks them with
        /// CheckIfWrittenOcrCodesExistsInDatabase. Only if they pass does it write them to child
        /// line row - 1 of collection childConst in a UDO loaded from the parent form, then load
        /// the UDO back into that form. Returns true after writing, and false when the check fails
        /// or any step throws.
        /// </summary>
        public static bool SetOcrCodesIntoUdoAndDisplayOnMatrix(ObjectTypes udoType, string childConst, int row, Form ParentForm, string fullOcrCodes)
        {
            try
            {
                // Substring(0) throws NullReferenceException on a null input, which the catch
                // turns into false.
                string splitted = fullOcrCodes.Substring(0);
                List<string> OcrCodesList = new List<string>();
                // An empty string leaves the list empty, so the check fails on its first index and
                // nothing is written; blanking a line is done by CleanOcrCodesMatrix.
                if (!string.IsNullOrEmpty(fullOcrCodes))
                {
                    // Example: "A;;C" is split into "A", "" and "C" and padded to {"A", "", "C",
                    // "", ""}. More than five parts are kept, but only the first five are checked
                    // and written.
                    while (splitted.Contains(";"))
                    {
                        OcrCodesList.Add(splitted.Substring(0, splitted.IndexOf(';')));
                        splitted = splitted.Substring(splitted.IndexOf(';') + 1);
                    }
                    OcrCodesList.Add(splitted);
                    while (OcrCodesList.Count < 5)
                    {
                        OcrCodesList.Add("");
                    }
                }
                if (CheckIfWrittenOcrCodesExistsInDatabase(OcrCodesList.ToArray()))
                {
                    UDOBean UDO = (UdoFactoryClass.CreateDocument("", udoType) as UDOBean);
                    ((UIUDOBean)UDO).LoadFromForm(ParentForm);
                    ChildBeans oUdoChild = UDO.Childs[childConst];
                    oUdoChild.SetCurrentLine(row - 1);
                    oUdoChild = oUdoChild.CurrentChild as ChildBeans;
                    // With NewMechanism the fields are set through FieldDictionary, including
                    // OcrCodes, which receives the unsplit input; otherwise the five U_OcrCode
                    // properties are set by reflection on the line's runtime type.
                    if (UDO.NewMechanism)
                    {
                        oUdoChild.FieldDictionary["U_OcrCode"].Value = OcrCodesList[0];
                        oUdoChild.FieldDictionary["U_OcrCode2"].Value = OcrCodesList[1];
                        oUdoChild.FieldDictionary["U_OcrCode3"].Value = OcrCodesList[2];
                        oUdoChild.FieldDictionary["U_OcrCode4"].Value = OcrCodesList[3];
                        oUdoChild.FieldDictionary["U_OcrCode5"].Value = OcrCodesList[4];
                        oUdoChild.FieldDictionary["OcrCodes"].Value = fullOcrCodes;
                    }
                    else
                    {
                        // GetProperty returns null for a missing property name, so SetValue then
                        // throws NullReferenceException and the method returns false.
                        Type UdoType = oUdoChild.GetType();
                        PropertyInfo prop_OcrCode = UdoType.GetProperty("U_OcrCode");
                        PropertyInfo prop_OcrCode2 = UdoType.GetProperty("U_OcrCode2");
                        PropertyInfo prop_OcrCode3 = UdoType.GetProperty("U_OcrCode3");
                        PropertyInfo prop_OcrCode4 = UdoType.GetProperty("U_OcrCode4");
                        PropertyInfo prop_OcrCode5 = UdoType.GetProperty("U_OcrCode5");
                        PropertyInfo prop_OcrCode__ = UdoType.GetProperty("OcrCodes");
                        prop_OcrCode.SetValue(oUdoChild, OcrCodesList[0], null);
                        prop_OcrCode2.SetValue(oUdoChild, OcrCodesList[1], null);
                        prop_OcrCode3.SetValue(oUdoChild, OcrCodesList[2], null);
                        prop_OcrCode4.SetValue(oUdoChild, OcrCodesList[3], null);
                        prop_OcrCode5.SetValue(oUdoChild, OcrCodesList[4], null);
                    }
                    ((UIUDOBean)UDO).LoadToForm(ParentForm);
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                // Callers get the same false for a failed check and for an exception.
                return false;
            }
        }
        /// <summary>
        /// Header counterpart of SetOcrCodesIntoUdoAndDisplayOnMatrix: it uses the same parsing and
        /// check, but writes the five fields and OcrCodes on the UDO header. Returns false on a
        /// failed check or any exception.
        /// </summary>
        public static bool SetOcrCodesIntoUdoAndDisplayOnHeader(ObjectTypes udoType, int row, Form ParentForm, string fullOcrCodes)
        {
            try
            {
                // Here splitted keeps the unsplit input for the OcrCodes field, while fullOcrCodes
                // itself is cut down by the loop. A null input skips parsing, leaves the list
                // empty and fails the check, so false is returned.
                string splitted = fullOcrCodes;
                List<string> OcrCodesList = new List<string>();
                if (!string.IsNullOrEmpty(fullOcrCodes))
                {
                    while (fullOcrCodes.Contains(";"))
                    {
                        OcrCodesList.Add(fullOcrCodes.Substring(0, fullOcrCodes.IndexOf(';')));
                        fullOcrCodes = fullOcrCodes.Substring(fullOcrCodes.IndexOf(';') + 1);
                    }
                    OcrCodesList.Add(fullOcrCodes);
                    while (OcrCodesList.Count < 5)
                    {
                        OcrCodesList.Add("");
                    }
                }
                if (CheckIfWrittenOcrCodesExistsInDatabase(OcrCodesList.ToArray()))
                {
                    UDOBean UDO = (UdoFactoryClass.CreateDocument("", udoType) as UDOBean);
                    ((UIUDOBean)UDO).LoadFromForm(ParentForm);
                    UDO.FieldDictionary["U_OcrCode"].Value = OcrCodesList[0];
                    UDO.FieldDictionary["U_OcrCode2"].Value = OcrCodesList[1];
                    UDO.FieldDictionary["U_OcrCode3"].Value = OcrCodesList[2];
                    UDO.FieldDictionary["U_OcrCode4"].Value = OcrCodesList[3];
                    UDO.FieldDictionary["U_OcrCode5"].Value = OcrCodesList[4];
                    UDO.FieldDictionary["OcrCodes"].Value = splitted;
                    ((UIUDOBean)UDO).LoadToForm(ParentForm);
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Opens DORBEFEN_SDRF and fills it from the parent line's five codes. The new form must still
        /// be the active form when the data sources and lines are set.
        /// </summary>
        public static void DispatchDistributionRuleFormFromYellowArrowMatrix(ObjectTypes udoType, string childConst, int row, Form ParentForm, string formUniqueID, string distRuleBaseObj)
        {
            try
            {
                // Everything below reaches the new form through ActiveForm, and the first three
                // writes store the back-references that OnClickBefore reads.
                FormDispatcher.Dispatch("DORBEFEN_SDRF").LoadForm();
                // These values tell OnClickBefore which form, object and row to write back to.
                ConnectionHolder.Application.Forms.ActiveForm.DataSources.UserDataSources.Item("BaseFormDS").ValueEx = formUniqueID;
                ConnectionHolder.Application.Forms.ActiveForm.DataSources.UserDataSources.Item("BaseObjDS").ValueEx = distRuleBaseObj;
                ConnectionHolder.Application.Forms.ActiveForm.DataSources.UserDataSources.Item("BaseRowDS").ValueEx = row.ToString();
                Form oForm = ConnectionHolder.Application.Forms.ActiveForm;
                ISelectDistributionRule SelectDistributionRule = new SelectDistributionRuleDocument(string.Empty);
                UDOBean UDO = (UdoFactoryClass.CreateDocument("", udoType) as UDOBean);
                ((UIUDOBean)UDO).LoadFromForm(ParentForm);
                // Child line row - 1 of collection childConst holds the codes shown for matrix row
                // row.
                ChildBeans oUdoChild = UDO.Childs[childConst];
                oUdoChild.SetCurrentLine(row - 1);
                oUdoChild = oUdoChild.CurrentChild as ChildBeans;
                // Both branches replace this array, each time with five entries in dimension
                // order.
                string[] OcrCodes = new string[5];

                // New-mechanism values are cast to string; a value of another type throws
                // InvalidCastException, which is rethrown below.
                if (UDO.NewMechanism)
                {
                    OcrCodes = new string[] { ((string)(oUdoChild.FieldDictionary["U_OcrCode"].Value)),
                        ((string)(oUdoChild.FieldDictionary["U_OcrCode2"].Value)),
                        ((string)(oUdoChild.FieldDictionary["U_OcrCode3"].Value)),
                        ((string)(oUdoChild.FieldDictionary["U_OcrCode4"].Value)),
                        ((string)(oUdoChild.FieldDictionary["U_OcrCode5"].Value))};
                }
                else
                {
                // Old-mechanism values are read by reflection and turned into text with ToString,
                // so a null property value throws NullReferenceException.
                Type UdoType = oUdoChild.GetType();
                PropertyInfo prop_OcrCode = UdoType.GetProperty("U_OcrCode");
                PropertyInfo prop_OcrCode2 = UdoType.GetProperty("U_OcrCode2");
                PropertyInfo prop_OcrCode3 = UdoType.GetProperty("U_OcrCode3");
                PropertyInfo prop_OcrCode4 = UdoType.GetProperty("U_OcrCode4");
                PropertyInfo prop_OcrCode5 = UdoType.GetProperty("U_OcrCode5");
                PropertyInfo prop_OcrCode__ = UdoType.GetProperty("OcrCodes");
                OcrCodes = new string[]{prop_OcrCode.GetValue(oUdoChild, null).ToString(),
                prop_OcrCode2.GetValue(oUdoChild, null).ToString(),
                prop_OcrCode3.GetValue(oUdoChild, null).ToString(),
                prop_OcrCode4.GetValue(oUdoChild, null).ToString(),
                prop_OcrCode5.GetValue(oUdoChild, null).ToString()};
                }

                // SetLines takes the five codes in dimension order, and LoadToForm writes them
                // into matrix "3" of the new form.
                SelectDistributionRule.SetLines(OcrCodes);
                SelectDistributionRule.LoadToForm(ref oForm, "3");
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Header counterpart of the matrix dispatch: it opens DORBEFEN_SDRF, stores the same three
        /// back-references, and fills matrix "3" from the five U_OcrCode fields on the parent UDO
        /// header. row is only stored in BaseRowDS for the write-back.
        /// </summary>
        public static void DispatchDistributionRuleFormFromYellowArrowHeader(ObjectTypes udoType, int row, Form ParentForm, string formUniqueID, string distRuleBaseObj)
        {
            try
            {
                FormDispatcher.Dispatch("DORBEFEN_SDRF").LoadForm();
                ConnectionHolder.Application.Forms.ActiveForm.DataSources.UserDataSources.Item("BaseFormDS").ValueEx = formUniqueID;
                ConnectionHolder.Application.Forms.ActiveForm.DataSources.UserDataSources.Item("BaseObjDS").ValueEx = distRuleBaseObj;
                ConnectionHolder.Application.Forms.ActiveForm.DataSources.UserDataSources.Item("BaseRowDS").ValueEx = row.ToString();
                Form oForm = ConnectionHolder.Application.Forms.ActiveForm;
                ISelectDistributionRule SelectDistributionRule = new SelectDistributionRuleDocument(string.Empty);
                UDOBean UDO = (UdoFactoryClass.CreateDocument("", udoType) as UDOBean);
                ((UIUDOBean)UDO).LoadFromForm(ParentForm);
                string[] OcrCodes = new string[] { ((string)(UDO.FieldDictionary["U_OcrCode"].Value)),
                    ((string)(UDO.FieldDictionary["U_OcrCode2"].Value)),
                    ((string)(UDO.FieldDictionary["U_OcrCode3"].Value)),
                    ((string)(UDO.FieldDictionary["U_OcrCode4"].Value)),
                    ((string)(UDO.FieldDictionary["U_OcrCode5"].Value))};
                SelectDistributionRule.SetLines(OcrCodes);
                SelectDistributionRule.LoadToForm(ref oForm, "3");
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Blanks the five U_OcrCode fields and OcrCodes on the header of a UDO loaded from the
        /// parent form, then loads it back into that form; no database check is made.
        /// </summary>
        public static void CleanOcrCodesHeader(ObjectTypes udoType, int row, Form ParentForm)
        {
            try
            {
                UDOBean UDO = (UdoFactoryClass.CreateDocument("", udoType) as UDOBean);
                ((UIUDOBean)UDO).LoadFromForm(ParentForm);
                UDO.FieldDictionary["U_OcrCode"].Value = "";
                UDO.FieldDictionary["U_OcrCode2"].Value = "";
                UDO.FieldDictionary["U_OcrCode3"].Value = "";
                UDO.FieldDictionary["U_OcrCode4"].Value = "";
                UDO.FieldDictionary["U_OcrCode5"].Value = "";
                UDO.FieldDictionary["OcrCodes"].Value = "";
                ((UIUDOBean)UDO).LoadToForm(ParentForm);
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Blanks the codes on child line row - 1 of childConst and loads the UDO back into the
        /// parent. With NewMechanism OcrCodes is blanked too; the reflection branch sets only the
        /// five U_OcrCode properties.
        /// </summary>
        public static void CleanOcrCodesMatrix(ObjectTypes udoType, string childConst, int row, Form ParentForm)
        {
            try
            {
                UDOBean UDO = (UdoFactoryClass.CreateDocument("", udoType) as UDOBean);
                ((UIUDOBean)UDO).LoadFromForm(ParentForm);
                ChildBeans oUdoChild = UDO.Childs[childConst];
                oUdoChild.SetCurrentLine(row - 1);
                oUdoChild = oUdoChild.CurrentChild as ChildBeans;
                if (UDO.NewMechanism)
                {
                    oUdoChild.FieldDictionary["U_OcrCode"].Value = "";
                    oUdoChild.FieldDictionary["U_OcrCode2"].Value = "";
                    oUdoChild.FieldDictionary["U_OcrCode3"].Value = "";
                    oUdoChild.FieldDictionary["U_OcrCode4"].Value = "";
                    oUdoChild.FieldDictionary["U_OcrCode5"].Value = "";
                    oUdoChild.FieldDictionary["OcrCodes"].Value = "";
                }
                else
                {
                Type UdoType = oUdoChild.GetType();
                PropertyInfo prop_OcrCode = UdoType.GetProperty("U_OcrCode");
                PropertyInfo prop_OcrCode2 = UdoType.GetProperty("U_OcrCode2");
                PropertyInfo prop_OcrCode3 = UdoType.GetProperty("U_OcrCode3");
                PropertyInfo prop_OcrCode4 = UdoType.GetProperty("U_OcrCode4");
                PropertyInfo prop_OcrCode5 = UdoType.GetProperty("U_OcrCode5");
                PropertyInfo prop_OcrCode__ = UdoType.GetProperty("OcrCodes");
                prop_OcrCode.SetValue(oUdoChild, "", null);
                prop_OcrCode2.SetValue(oUdoChild, "", null);
                prop_OcrCode3.SetValue(oUdoChild, "", null);
                prop_OcrCode4.SetValue(oUdoChild, "", null);
                prop_OcrCode5.SetValue(oUdoChild, "", null);
                }
                ((UIUDOBean)UDO).LoadToForm(ParentForm);
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Returns true when every non-empty code among the first five positions exists as an
        /// active OOCR row of the dimension matching its position, where position 0 is dimension 1.
        /// Example: {"A", "", "B", "", ""} passes only if A is active in dimension 1 and B in
        /// dimension 3; empty positions are not checked. Any exception inside, including from an
        /// array shorter than five, makes it return false.
        /// </summary>
        public static bool CheckIfWrittenOcrCodesExistsInDatabase(string[] ocrCodes)
        {
            try
            {
                List<Tuple<string, int>> ocrCodesFromDatabase = new List<Tuple<string, int>>();
                try
                {
                    var queryManager = new QueryManager();
                    queryManager.SimpleTableName = "OOCR";
                    queryManager.SimpleWhereFields = new string[] { "Active", "OcrCode" };
                    queryManager.SimpleReultFields = new string[] { "OcrCode", "DimCode" };
                    // A single query fetches OcrCode and DimCode, with the where fields Active and
                    // OcrCode bound to "Y" and to an IN list that GenerateSqlInStatment builds
                    // from all given codes.
                    using (var queryRecordSetTable = queryManager.ExecuteSimpleParameters("", new object[] { "Y", QueryManager.GenerateSqlInStatment<string>(ocrCodes) }))
                    {
                        for (int i = 0; i < queryRecordSetTable.RecordCount; i++)
                        {
                            // DimCode is unboxed straight to int, so a value boxed as another
                            // numeric type throws InvalidCastException and the method returns
                            // false.
                            ocrCodesFromDatabase.Add(new Tuple<string, int>(
                                (string)queryRecordSetTable.Fields.Item("OcrCode").Value,
                                (int)queryRecordSetTable.Fields.Item("DimCode").Value
                                ));
                            // MoveNext advances the record set, and the loop runs RecordCount
                            // times.
                            queryRecordSetTable.MoveNext();
                        }
                    }

                    for (int i = 0; i < 5; i++)
                    {
                        if (!string.IsNullOrEmpty(ocrCodes[i]))
                        {
                            var IsExists = false;
                            for (int m = 0; m < ocrCodesFromDatabase.Count; m++)
                            {
                                // Matching needs exact, case-sensitive string equality plus the
                                // same dimension number, so a code that exists only in another
                                // dimension fails.
                                if (ocrCodesFromDatabase[m].Item1 == ocrCodes[i] && ocrCodesFromDatabase[m].Item2 == (i + 1))
                                {
                                    IsExists = true;
                                    break;
                                }
                            }
                            if (IsExists == false)
                            {
                                // The first unmatched code ends the check with false.
                                return false;
                            }
                        }
                    }
                    return true;
                }
                catch (Exception)
                {

                }
                // Reached only after the inner catch, so any failure of the query or the loops is
                // reported as false rather than thrown.
                return false;
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
