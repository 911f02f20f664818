/*
 * Lets the user pick up to five distribution rule codes, one per dimension, for a document header
 * or a matrix row, and writes the choice back to the parent form. The static Dispatch methods open
 * a form, store the parent form ID, row and object name in its BaseFormDS, BaseRowDS and BaseObjDS
 * user data sources, and fill matrix "3" from the parent UDO's U_OcrCode to U_OcrCode5 fields.
 * While the form is open, focusing Col02 points its choose-from-list at the list for that row's
 * dimension, and a pick fills the row and puts the form in update mode. Clicking item "1" reads
 * the stored sources back, writes matrix "3" to the parent through SelectDistributionRule,
 * refreshes the parent by object type and closes the form. The remaining helpers split a
 * semicolon-joined code string, check each code against OOCR, and store or clear the codes on the
 * parent UDO directly.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.SelectDistributionRule
{
    using System;
    using System.Collections.Generic;
    using System.Reflection;
    using CylaLia.Core.Connection;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.UI.Forms;
    using CylaLia.ProcessForce.API.Core;
    using SAPbouiCOM;
    using Factory = CylaLia.ProcessForce.API.Core.Factory;

    /// <summary>
    /// UDO event handler.
    /// </summary>
    [EnableEvent("DORBEFEN_DistrRule")]
    internal class SelectDistributionRuleEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        /// <summary>
        /// Form the current event arrived on; each event override reassigns it from
        /// itemEvent.CurrentForm, and SwitchChooseFromList reads it without taking a form argument,
        /// so it must be set first, as OnGotFocusAfter does.
        /// </summary>
        private Form oForm;

        /// <summary>
        /// Load Distribution Rules for opened Distribution Rule form.
        /// </summary>
        /// <param name="form">Form.</param>
        /// <param name="ocrCodes">Ocr Codes.</param>
        public static void LoadDistributionRules(Form form, string[] ocrCodes)
        {
            // Matrix "3" gets one row per active dimension, filled through the CodeDS and NameDS
            // user data sources.
            var matrix = ((Matrix)form.Items.Item("3").Specific);
            // DimensionsList is read below with indexes 1 to DimensionNumber, which line up with
            // ocrCodes indexes 0 upward.
            CylaLia.ProcessForce.API.Documents.DistributionRules.IDimensions distRule = new CylaLia.ProcessForce.API.Documents.DistributionRules.Dimensions(string.Empty);

            var ocrCodeDs = form.DataSources.UserDataSources.Item("CodeDS");
            var ocrNameDs = form.DataSources.UserDataSources.Item("NameDS");
            // j is the next matrix row to fill and counts only active dimensions, so i - (i - j)
            // always equals j and inactive dimensions leave no gap. Example: dimensions 1 and 3
            // active, 2 inactive: i=1 fills row 1 with ocrCodes[0], i=2 is skipped, i=3 fills row
            // 2 with ocrCodes[2]. ocrCodes needs at least DimensionNumber entries.
            int j = 1;
            for (int i = 1; i <= distRule.DimensionNumber; i++)
            {
                if (distRule.DimensionsList[i].IsActive == SAPbobsCOM.BoYesNoEnum.tYES)
                {
                    // GetLineData copies the row into the data sources, the two values are
                    // overwritten, and SetLineData writes them back, so the row's other bound
                    // values are kept.
                    matrix.GetLineData(i - (i - j));
                    ocrCodeDs.Value = ocrCodes[i - 1];
                    // The name is looked up in OOCR; an empty code gives an empty name without a
                    // query.
                    ocrNameDs.Value = GetOcrname(ocrCodes[i - 1]);
                    matrix.SetLineData(i - (i - j));
                    j++;
                }
            }
        }

        /// <summary>
        /// Looks up OcrName in OOCR for the given OcrCode; a null or empty code returns an empty
        /// string at once.
        /// </summary>
        private static string GetOcrname(string ocrCode)
        {
            if (string.IsNullOrEmpty(ocrCode))
            {
                return string.Empty;
            }

            return Core.DI.Database.QueryManager.ExecuteSimpleQuery<string>(string.Empty, "OOCR", "OcrName", "OcrCode", ocrCode);
        }

        /// <summary>
        /// To button click before event.
        /// </summary>
        /// <param name="FormUID">Form ID.</param>
        /// <param name="itemEvent">Item event.</param>
        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Only a click on item "1" is handled; clicks on other items pass through untouched.
            if (itemEvent.ItemUID == "1")
            {
                this.oForm = itemEvent.CurrentForm;
                // BaseFormDS was stored by a Dispatch method when this form was opened; Forms.Item
                // finds the parent form by that unique ID.
                string formId = this.oForm.DataSources.UserDataSources.Item("BaseFormDS").ValueEx;
                var baseForm = ConnectionHolder.Application.Forms.Item(formId);

                // Update mode is set by OnChooseFromListAfter after a pick, so in any other mode
                // nothing is written back and the form only closes.
                if (this.oForm.Mode == BoFormMode.fm_UPDATE_MODE)
                {
                    string baseObject = this.oForm.DataSources.UserDataSources.Item("BaseObjDS").ValueEx;

                    CylaLia.ProcessForce.API.Documents.SelectDistributionRule.ISelectDistributionRule distributionRule =
                        new CylaLia.ProcessForce.API.Documents.SelectDistributionRule.SelectDistributionRule(string.Empty);

                    // SetObjectName turns the stored BaseObjDS text into ObjectName, which picks
                    // how the parent is refreshed below.
                    distributionRule.SetObjectName(baseObject);
                    // BaseRowDS holds the 1-based parent row stored as text by
                    // DispatchDistributionRuleFormFromYellowArrowMatrix.
                    int row = Convert.ToInt32(this.oForm.DataSources.UserDataSources.Item("BaseRowDS").ValueEx);
                    if (distributionRule.ObjectName == CylaLia.ProcessForce.API.Documents.SelectDistributionRule.Objects.ManufacturingOrder)
                    {
                        // LoadFromForm moves the codes from matrix "3" of this form into the given
                        // parent row, then OperationMatrixSelectionChanging is rerun on the parent
                        // with false.
                        distributionRule.LoadFromForm(ref this.oForm, "3", ref baseForm, row);
                        ProcessForce.UI.Events.Custom.ManufacturingOrder.ManufacturingOrderEventHandler.OperationMatrixSelectionChanging(baseForm, false);
                    }
                    else if (distributionRule.ObjectName == CylaLia.ProcessForce.API.Documents.SelectDistributionRule.Objects.Routing)
                    {
                        // OmmitLoadingTo is set before LoadFromForm, and afterwards the Routing
                        // UDO held by the rule loads its distribution rules onto the parent form
                        // directly.
                        distributionRule.OmmitLoadingTo = true;
                        distributionRule.LoadFromForm(ref this.oForm, "3", ref baseForm, row);
                        (distributionRule.UdoObject as CylaLia.ProcessForce.API.Documents.Routing.Routing).LoadToFormDistibutionRules(baseForm);
                        // Int32.Parse needs a selection in rtgOprCbx with a numeric value; that
                        // operation number drives the resource refresh.
                        int Operation = Int32.Parse(((ComboBox)baseForm.Items.Item("rtgOprCbx").Specific).Selected.Value);
                        ProcessForce.UI.Events.Custom.Routing.RoutingEventHandler.ResourceComboBoxChanged(baseForm, Operation, false);
                    }
                    else if (distributionRule.ObjectName == CylaLia.ProcessForce.API.Documents.SelectDistributionRule.Objects.BillOfMaterialsTechnology)
                    {
                        row = Convert.ToInt32(this.oForm.DataSources.UserDataSources.Item("BaseRowDS").ValueEx);
                        distributionRule.LoadFromForm(ref this.oForm, "3", ref baseForm, row);
                        // The BOM technology refresh receives the first selected row of OprGrd in
                        // selection order, so at least one operation row must be selected.
                        ProcessForce.UI.Events.Custom.BillOfMaterialsTechnology.BillOfMaterialsTechnologyEventHandler.SelectionChanged(((Grid)baseForm.Items.Item("OprGrd").Specific).Rows.SelectedRows.Item(0, BoOrderType.ot_SelectionOrder), -1, "OprGrd", baseForm.UniqueID.ToString());
                    }
                    else
                    {
                        // Other object types are only written back, with no extra refresh.
                        distributionRule.LoadFromForm(ref this.oForm, "3", ref baseForm, row);
                    }
                }

                // A parent in OK mode is moved to update mode so the new codes count as a change
                // to save; any other parent mode is left as it is.
                if (this.oForm.Mode == BoFormMode.fm_UPDATE_MODE && baseForm.Mode == BoFormMode.fm_OK_MODE)
                {
                    baseForm.Mode = BoFormMode.fm_UPDATE_MODE;
                }

                // The form closes in every mode, including when nothing changed.
                this.oForm.Close();
            }
        }

        /// <summary>
        /// After got focus event, occurs after user puts focus to certaing column in matrix.
        /// </summary>
        /// <param name="FormUID">Form ID.</param>
        /// <param name="itemEvent">Item event.</param>
        public override void OnGotFocusAfter(string FormUID, ref PItemEvent itemEvent)
        {
            this.oForm = itemEvent.CurrentForm;

            // Only Col02 holds the code, so only focus there retargets its choose-from-list for
            // the row's dimension.
            if (itemEvent.ColUID == "Col02")
                this.SwitchChooseFromList(itemEvent.Row);
        }

        /// <summary>
        /// After choose from list event.
        /// </summary>
        /// <param name="FormUID">Form ID.</param>
        /// <param name="itemEvent">Item event.</param>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            this.oForm = itemEvent.CurrentForm;
            // The CFL event carries the rows the user picked in the choose-from-list form.
            ChooseFromListEvent oCFLEvent = itemEvent.CFL_Event;

            if (itemEvent.ColUID == "Col02")
            {
                // A null or empty selection leaves the matrix row unchanged.
                if (oCFLEvent.SelectedObjects != null)
                {
                    if (oCFLEvent.SelectedObjects.Rows.Count > 0)
                    {
                        var matrix = ((Matrix)oForm.Items.Item("3").Specific);

                        var ocrCodeDs = this.oForm.DataSources.UserDataSources.Item("CodeDS");
                        var ocrNameDs = this.oForm.DataSources.UserDataSources.Item("NameDS");

                        // Loading the row first keeps its other bound values, such as the
                        // dimension number, when SetLineData writes it back.
                        matrix.GetLineData(itemEvent.Row);
                        ocrCodeDs.ValueEx = oCFLEvent.SelectedObjects.GetValue(0, 0); // get OcrCode with index 0 from SelectedObjects and assign it into associated DataSource, which was linked to Matrix/Column
                        ocrNameDs.ValueEx = oCFLEvent.SelectedObjects.GetValue(1, 0); // get OcrName with index 1 from SelectedObjects and assign it into associated DataSource, which was linked to Matrix/Column
                        matrix.SetLineData(itemEvent.Row);
                    }
                }

                // Update mode marks a real pick, which OnClickBefore needs before it writes
                // anything back.
                if (oCFLEvent.SelectedObjects != null)
                {
                    if (oCFLEvent.SelectedObjects.Rows.Count != 0)
                    {
                        this.oForm.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                }
            }
        }

        /// <summary>
        /// Handles event.
        /// </summary>
        /// <param name="itemEvent">Item Event.</param>
        /// <returns>Value indicating whether event should be handled.</returns>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Only events from forms of type DORBEFEN_DistrRule are handled.
            return itemEvent.FormTypeEx == "DORBEFEN_DistrRule";
        }

        /// <summary>
        /// Switches CFL code to show proper choose from list form.
        /// </summary>
        /// <param name="row">Row Id.</param>
        private void SwitchChooseFromList(int row)
        {
            // Col02 is the code column whose choose-from-list is swapped per row.
            var oColumn = ((Matrix)oForm.Items.Item("3").Specific).Columns.Item("Col02");

            var matrix = ((Matrix)oForm.Items.Item("3").Specific);

            // GetLineData copies the row into its bound user data sources, so DimNoDS then holds
            // that row's dimension number.
            matrix.GetLineData(row);

            int dimensionNumber = Convert.ToInt32(this.oForm.DataSources.UserDataSources.Item("DimNoDS").ValueEx);
            // Each dimension has its own choose-from-list; a dimension outside 1 to 5 sets
            // ChooseFromListUID to null.
            oColumn.ChooseFromListUID = GetCFLCode(dimensionNumber);
            // The alias makes the picked record's OcrCode the value written to the cell.
            oColumn.ChooseFromListAlias = "OcrCode";
        }

        /// <summary>
        /// Maps a dimension number, passed as row, to its choose-from-list UID: 1 gives CFLOcrCode,
        /// 3 gives CFLOcrCode3, and any number outside 1 to 5 gives null.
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
        /// Method thant returns Ocr code of specified row in matrix.
        /// </summary>
        /// <param name="itemEvent">Item Event.</param>
        /// <returns>string Ocr Codes ex "Code1;Code2;Code3;Code4;Code5".</returns>
        public static string GetInsertedOcrCodesFromMatrix(PItemEvent itemEvent)
        {
            // Reads the text of the cell at the event's column and row when the item is a matrix;
            // the cell must be an EditText or the cast throws. Grids and other item types give an
            // empty string.
            Item oItem = itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID);
            if (oItem.Type == BoFormItemTypes.it_MATRIX)
            {
                var oMatrix = oItem.Specific as Matrix;

                return ((EditText)oMatrix.GetCellSpecific(itemEvent.ColUID, itemEvent.Row)).Value;
            }
            else if (oItem.Type == BoFormItemTypes.it_GRID)
            {
                return string.Empty;
            }

            return string.Empty;
        }

        /// <summary>
        /// Method thant returns Ocr code of specified header.
        /// </summary>
        /// <param name="itemEvent">Item Event.</param>
        /// <returns>string Ocr code ex "Code1".</returns>
        public static string GetInsertedOcrCodesFromHeader(PItemEvent itemEvent)
        {
            // Returns the text of the event's item, which must be an EditText.
            Item oItem = itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID);
            var oEditText = ((EditText)oItem.Specific);

            return oEditText.Value;
        }

        /// <summary>
        /// Set ocr codes into DistributionRuleCollection udo and display selected Ocr codes on Matrix.
        /// </summary>
        /// <returns>True if distribution rule exists for written ocr codes, false otherwise.</returns>
        public static bool SetOcrCodesIntoUdoAndDisplayOnMatrix(ObjectTypes udoType, string childConst, int row, Form ParentForm, string fullOcrCodes)
        {
            // Splits fullOcrCodes at each semicolon, checks the parts and stores them on child
            // line row - 1 of childConst in the parent UDO, then reloads the parent form from the
            // UDO. Example "A;;B" gives A, empty, B, empty, empty. Null or empty input ends in
            // false and nothing is written; any exception also returns false.
            try
            {
                string tempString = fullOcrCodes.Substring(0); // need to clone to properly consume the data
                List<string> ocrCodes = new List<string>(); // inner ocr codes are stored in simple string variable, and when using them in UDO they must be splited

                if (!string.IsNullOrEmpty(fullOcrCodes))
                {
                    while (tempString.Contains(";"))
                    {
                        // Each pass takes the text before the first semicolon and keeps the rest,
                        // so ";;;;" yields four empty parts and the remainder adds a fifth.
                        ocrCodes.Add(tempString.Substring(0, tempString.IndexOf(';')));
                        tempString = tempString.Substring(tempString.IndexOf(';') + 1);
                    }

                    ocrCodes.Add(tempString);

                    // Padding to five keeps indexes 0 to 4 valid for the writes below; beyond
                    // five, parts are kept but only the first five are checked and stored.
                    while (ocrCodes.Count < 5)
                    {
                        ocrCodes.Add(string.Empty);
                    }
                }

                // Position matters: part 1 must be an active code of dimension 1, part 2 of
                // dimension 2, and so on; all-empty parts, as from ";;;;", pass and blank the row.
                if (CheckIfWrittenOcrCodesExistsInDatabase(ocrCodes.ToArray()))
                {
                    // The UDO is loaded from the parent form, edited and loaded back with
                    // LoadToForm, so the parent shows the new codes.
                    UDOBean udoBean = Factory.UdoFactoryClass.CreateDocument(string.Empty, udoType) as UDOBean;
                    ((UIUDOBean)udoBean).LoadFromForm(ParentForm);

                    ChildBeans childBeans = udoBean.Childs[childConst];
                    // Matrix rows are 1-based while child lines are 0-based, hence row - 1.
                    childBeans.SetCurrentLine(row - 1);
                    childBeans = childBeans.CurrentChild;
                    // With NewMechanism the values go through FieldDictionary, including the
                    // joined OcrCodes text; otherwise the child bean's properties are set by
                    // reflection, and a missing property makes SetValue throw, which ends in
                    // false.
                    if (udoBean.NewMechanism)
                    {
                        childBeans.FieldDictionary["U_OcrCode"].Value = ocrCodes[0];
                        childBeans.FieldDictionary["U_OcrCode2"].Value = ocrCodes[1];
                        childBeans.FieldDictionary["U_OcrCode3"].Value = ocrCodes[2];
                        childBeans.FieldDictionary["U_OcrCode4"].Value = ocrCodes[3];
                        childBeans.FieldDictionary["U_OcrCode5"].Value = ocrCodes[4];
                        childBeans.FieldDictionary["OcrCodes"].Value = fullOcrCodes;
                    }
                    else
                    {
                        // Properties will be set with property reflections
                        PropertyInfo pOcrCode = childBeans.GetType().GetProperty("U_OcrCode");
                        PropertyInfo pOcrCode2 = childBeans.GetType().GetProperty("U_OcrCode2");
                        PropertyInfo pOcrCode3 = childBeans.GetType().GetProperty("U_OcrCode3");
                        PropertyInfo pOcrCode4 = childBeans.GetType().GetProperty("U_OcrCode4");
                        PropertyInfo pOcrCode5 = childBeans.GetType().GetProperty("U_OcrCode5");
                        PropertyInfo pOcrCodes = childBeans.GetType().GetProperty("OcrCodes");

                        pOcrCode.SetValue(childBeans, ocrCodes[0], null);
                        pOcrCode2.SetValue(childBeans, ocrCodes[1], null);
                        pOcrCode3.SetValue(childBeans, ocrCodes[2], null);
                        pOcrCode4.SetValue(childBeans, ocrCodes[3], null);
                        pOcrCode5.SetValue(childBeans, ocrCodes[4], null);
                    }

                    ((UIUDOBean)udoBean).LoadToForm(ParentForm);

                    return true;
                }

                return false;
            }
            catch (Exception)
            {
                // Every exception, from splitting, lookup or UDO access, becomes false with no
                // message.
                return false;
            }
        }

        /// <summary>
        /// Header counterpart of the matrix method: same splitting and check, but the codes go to
        /// the UDO's own fields rather than a child line. Null or empty input ends in false.
        /// </summary>
        public static bool SetOcrCodesIntoUdoAndDisplayOnHeader(ObjectTypes udoType, int row, Form ParentForm, string fullOcrCodes)
        {
            try
            {
                string tempOcrCodes = fullOcrCodes; // need to clone to properly consume the data
                List<string> ocrCodes = new List<string>(); // inner ocr codes are stored in simple string variable, and when using them in UDO they must be splited

                if (!string.IsNullOrEmpty(fullOcrCodes))
                {
                    while (fullOcrCodes.Contains(";"))
                    {
                        ocrCodes.Add(fullOcrCodes.Substring(0, fullOcrCodes.IndexOf(';')));
                        fullOcrCodes = fullOcrCodes.Substring(fullOcrCodes.IndexOf(';') + 1);
                    }

                    ocrCodes.Add(fullOcrCodes);

                    while (ocrCodes.Count < 5)
                    {
                        ocrCodes.Add("");
                    }
                }

                // Same positional dimension check as the matrix method; an unknown or inactive
                // code, or one in the wrong position, returns false without touching the parent.
                if (CheckIfWrittenOcrCodesExistsInDatabase(ocrCodes.ToArray()))
                {
                    UDOBean udoBean = Factory.UdoFactoryClass.CreateDocument(string.Empty, udoType) as UDOBean;
                    ((UIUDOBean)udoBean).LoadFromForm(ParentForm);

                    udoBean.FieldDictionary["U_OcrCode"].Value = ocrCodes[0];
                    udoBean.FieldDictionary["U_OcrCode2"].Value = ocrCodes[1];
                    udoBean.FieldDictionary["U_OcrCode3"].Value = ocrCodes[2];
                    udoBean.FieldDictionary["U_OcrCode4"].Value = ocrCodes[3];
                    udoBean.FieldDictionary["U_OcrCode5"].Value = ocrCodes[4];
                    // tempOcrCodes still holds the unsplit input, such as "A;;B", because the loop
                    // reduced fullOcrCodes to its last part.
                    udoBean.FieldDictionary["OcrCodes"].Value = tempOcrCodes;

                    ((UIUDOBean)udoBean).LoadToForm(ParentForm);

                    return true;
                }

                return false;
            }
            catch (Exception)
            {
                // Any exception returns false with no message.
                return false;
            }
        }

        /// <summary>
        /// Opens Select Distribution Rule form with loaded values from udo collection.
        /// </summary>
        /// <param name="udoType">IT type.</param>
        /// <param name="childConst">Child const.</param>
        /// <param name="row">Matrix row.</param>
        /// <param name="ParentForm">Form.</param>
        /// <param name="formUniqueID">Form UniqueID.</param>
        /// <param name="distRuleBaseObj">Object name.</param>
        public static void DispatchDistributionRuleFormFromYellowArrowMatrix(ObjectTypes udoType, string childConst, int row, Form ParentForm, string formUniqueID, string distRuleBaseObj)
        {
            // Opens the selection form, seeds its user data sources and loads the five codes of
            // parent child line row - 1 into matrix "3"; any exception is shown on the status bar
            // instead.
            try
            {
                FormDispatcher.Dispatch("DORBEFEN_SDRF").LoadForm();
                // The newly loaded form is taken as the active form, so the seeding below depends
                // on LoadForm activating it.
                var matrixBase = ConnectionHolder.Application.Forms.ActiveForm;
                // These sources tell the confirm handler which form, row and object to write back to.
                matrixBase.DataSources.UserDataSources.Item("BaseFormDS").ValueEx = formUniqueID;
                // Stored as text; OnClickBefore converts it back with Convert.ToInt32.
                matrixBase.DataSources.UserDataSources.Item("BaseRowDS").ValueEx = row.ToString();
                matrixBase.DataSources.UserDataSources.Item("BaseObjDS").ValueEx = distRuleBaseObj;

                CylaLia.ProcessForce.API.Documents.SelectDistributionRule.ISelectDistributionRule distributionRule =
                      new CylaLia.ProcessForce.API.Documents.SelectDistributionRule.SelectDistributionRule(string.Empty);

                // The UDO is rebuilt from the parent form's current values, so codes not yet saved
                // are shown too.
                UDOBean udoBean = Factory.UdoFactoryClass.CreateDocument(string.Empty, udoType) as UDOBean;
                ((UIUDOBean)udoBean).LoadFromForm(ParentForm);

                ChildBeans childBeans = udoBean.Childs[childConst];
                // row - 1 selects the child line matching the 1-based matrix row, as in the other
                // matrix methods.
                childBeans.SetCurrentLine(row - 1);
                childBeans = childBeans.CurrentChild;

                string[] tempdistributionRule;
                // Both branches read the five codes in dimension order; in the reflection branch a
                // null property value makes ToString throw, and the error goes to the status bar.
                if (udoBean.NewMechanism)
                {
                    string[] arrayOfOcrCodes = new string[]
                    {
                   childBeans.FieldDictionary["U_OcrCode"].Value,
                   childBeans.FieldDictionary["U_OcrCode2"].Value,
                   childBeans.FieldDictionary["U_OcrCode3"].Value,
                    childBeans.FieldDictionary["U_OcrCode4"].Value,
                    childBeans.FieldDictionary["U_OcrCode5"].Value
                    };

                    tempdistributionRule = arrayOfOcrCodes;
                }
                else
                {
                    // Properties will be set with property reflections
                    PropertyInfo pOcrCode = childBeans.GetType().GetProperty("U_OcrCode");
                    PropertyInfo pOcrCode2 = childBeans.GetType().GetProperty("U_OcrCode2");
                    PropertyInfo pOcrCode3 = childBeans.GetType().GetProperty("U_OcrCode3");
                    PropertyInfo pOcrCode4 = childBeans.GetType().GetProperty("U_OcrCode4");
                    PropertyInfo pOcrCode5 = childBeans.GetType().GetProperty("U_OcrCode5");
                    PropertyInfo pOcrCodes = childBeans.GetType().GetProperty("OcrCodes");

                    tempdistributionRule = new string[] { pOcrCode.GetValue(childBeans, null).ToString(), pOcrCode2.GetValue(childBeans, null).ToString(), pOcrCode3.GetValue(childBeans, null).ToString(), pOcrCode4.GetValue(childBeans, null).ToString(), pOcrCode5.GetValue(childBeans, null).ToString() };
                }

                // SetLines receives the codes with index 0 for dimension 1, and LoadToForm puts
                // them onto matrix "3" of the new form.
                distributionRule.SetLines(tempdistributionRule);

                distributionRule.LoadToForm(ref matrixBase, "3");
            }
            catch (Exception ex)
            {
                // An error after LoadForm leaves the opened form in place with whatever it already
                // held.
                ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
            }
        }

        /// <summary>
        /// Opens Select Distribution Rule form with loaded values from udo collection.
        /// </summary>
        /// <param name="udoType">IT type.</param>
        /// <param name="row">Matrix row.</param>
        /// <param name="ParentForm">Form.</param>
        /// <param name="formUniqueID">Form UniqueID.</param>
        /// <param name="distRuleBaseObj">Object name.</param>
        public static void DispatchDistributionRuleFormFromYellowArrowHeader(ObjectTypes udoType, int row, Form ParentForm, string formUniqueID, string distRuleBaseObj)
        {
            // Header version: no BaseRowDS is stored, and the five codes come from the UDO's own
            // fields rather than a child line.
            try
            {
                FormDispatcher.Dispatch("DORBEFEN_SDRF").LoadForm();
                var matrixBase = ConnectionHolder.Application.Forms.ActiveForm;
                matrixBase.DataSources.UserDataSources.Item("BaseFormDS").ValueEx = formUniqueID;
                matrixBase.DataSources.UserDataSources.Item("BaseObjDS").ValueEx = distRuleBaseObj;

                CylaLia.ProcessForce.API.Documents.SelectDistributionRule.ISelectDistributionRule distributionRule =
                      new CylaLia.ProcessForce.API.Documents.SelectDistributionRule.SelectDistributionRule(string.Empty);

                UDOBean udoBean = Factory.UdoFactoryClass.CreateDocument(string.Empty, udoType) as UDOBean;
                ((UIUDOBean)udoBean).LoadFromForm(ParentForm);

                string[] arrayOfOcrCodes = new string[] 
                {
                   udoBean.FieldDictionary["U_OcrCode"].Value,
                   udoBean.FieldDictionary["U_OcrCode2"].Value,
                   udoBean.FieldDictionary["U_OcrCode3"].Value,
                   udoBean.FieldDictionary["U_OcrCode4"].Value,
                   udoBean.FieldDictionary["U_OcrCode5"].Value
                };

                string[] tempDistributionRule = arrayOfOcrCodes;

                distributionRule.SetLines(tempDistributionRule);

                distributionRule.LoadToForm(ref matrixBase, "3");
            }
            catch (Exception ex)
            {
                ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
            }
        }

        /// <summary>
        /// Clean all ocr codes from Distribution Rule form header.
        /// </summary>
        /// <param name="udoType">UDO Type.</param>
        /// <param name="row">Row of iteration.</param>
        /// <param name="ParentForm">Form.</param>
        public static void CleanOcrCodesHeader(ObjectTypes udoType, int row, Form ParentForm)
        {
            // Blanks the five header codes and the joined OcrCodes on the parent UDO and reloads
            // the parent form; there is no try block, so failures reach the caller.
            UDOBean udoBean = Factory.UdoFactoryClass.CreateDocument(string.Empty, udoType) as UDOBean;
            ((UIUDOBean)udoBean).LoadFromForm(ParentForm);

            udoBean.FieldDictionary["U_OcrCode"].Value = "";
            udoBean.FieldDictionary["U_OcrCode2"].Value = "";
            udoBean.FieldDictionary["U_OcrCode3"].Value = "";
            udoBean.FieldDictionary["U_OcrCode4"].Value = "";
            udoBean.FieldDictionary["U_OcrCode5"].Value = "";
            udoBean.FieldDictionary["OcrCodes"].Value = "";

            ((UIUDOBean)udoBean).LoadToForm(ParentForm);
        }

        /// <summary>
        /// Clean all ocr codes from Distribution Rule form matrix.
        /// </summary>
        /// <param name="udoType">UDO Type.</param>
        /// <param name="childConst">Child const.</param>
        /// <param name="row">Row of iteration.</param>
        /// <param name="ParentForm">Form.</param>
        public static void CleanOcrCodesMatrix(ObjectTypes udoType, string childConst, int row, Form ParentForm)
        {
            // Blanks the codes of child line row - 1 of childConst and reloads the parent form;
            // exceptions reach the caller. With NewMechanism the joined OcrCodes field is cleared
            // too.
            UDOBean udoBean = Factory.UdoFactoryClass.CreateDocument(string.Empty, udoType) as UDOBean;
            ((UIUDOBean)udoBean).LoadFromForm(ParentForm);

            ChildBeans childBeans = udoBean.Childs[childConst];
            childBeans.SetCurrentLine(row - 1);
            childBeans = childBeans.CurrentChild;

            if (udoBean.NewMechanism)
            {
                childBeans.FieldDictionary["U_OcrCode"].Value = "";
                childBeans.FieldDictionary["U_OcrCode2"].Value = "";
                childBeans.FieldDictionary["U_OcrCode3"].Value = "";
                childBeans.FieldDictionary["U_OcrCode4"].Value = "";
                childBeans.FieldDictionary["U_OcrCode5"].Value = "";
                childBeans.FieldDictionary["OcrCodes"].Value = "";
            }
            else
            {
                // Properties will be set with property reflections
                PropertyInfo pOcrCode = childBeans.GetType().GetProperty("U_OcrCode");
                PropertyInfo pOcrCode2 = childBeans.GetType().GetProperty("U_OcrCode2");
                PropertyInfo pOcrCode3 = childBeans.GetType().GetProperty("U_OcrCode3");
                PropertyInfo pOcrCode4 = childBeans.GetType().GetProperty("U_OcrCode4");
                PropertyInfo pOcrCode5 = childBeans.GetType().GetProperty("U_OcrCode5");
                PropertyInfo pOcrCodes = childBeans.GetType().GetProperty("OcrCodes");

                // Reflection needs each property to exist on the child bean type; a missing one
                // makes SetValue throw.
                pOcrCode.SetValue(childBeans, "", null);
                pOcrCode2.SetValue(childBeans, "", null);
                pOcrCode3.SetValue(childBeans, "", null);
                pOcrCode4.SetValue(childBeans, "", null);
                pOcrCode5.SetValue(childBeans, "", null);
            }
            ((UIUDOBean)udoBean).LoadToForm(ParentForm);
        }

        /// <summary>
        /// Checks if written ocr codes exist in oocr database.
        /// </summary>
        /// <param name="ocrCodes">Ocr Codes.</param>
        /// <returns>True if exist, false otherwise.</returns>
        public static bool CheckIfWrittenOcrCodesExistsInDatabase(string[] ocrCodes)
        {
            // Returns true only if every non-empty entry among the first five is an active OOCR
            // code whose DimCode equals its position plus one. Example ["A","","B","",""]: A must
            // be active in dimension 1 and B in dimension 3; empty slots are skipped. Fewer than
            // five entries, or any query error, ends in false.
            List<Tuple<string, int>> ocrCodesFromDb = new List<Tuple<string, int>>();
            try
            {
                CylaLia.Core.DI.Database.QueryManager queryManager = new Core.DI.Database.QueryManager();
                queryManager.SimpleTableName = "OOCR";
                queryManager.SimpleWhereFields = new string[] { "Active", "OcrCode" };
                queryManager.SimpleReultFields = new string[] { "OcrCode", "DimCode" };
                // One query fetches OcrCode and DimCode for all given codes with Active equal to
                // Y, using an IN list built from the array.
                using (var recordset = queryManager.ExecuteSimpleParameters(string.Empty, "Y", Core.DI.Database.QueryManager.GenerateSqlInStatment(ocrCodes)))
                {
                    // Rows are copied into ocrCodesFromDb before the recordset is disposed at the
                    // end of the using block.
                    var count = recordset.RecordCount;

                    for (int i = 0; i < count; i++)
                    {
                        ocrCodesFromDb.Add(new Tuple<string, int>(recordset.Fields.Item("OcrCode").Value, recordset.Fields.Item("DimCode").Value));
                        recordset.MoveNext();
                    }
                }

                for (int i = 0; i < 5; i++)
                {
                    if (!string.IsNullOrEmpty(ocrCodes[i]))
                    {
                        bool wasFound = false;
                        for (int j = 0; j < ocrCodesFromDb.Count; j++)
                        {
                            // A match needs both code and dimension, so an active code entered
                            // under the wrong dimension still fails.
                            if (ocrCodesFromDb[j].Item1 == ocrCodes[i] && ocrCodesFromDb[j].Item2 == (i + 1))
                            {
                                wasFound = true;
                                break;
                            }
                        }

                        if (!wasFound)
                        {
                            // The first unmatched code ends the check.
                            return false;
                        }
                    }
                }

                // Reached when every non-empty entry matched, including when all five are empty.
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
