/*
 * Drives a distribution-rule dialog whose matrix "3" holds one row per active dimension, and
 * offers static helpers that other forms call to read, validate, store and clear up to five
 * distribution-rule codes on a document header or on one child line. Codes arrive as a
 * semicolon-separated string, are split into five positional slots, checked against active OOCR
 * rows whose DimCode matches the slot, and written into a UDO loaded from the parent form before
 * that UDO is pushed back to the form. The dispatch helpers open the dialog, record the parent
 * form UID and base object in its user data sources, and fill the matrix from the UDO's current
 * values. When the dialog's item "1" is clicked in update mode, those stored values locate the
 * parent form and the edited rows are loaded back into it before the dialog closes. Choosing a
 * code in column Col02 puts the dialog in update mode, and that is what allows the write-back.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.Connection;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.Forms.Documents.BillOfMaterialsTechnology;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrder;
using CylaLia.ProcessForce.UI.Events.Custom.Resource;
using CylaLia.ProcessForce.UI.Events.Custom.Item;
using CylaLia.ProcessForce.UI.Events.Custom.Routing;
using CylaLia.ProcessForce.UI.Events.Custom.BillOfMaterialsTechnology;
using PostSharp.Patterns.Diagnostics;
using SAPbobsCOM;
using System.Reflection;

namespace CylaLia.ProcessForce.UI.Events.Custom.SelectDistributionRule
{
    /// <summary>
    /// Events are routed here only when HandleEvent matches the form type. The instance handlers
    /// share the inherited oForm field. Each handler sets it from the event's current form before a
    /// helper such as SwitchChooseFromList reads it.
    /// </summary>
    [EnableEvent("DORBEFEN_DistrRule")]
    [Log]
    internal class SelectDistributionRuleEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Fills matrix "3" of the given form with one row per active dimension, writing each row's
        /// code and the name looked up from OOCR. ocrCodes is indexed by dimension number minus
        /// one, not by matrix row, so an inactive dimension adds no row but still uses a slot. With
        /// dimensions 1 and 3 active, row 1 gets ocrCodes[0] and row 2 gets ocrCodes[2]. The array
        /// must hold at least DimensionNumber entries.
        /// </summary>
        public static void LoadDistributionRules(Form form, string[] ocrCodes)
        {
            Matrix matrix = form.Items.Item("3").Specific;
            CylaLia.ProcessForce.API.Documents.DistributionRules.IDimensions dims = new CylaLia.ProcessForce.API.Documents.DistributionRules.Dimensions(String.Empty);

            UserDataSource code = form.DataSources.UserDataSources.Item("CodeDS");
            UserDataSource name = form.DataSources.UserDataSources.Item("NameDS");

            // Matrix rows are 1-based and advance only when a dimension is active.
            int matrixRow = 1;
            for (int i = 1; i <= dims.DimensionNumber; i++)
            {
                if (dims.DimensionsList[i].IsActive == BoYesNoEnum.tYES)
                {
                    // GetLineData copies the row into the CodeDS and NameDS data sources the
                    // columns are bound to, so only the two assigned values change and SetLineData
                    // writes the whole row back.
                    matrix.GetLineData(matrixRow);
                    code.Value = ocrCodes[i - 1];
                    name.Value = GetOcrname(ocrCodes[i - 1]);
                    matrix.SetLineData(matrixRow);
                    matrixRow++;
                }
            }
        }

        /// <summary>
        /// A null or empty code returns an empty name without querying. Otherwise the name is read
        /// from OOCR by matching OcrCode.
        /// </summary>
        private static string GetOcrname(string ocrCode)
        {
            if (string.IsNullOrEmpty(ocrCode))
                return string.Empty;
            return QueryManager.ExecuteSimpleQuery<string>("", "OOCR", "OcrName", "OcrCode", ocrCode);
        }

        /// <summary>
        /// Only item "1" acts. The parent form is found through the UID that the dispatch helpers
        /// stored in BaseFormDS. Rows are written back only when the dialog is in update mode,
        /// which OnChooseFromListAfter sets after a pick; otherwise the dialog just closes. In both
        /// cases an OK-mode parent is switched to update mode first.
        /// </summary>
        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "1")
                {
                    oForm = itemEvent.CurrentForm;
                    string baseFormUDSValue = oForm.DataSources.UserDataSources.Item("BaseFormDS").ValueEx;
                    Form baseForm = ConnectionHolder.Application.Forms.Item(baseFormUDSValue);

                    if (oForm.Mode == SAPbouiCOM.BoFormMode.fm_UPDATE_MODE)
                    {
                        string baseObjUDSValue = oForm.DataSources.UserDataSources.Item("BaseObjDS").ValueEx;
                        CylaLia.ProcessForce.API.Documents.SelectDistributionRule.ISelectDistributionRule selectDistributionRule = new CylaLia.ProcessForce.API.Documents.SelectDistributionRule.SelectDistributionRule(String.Empty);
                        // The base object name stored in BaseObjDS decides which branch below
                        // refreshes the parent form after the rows are loaded into it.
                        selectDistributionRule.SetObjectName(baseObjUDSValue);
                        // BaseRowDS holds the parent's line number that the edited rules belong to
                        // and is passed to every LoadFromForm call below.
                        int row = Convert.ToInt32(oForm.DataSources.UserDataSources.Item("BaseRowDS").ValueEx);
                        if (selectDistributionRule.ObjectName == CylaLia.ProcessForce.API.Documents.SelectDistributionRule.Objects.BillOfMaterialsTechnologyItems)
                        {
                            // After loading, the manufacturing order's operation selection
                            // handling is rerun on the parent form so its display reflects the new
                            // rules.
                            selectDistributionRule.LoadFromForm(ref oForm, "3", ref baseForm, row);
                            ManufacturingOrderEventHandler.OperationMatrixSelectionChanging(baseForm, false);
                        }
                        else if (selectDistributionRule.ObjectName == CylaLia.ProcessForce.API.Documents.SelectDistributionRule.Objects.Routing)
                        {
                            // For routing, OmmitLoadingTo is set before loading, and the routing
                            // UDO then writes its distribution rules to the parent form through
                            // its own method.
                            selectDistributionRule.OmmitLoadingTo = true;
                            selectDistributionRule.LoadFromForm(ref oForm, "3", ref baseForm, row);
                            (selectDistributionRule.UdoObject as ProcessForce.API.Documents.Routing.Routing).LoadToFormDistibutionRules(baseForm);
                            // The selected value of combo rtgOprCbx is parsed as an integer
                            // resource type for ResourceComboBoxChanged, so a non-numeric
                            // selection throws here.
                            int resType = int.Parse((baseForm.Items.Item("rtgOprCbx").Specific as ComboBox).Selected.Value.ToString());
                            RoutingEventHandler.ResourceComboBoxChanged(baseForm, resType, false);
                        }
                        else if (selectDistributionRule.ObjectName == CylaLia.ProcessForce.API.Documents.SelectDistributionRule.Objects.BillOfMaterialsTechnology)
                        {
                            row = Convert.ToInt32(oForm.DataSources.UserDataSources.Item("BaseRowDS").ValueEx);
                            selectDistributionRule.LoadFromForm(ref oForm, "3", ref baseForm, row);
                            // The operation grid OprGrd's first selected row, in selection order,
                            // is passed to SelectionChanged to refresh the parent's operation
                            // view.
                            BillOfMaterialsTechnologyEventHandler.SelectionChanged((baseForm.Items.Item("OprGrd").Specific as Grid).Rows.SelectedRows.Item(0, SAPbouiCOM.BoOrderType.ot_SelectionOrder),
                                                                                   -1, "OprGrd", baseForm.UniqueID.ToString());
                        }
                        else
                        {
                            selectDistributionRule.LoadFromForm(ref oForm, "3", ref baseForm, row);
                        }
                    }

                    if (baseForm.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE)
                    {
                        // Marks the parent form as changed now that its rules differ from what it
                        // last showed.
                        baseForm.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                    }
                    // The dialog closes whether or not anything was written back.
                    oForm.Close();
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// When focus enters column Col02, the column's choose-from-list is rebound to the one for
        /// that row's dimension before the user can open it, because each dimension uses its own
        /// list.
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
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Copies the first selected object's first two columns, code then name, into the event's
        /// row of matrix "3" through the bound data sources. When anything was selected the dialog
        /// enters update mode, which OnClickBefore requires before it writes back.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                oForm = itemEvent.CurrentForm;
                ChooseFromListEvent choose = (ChooseFromListEvent)itemEvent.CFL_Event;
                if (itemEvent.ColUID == "Col02")
                {
                    if (choose.SelectedObjects != null && choose.SelectedObjects.Rows.Count > 0)
                    {
                        Matrix matrix = oForm.Items.Item("3").Specific;
                        UserDataSource code = oForm.DataSources.UserDataSources.Item("CodeDS");
                        UserDataSource name = oForm.DataSources.UserDataSources.Item("NameDS");
                        matrix.GetLineData(itemEvent.Row);

                        // GetValue(0, 0) and GetValue(1, 0) read the first and second columns of
                        // the first selected row.
                        code.ValueEx = choose.SelectedObjects.GetValue(0, 0);
                        name.ValueEx = choose.SelectedObjects.GetValue(1, 0);

                        matrix.SetLineData(itemEvent.Row);
                    }

                    if ((choose.SelectedObjects != null) && (choose.SelectedObjects.Rows.Count != 0))
                    {
                        oForm.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Claims only events from forms whose FormTypeEx equals the type named in the class
        /// attribute. Every other form's events are left to other handlers.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                return itemEvent.FormTypeEx == "DORBEFEN_DistrRule";
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Loads the row with GetLineData so DimNoDS holds that row's dimension number, then points
        /// column Col02 at the matching choose-from-list with alias OcrCode. It reads oForm, so it
        /// must run after a handler has set it.
        /// </summary>
        private void SwitchChooseFromList(int row)
        {
            Matrix matrix = oForm.Items.Item("3").Specific;

            Column c1 = matrix.Columns.Item("Col02");
            matrix.GetLineData(row);
            int dimNo = Convert.ToInt32(oForm.DataSources.UserDataSources.Item("DimNoDS").ValueEx);
            c1.ChooseFromListUID = GetCFLCode(dimNo);
            c1.ChooseFromListAlias = "OcrCode";
        }

        /// <summary>
        /// Maps dimension numbers 1 to 5 to their choose-from-list UIDs despite the parameter name;
        /// for example, 3 gives "CFLOcrCode3".
        /// </summary>
        private string GetCFLCode(int row)
        {
            switch (row)
            {
                case 1:
                    {
                        return "CFLOcrCode";
                    }
                case 2:
                    {
                        return "CFLOcrCode2";
                    }
                case 3:
                    {
                        return "CFLOcrCode3";
                    }
                case 4:
                    {
                        return "CFLOcrCode4";
                    }
                case 5:
                    {
                        return "CFLOcrCode5";
                    }
            }
            // Any value outside 1 to 5 falls through and yields null.
            return null;
        }

        /// <summary>
        /// Returns the cell value at the event's column and row when the event item is a matrix.
        /// Grids and any other item type give an empty string.
        /// </summary>
        public static string GetInsertedOcrCodesFromMatrix(PItemEvent itemEvent)
        {
            try
            {
                IItem item = (itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID));
                if (item.Type == BoFormItemTypes.it_MATRIX)
                {
                    Matrix matrix = item.Specific;
                    string code = matrix.GetCellSpecific(itemEvent.ColUID, itemEvent.Row).Value;
                    return code;
                }
                else if (item.Type == BoFormItemTypes.it_GRID)
                {
                    return string.Empty;
                }

                return "";
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Returns the text of the event's item. The item must be an edit text for the cast to
        /// succeed, and a failed cast is rethrown to the caller.
        /// </summary>
        public static string GetInsertedOcrCodesFromHeader(PItemEvent itemEvent)
        {
            try
            {
                IItem item = (itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID));
                EditText editText = (EditText)item.Specific;

                string code = editText.Value;
                return code;
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Splits fullOcrCodes into five positional slots and, if
        /// CheckIfWrittenOcrCodesExistsInDatabase accepts them, loads the parent form's UDO. It
        /// moves child collection childConst to matrix row row (1-based, hence index row - 1),
        /// writes the slots to that line and loads the UDO back onto the form. It returns false
        /// when validation fails or anything throws. A null or empty string also ends in false,
        /// because the list stays empty and the check cannot read its slots.
        /// </summary>
        public static bool SetOcrCodesIntoUdoAndDisplayOnMatrix(CylaLia.ProcessForce.API.Core.ObjectTypes udoType, string childConst, int row, Form ParentForm, string fullOcrCodes)
        {
            try
            {
                string temp = fullOcrCodes.Substring(0);
                List<string> ocrCodesList = new List<string>();
                if (!string.IsNullOrEmpty(fullOcrCodes))
                {
                    // Each pass adds the text before the first ';' to the list and keeps the rest.
                    // The last segment is added after the loop, so "A;;C" yields A, "", C, and a
                    // trailing ';' yields a final empty slot.
                    while (temp.Contains(";"))
                    {
                        ocrCodesList.Add(temp.Substring(0, temp.IndexOf(';')));
                        temp = temp.Substring(temp.IndexOf(';') + 1);
                    }
                    ocrCodesList.Add(temp);
                    // Padding guarantees that indexes 0 to 4 exist for the check and the writes
                    // below. Segments beyond the fifth stay in the list but are never validated or
                    // written.
                    while (ocrCodesList.Count < 5)
                    {
                        ocrCodesList.Add("");
                    }
                }
                // Nothing is written to the UDO unless every non-empty slot validates.
                if (CheckIfWrittenOcrCodesExistsInDatabase(ocrCodesList.ToArray()))
                {
                    CylaLia.ProcessForce.API.Core.UDOBean udo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", udoType) as CylaLia.ProcessForce.API.Core.UDOBean;
                    ((CylaLia.ProcessForce.API.Core.UIUDOBean)udo).LoadFromForm(ParentForm);
                    CylaLia.ProcessForce.API.Core.ChildBeans childBean = udo.Childs[childConst];
                    childBean.SetCurrentLine(row - 1);
                    childBean = childBean.CurrentChild as CylaLia.ProcessForce.API.Core.ChildBeans;

                    // NewMechanism UDOs are set through FieldDictionary, and OcrCodes also
                    // receives the full unsplit string. Other child beans are set through
                    // reflection on their U_OcrCode properties. A property the bean lacks makes
                    // GetProperty return null, so SetValue throws and the method returns false.
                    if (udo.NewMechanism)
                    {
                        childBean.FieldDictionary["U_OcrCode"].Value = ocrCodesList[0];
                        childBean.FieldDictionary["U_OcrCode2"].Value = ocrCodesList[1];
                        childBean.FieldDictionary["U_OcrCode3"].Value = ocrCodesList[2];
                        childBean.FieldDictionary["U_OcrCode4"].Value = ocrCodesList[3];
                        childBean.FieldDictionary["U_OcrCode5"].Value = ocrCodesList[4];
                        childBean.FieldDictionary["OcrCodes"].Value = fullOcrCodes;
                    }
                    else
                    {
                        Type t = childBean.GetType();
                        PropertyInfo ocrCode = t.GetProperty("U_OcrCode");
                        PropertyInfo ocrCode2 = t.GetProperty("U_OcrCode2");
                        PropertyInfo ocrCode3 = t.GetProperty("U_OcrCode3");
                        PropertyInfo ocrCode4 = t.GetProperty("U_OcrCode4");
                        PropertyInfo ocrCode5 = t.GetProperty("U_OcrCode5");
                        PropertyInfo ocrCodes = t.GetProperty("OcrCodes");
                        ocrCode.SetValue(childBean, ocrCodesList[0], null);
                        ocrCode2.SetValue(childBean, ocrCodesList[1], null);
                        ocrCode3.SetValue(childBean, ocrCodesList[2], null);
                        ocrCode4.SetValue(childBean, ocrCodesList[3], null);
                        ocrCode5.SetValue(childBean, ocrCodesList[4], null);
                    }
                    ((CylaLia.ProcessForce.API.Core.UIUDOBean)udo).LoadToForm(ParentForm);
                    return true;
                }
                else
                    return false;
            }
            catch (Exception e)
            {
                return false;
            }
        }

        /// <summary>
        /// Header counterpart of the matrix method: the same splitting, padding and validation, but
        /// the slots and the original text go into the UDO's own fields rather than a child line.
        /// </summary>
        public static bool SetOcrCodesIntoUdoAndDisplayOnHeader(CylaLia.ProcessForce.API.Core.ObjectTypes udoType, int row, Form ParentForm, string fullOcrCodes)
        {
            try
            {
                // fullOcrCodes is consumed while splitting, so temp keeps the original text for
                // the OcrCodes field.
                string temp = fullOcrCodes;
                List<string> ocrCodesList = new List<string>();
                if (!string.IsNullOrEmpty(fullOcrCodes))
                {
                    while (fullOcrCodes.Contains(";"))
                    {
                        ocrCodesList.Add(fullOcrCodes.Substring(0, fullOcrCodes.IndexOf(';')));
                        fullOcrCodes = fullOcrCodes.Substring(fullOcrCodes.IndexOf(';') + 1);
                    }
                    ocrCodesList.Add(fullOcrCodes);
                    while (ocrCodesList.Count < 5)
                    {
                        ocrCodesList.Add("");
                    }
                }
                if (CheckIfWrittenOcrCodesExistsInDatabase(ocrCodesList.ToArray()))
                {
                    CylaLia.ProcessForce.API.Core.UDOBean udo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", udoType) as CylaLia.ProcessForce.API.Core.UDOBean;
                    ((CylaLia.ProcessForce.API.Core.UIUDOBean)udo).LoadFromForm(ParentForm);
                    udo.FieldDictionary["U_OcrCode"].Value = ocrCodesList[0];
                    udo.FieldDictionary["U_OcrCode2"].Value = ocrCodesList[1];
                    udo.FieldDictionary["U_OcrCode3"].Value = ocrCodesList[2];
                    udo.FieldDictionary["U_OcrCode4"].Value = ocrCodesList[3];
                    udo.FieldDictionary["U_OcrCode5"].Value = ocrCodesList[4];
                    udo.FieldDictionary["OcrCodes"].Value = temp;
                    ((CylaLia.ProcessForce.API.Core.UIUDOBean)udo).LoadToForm(ParentForm);
                    return true;
                }
                else
                    return false;
            }
            catch (Exception e)
            {
                return false;
            }

        }

        /// <summary>
        /// Opens the dialog through FormDispatcher and takes the active form as the new dialog, so
        /// the load must leave that form active. It stores the parent form UID and base object name
        /// that OnClickBefore later reads. It then reads the five codes from child line row - 1 of
        /// childConst and fills matrix "3" with them. Any exception is swallowed, so callers get no
        /// signal of failure.
        /// </summary>
        public static void DispatchDistributionRuleFormFromYellowArrowMatrix(CylaLia.ProcessForce.API.Core.ObjectTypes udoType, string childConst, int row, Form ParentForm, string formUniqueID, string distRuleBaseObj)
        {
            try
            {
                CylaLia.Core.UI.Forms.FormDispatcher.Dispatch("DORBEFEN_SDRF").LoadForm(null); //load SDR Form;
                Form baseForm = ConnectionHolder.Application.Forms.ActiveForm;
                baseForm.DataSources.UserDataSources.Item("BaseFormDS").ValueEx = formUniqueID;//BaseFormDS(BaseFormUid)
                baseForm.DataSources.UserDataSources.Item("BaseObjDS").ValueEx = distRuleBaseObj;//BaseObjDS(object) Distribution Rules is type of object
                CylaLia.ProcessForce.API.Documents.SelectDistributionRule.ISelectDistributionRule selectDistributionRule = new CylaLia.ProcessForce.API.Documents.SelectDistributionRule.SelectDistributionRule(String.Empty);

                CylaLia.ProcessForce.API.Core.UDOBean udo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", udoType) as CylaLia.ProcessForce.API.Core.UDOBean;
                ((CylaLia.ProcessForce.API.Core.UIUDOBean)udo).LoadFromForm(ParentForm);
                CylaLia.ProcessForce.API.Core.ChildBeans childBean = udo.Childs[childConst];
                childBean.SetCurrentLine(row - 1);
                childBean = childBean.CurrentChild as CylaLia.ProcessForce.API.Core.ChildBeans;
                // Slot order matches dimension order: index 0 holds U_OcrCode and index 4 holds
                // U_OcrCode5.
                string[] ocrCodes = new string[5];

                if (udo.NewMechanism)
                {
                    ocrCodes = new string[5] { (childBean.FieldDictionary["U_OcrCode"].Value),
                                           (childBean.FieldDictionary["U_OcrCode2"].Value),
                                           (childBean.FieldDictionary["U_OcrCode3"].Value),
                                           (childBean.FieldDictionary["U_OcrCode4"].Value),
                                           (childBean.FieldDictionary["U_OcrCode5"].Value) };
                }
                else
                {
                    Type t = childBean.GetType();
                    PropertyInfo ocrCode = t.GetProperty("U_OcrCode");
                    PropertyInfo ocrCode2 = t.GetProperty("U_OcrCode2");
                    PropertyInfo ocrCode3 = t.GetProperty("U_OcrCode3");
                    PropertyInfo ocrCode4 = t.GetProperty("U_OcrCode4");
                    PropertyInfo ocrCode5 = t.GetProperty("U_OcrCode5");
                    PropertyInfo ocrCodes1 = t.GetProperty("OcrCodes");
                    // Beans without NewMechanism are read through reflection, converting each
                    // property value with ToString.
                    ocrCodes = new string[5] { ocrCode.GetValue(childBean, null).ToString(),
                                               ocrCode2.GetValue(childBean, null).ToString(),
                                               ocrCode3.GetValue(childBean, null).ToString(),
                                               ocrCode4.GetValue(childBean, null).ToString(),
                                               ocrCode5.GetValue(childBean, null).ToString() };
                }
                // SetLines receives the five codes, and LoadToForm writes them into matrix "3" of
                // the newly opened dialog.
                selectDistributionRule.SetLines(ocrCodes);
                selectDistributionRule.LoadToForm(ref baseForm, "3");
            }
            catch (Exception e)
            {
            }

        }
        //DISPATCH DISTR RULE FORM FOR HEADER
        public static void DispatchDistributionRuleFormFromYellowArrowHeader(CylaLia.ProcessForce.API.Core.ObjectTypes udoType, int row, Form ParentForm, string formUniqueID, string distRuleBaseObj)
        {
            // Header variant of the dispatch: the dialog is set up the same way, but the codes
            // come from the UDO's header fields and failures are rethrown instead of swallowed.
            try
            {
                CylaLia.Core.UI.Forms.FormDispatcher.Dispatch("DORBEFEN_SDRF").LoadForm(null); //load SDR Form;
                Form baseForm = ConnectionHolder.Application.Forms.ActiveForm;
                baseForm.DataSources.UserDataSources.Item("BaseFormDS").ValueEx = formUniqueID;//BaseFormDS(BaseFormUid)
                baseForm.DataSources.UserDataSources.Item("BaseObjDS").ValueEx = distRuleBaseObj;//BaseObjDS(object) Distribution Rules is type of object
                CylaLia.ProcessForce.API.Documents.SelectDistributionRule.ISelectDistributionRule selectDistributionRule = new CylaLia.ProcessForce.API.Documents.SelectDistributionRule.SelectDistributionRule(String.Empty);

                CylaLia.ProcessForce.API.Core.UDOBean udo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", udoType) as CylaLia.ProcessForce.API.Core.UDOBean;
                ((CylaLia.ProcessForce.API.Core.UIUDOBean)udo).LoadFromForm(ParentForm);

                string[] ocrCodes = new string[5] {(udo.FieldDictionary["U_OcrCode"].Value),
                                                   (udo.FieldDictionary["U_OcrCode2"].Value),
                                                   (udo.FieldDictionary["U_OcrCode3"].Value),
                                                   (udo.FieldDictionary["U_OcrCode4"].Value),
                                                   (udo.FieldDictionary["U_OcrCode5"].Value) };
                selectDistributionRule.SetLines(ocrCodes);
                selectDistributionRule.LoadToForm(ref baseForm, "3");
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Blanks the five header slots and OcrCodes on the parent form's UDO, then loads it back
        /// so the form shows the fields empty.
        /// </summary>
        public static void CleanOcrCodesHeader(CylaLia.ProcessForce.API.Core.ObjectTypes udoType, int row, Form ParentForm)
        {
            try
            {
                CylaLia.ProcessForce.API.Core.UDOBean udo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", udoType) as CylaLia.ProcessForce.API.Core.UDOBean;
                ((CylaLia.ProcessForce.API.Core.UIUDOBean)udo).LoadFromForm(ParentForm);
                udo.FieldDictionary["U_OcrCode"].Value = "";
                udo.FieldDictionary["U_OcrCode2"].Value = "";
                udo.FieldDictionary["U_OcrCode3"].Value = "";
                udo.FieldDictionary["U_OcrCode4"].Value = "";
                udo.FieldDictionary["U_OcrCode5"].Value = "";
                udo.FieldDictionary["OcrCodes"].Value = "";

                ((CylaLia.ProcessForce.API.Core.UIUDOBean)udo).LoadToForm(ParentForm);
            }
            catch (Exception e)
            {
                throw;
            }

        }

        /// <summary>
        /// Performs the same clearing on child line row - 1 of childConst. For beans without
        /// NewMechanism, the five properties are blanked through reflection.
        /// </summary>
        public static void CleanOcrCodesMatrix(CylaLia.ProcessForce.API.Core.ObjectTypes udoType, string childConst, int row, Form ParentForm)
        {
            try
            {
                CylaLia.ProcessForce.API.Core.UDOBean udo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", udoType) as CylaLia.ProcessForce.API.Core.UDOBean;
                ((CylaLia.ProcessForce.API.Core.UIUDOBean)udo).LoadFromForm(ParentForm);
                CylaLia.ProcessForce.API.Core.ChildBeans childBean = udo.Childs[childConst];
                childBean.SetCurrentLine(row - 1);
                childBean = childBean.CurrentChild as CylaLia.ProcessForce.API.Core.ChildBeans;
                if (udo.NewMechanism)
                {
                    childBean.FieldDictionary["U_OcrCode"].Value = "";
                    childBean.FieldDictionary["U_OcrCode2"].Value = "";
                    childBean.FieldDictionary["U_OcrCode3"].Value = "";
                    childBean.FieldDictionary["U_OcrCode4"].Value = "";
                    childBean.FieldDictionary["U_OcrCode5"].Value = "";
                    childBean.FieldDictionary["OcrCodes"].Value = "";
                }
                else
                {
                    Type t = childBean.GetType();
                    PropertyInfo ocrCode = t.GetProperty("U_OcrCode");
                    PropertyInfo ocrCode2 = t.GetProperty("U_OcrCode2");
                    PropertyInfo ocrCode3 = t.GetProperty("U_OcrCode3");
                    PropertyInfo ocrCode4 = t.GetProperty("U_OcrCode4");
                    PropertyInfo ocrCode5 = t.GetProperty("U_OcrCode5");
                    PropertyInfo ocrCodes = t.GetProperty("OcrCodes");
                    ocrCode.SetValue(childBean, "", null);
                    ocrCode2.SetValue(childBean, "", null);
                    ocrCode3.SetValue(childBean, "", null);
                    ocrCode4.SetValue(childBean, "", null);
                    ocrCode5.SetValue(childBean, "", null);
                }

                ((CylaLia.ProcessForce.API.Core.UIUDOBean)udo).LoadToForm(ParentForm);
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Accepts the codes only if each non-empty one at position i is an active OOCR rule of
        /// dimension i + 1. A single query fetches OcrCode and DimCode for all active rows whose
        /// code is in the list, and each slot is then matched against those pairs. For example, a
        /// code that exists only in dimension 2 but sits in slot 3 fails. Empty slots are skipped.
        /// Any exception, including an array shorter than five, yields false.
        /// </summary>
        public static bool CheckIfWrittenOcrCodesExistsInDatabase(string[] ocrCodes)
        {
            try
            {
                List<Tuple<string, int>> dbOcrCodesWithDimCode = new List<Tuple<string, int>>();
                QueryManager qm = new QueryManager();
                qm.SimpleTableName = "OOCR";
                qm.SimpleWhereFields = new string[] { "Active", "OcrCode" };
                qm.SimpleReultFields = new string[] { "OcrCode", "DimCode" };
                using (CTRecordset rs = qm.ExecuteSimpleParameters("", "Y", CylaLia.Core.DI.Database.QueryManager.GenerateSqlInStatment<string>(ocrCodes)))
                {
                    // The count-down only sets how many records are read; MoveNext advances
                    // through them in order.
                    for (int i = rs.RecordCount; i > 0; i--)
                    {
                        dbOcrCodesWithDimCode.Add(new Tuple<string, int>(rs.Fields.Item("OcrCode").Value, rs.Fields.Item("DimCode").Value));
                        rs.MoveNext();
                    }
                }
                // If every slot is empty, no comparison runs and the method returns true.
                for (int i = 0; i < 5; i++)
                {
                    if (!string.IsNullOrEmpty(ocrCodes[i]))
                    {
                        bool contains = false;
                        for (int j = 0; j < dbOcrCodesWithDimCode.Count; j++)
                        {
                            if (dbOcrCodesWithDimCode[j].Item1 == ocrCodes[i] && dbOcrCodesWithDimCode[j].Item2 == i + 1)
                            {
                                contains = true;
                                break;
                            }
                        }
                        if (contains == false)
                            return false;
                    }
                }
                return true;

            }
            catch (Exception e)
            {
                return false;
            }
        }
    }
}
