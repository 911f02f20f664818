/*
 * Extends the SAP Business One form of type "180" so that each row of matrix "38" can be linked to
 * a complaint document. After the form loads, the handler registers a single-select
 * choose-from-list over "DORBEFEN_Complaint" objects, attaches it to column U_CmplDocEntry and
 * sets translated captions on the three complaint columns. Before that list opens, it is filtered
 * to the form's business partner and the row's item code. After a pick, the row's DocEntry, DocNum
 * and Series cells are filled; a pick from list "6" on a row clears all three. HandleEvent claims
 * events only when the form type matches.
 */
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Errors;
using CylaLia.ProcessForce.UI.Events.helpers;
using System;
using System.Resources;
using CylaLia.Core.Connection;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.SAP.SalesReturn
{
    /// <summary>
    /// The same form type string is tested in HandleEvent.
    /// </summary>
    [EnableEvent("180")]
    internal class SalesReturnEventHandler : ApplicationItemEvent
    {
        public SalesReturnEventHandler()
        {
            
        }
        /// <summary>
        /// Must run before the choose-from-list events, because OnChooseFromListBefore looks up
        /// "CFL_ComplaintDocumentId" by ID and has no fallback if the list was never added.
        /// </summary>
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var chooseFromListCreationParams = ConnectionHolder.Application.CreateObject(SAPbouiCOM.BoCreatableObjectType.cot_ChooseFromListCreationParams) as SAPbouiCOM.ChooseFromListCreationParams;
                chooseFromListCreationParams.MultiSelection = false;
                chooseFromListCreationParams.ObjectType = "DORBEFEN_Complaint";
                chooseFromListCreationParams.UniqueID = "CFL_ComplaintDocumentId";
                SAPbouiCOM.Form form = itemEvent.CurrentForm;
                // The list is added before the column is bound to it, since ChooseFromListUID
                // refers to it by this UniqueID.
                form.ChooseFromLists.Add(chooseFromListCreationParams);
                SAPbouiCOM.Matrix matrix = form.Items.Item("38").Specific as SAPbouiCOM.Matrix;
                SAPbouiCOM.Column columnDocEntry = matrix.Columns.Item("U_CmplDocEntry");
                columnDocEntry.ChooseFromListUID = "CFL_ComplaintDocumentId";
                // The selected complaint's DocEntry field is the value carried into this column.
                columnDocEntry.ChooseFromListAlias = "DocEntry";
                columnDocEntry.TitleObject.Caption = Translation.GetTranslatedMessage("DORBEFEN_SalesReturn_ComplaintDocEntryColumnCaption");
                // A failing Editable setter is ignored so the remaining columns still get their
                // captions.
                try
                {
                    columnDocEntry.Editable = true;
                }
                catch { }
                SAPbouiCOM.Column columnDocNum = matrix.Columns.Item("U_CmplDocNum");
                columnDocNum.TitleObject.Caption = Translation.GetTranslatedMessage("DORBEFEN_SalesReturn_ComplaintDocNumColumnCaption");
                try
                {
                    // DocNum and Series start read-only; only OnChooseFromListAfter writes them,
                    // unlocking them briefly to do so.
                    columnDocNum.Editable = false;
                }
                catch { }
                SAPbouiCOM.Column columnSeries = matrix.Columns.Item("U_CmplSeries");
                columnSeries.TitleObject.Caption = Translation.GetTranslatedMessage("DORBEFEN_SalesReturn_ComplaintSeriesColumnCaption");
                try
                {
                    columnSeries.Editable = false;
                }
                catch { }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage(ex.Message);
ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Only the complaint column of matrix "38" gets filtered; other lists open unchanged.
            if (itemEvent.ItemUID == "38" && itemEvent.ColUID == "U_CmplDocEntry")
            {
                var form = itemEvent.CurrentForm;
                var chooseFromList = form.ChooseFromLists.Item("CFL_ComplaintDocumentId");
                // The conditions are rebuilt each time the list opens, because they depend on the
                // current row's item code.
                chooseFromList.SetConditions(GetComplaintConditions(form, itemEvent));
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var chooseFromListEvent = itemEvent.CFL_Event;
                // A cancelled choice with no rows selected leaves the row untouched.
                if (!(chooseFromListEvent.SelectedObjects == null || chooseFromListEvent.SelectedObjects.Rows.Count <= 0))
                {
                    if (chooseFromListEvent.ChooseFromListUID == @"CFL_ComplaintDocumentId")
                    {
                        SAPbouiCOM.Matrix matrix = itemEvent.CurrentForm.Items.Item("38").Specific as SAPbouiCOM.Matrix;
                        // The columns are made editable before writing, because the cells are
                        // written through their EditText; they are locked again further down.
                        matrix.Columns.Item("U_CmplDocNum").Editable = true;
                        matrix.Columns.Item("U_CmplSeries").Editable = true;
                        try
                        {
                            SAPbouiCOM.EditText editTextDocEntry = (matrix.GetCellSpecific("U_CmplDocEntry", itemEvent.Row) as SAPbouiCOM.EditText);
                            // Only the first selected row (index 0) is read, which matches the
                            // MultiSelection = false set at load. Each cell write has its own try
                            // so one failure doesn't stop the others.
                            editTextDocEntry.Value = (chooseFromListEvent.SelectedObjects.GetValue("DocEntry", 0)).ToString();
                        }
                        catch
                        { }
                        try
                        {
                            SAPbouiCOM.EditText editTextDocNum = (matrix.GetCellSpecific("U_CmplDocNum", itemEvent.Row) as SAPbouiCOM.EditText);
                            editTextDocNum.Value = (chooseFromListEvent.SelectedObjects.GetValue("DocNum", 0)).ToString();
                        }
                        catch
                        { }
                        try
                        {
                            SAPbouiCOM.EditText editTextSeries = (matrix.GetCellSpecific("U_CmplSeries", itemEvent.Row) as SAPbouiCOM.EditText);
                            editTextSeries.Value = (chooseFromListEvent.SelectedObjects.GetValue("Series", 0)).ToString();
                        }
                        catch
                        { }
                        // Locks the display columns again once their values are written.
                        try
                        {
                            matrix.Columns.Item("U_CmplDocNum").Editable = false;
                            matrix.Columns.Item("U_CmplSeries").Editable = false;
                        }
                        catch
                        { }
                    }
                    else if (chooseFromListEvent.ChooseFromListUID == "6")
                    {
                        SAPbouiCOM.Matrix matrix = itemEvent.CurrentForm.Items.Item("38").Specific as SAPbouiCOM.Matrix;
                        matrix.Columns.Item("U_CmplDocNum").Editable = true;
                        matrix.Columns.Item("U_CmplSeries").Editable = true;
                        try
                        {
                            // SetCellWithoutValidation writes an empty value straight into the
                            // cell.
                            matrix.SetCellWithoutValidation(itemEvent.Row, "U_CmplDocEntry", "");
                        }
                        catch
                        { }
                        try
                        {
                            matrix.SetCellWithoutValidation(itemEvent.Row, "U_CmplDocNum", "");
                        }
                        catch
                        { }
                        try
                        {
                            matrix.SetCellWithoutValidation(itemEvent.Row, "U_CmplSeries", "");
                        }
                        catch
                        { }
                        try
                        {
                            matrix.Columns.Item("U_CmplDocNum").Editable = false;
                            matrix.Columns.Item("U_CmplSeries").Editable = false;
                        }
                        catch
                        { }
                    }
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage(ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }
        /// <summary>
        /// Returns true only when FormTypeEx is "180"; a null form type gives false.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            bool isFormManaged;

            if (itemEvent.FormTypeEx != null && itemEvent.FormTypeEx == "180")
            {
                isFormManaged = true;
            }
            else
            {
                isFormManaged = false;
            }

            return isFormManaged;
        }
        /// <summary>
        /// Builds the filter ((U_BpCode = card code) AND (U_ItemCode = row item)): the first
        /// condition opens two brackets and closes one, the second opens one and closes two. For
        /// example, CardCode "C100  " and item "A1" in column "1" give U_BpCode = "C100" AND
        /// U_ItemCode = "A1".
        /// </summary>
        private SAPbouiCOM.Conditions GetComplaintConditions(SAPbouiCOM.Form form, PItemEvent itemEvent) {
            SAPbouiCOM.Conditions conditions = new SAPbouiCOM.Conditions();
            SAPbouiCOM.Condition condition = conditions.Add();
            condition.BracketOpenNum = 2;
            condition.Alias = "U_BpCode";
            condition.Operation = SAPbouiCOM.BoConditionOperation.co_EQUAL;
            // TrimEnd strips trailing blanks from the data source value, so the equality test
            // matches the stored code.
            condition.CondVal = form.DataSources.DBDataSources.Item("ORDN").GetValue("CardCode",0).TrimEnd();
            condition.BracketCloseNum = 1;
            // The relationship set on the first condition joins it to the next one with AND.
            condition.Relationship = SAPbouiCOM.BoConditionRelationship.cr_AND;

            var matrix = form.Items.Item("38").Specific as SAPbouiCOM.Matrix;
            // Reads the item code from column "1" of the row whose choose-from-list is opening.
            string itemCode = (matrix.GetCellSpecific("1", itemEvent.Row) as SAPbouiCOM.EditText).Value;
            condition = conditions.Add();
            condition.BracketOpenNum = 1;
            condition.Alias = "U_ItemCode";
            condition.Operation = SAPbouiCOM.BoConditionOperation.co_EQUAL;
            condition.CondVal = itemCode;
            condition.BracketCloseNum = 2;

            return conditions;
        }
    }
}
