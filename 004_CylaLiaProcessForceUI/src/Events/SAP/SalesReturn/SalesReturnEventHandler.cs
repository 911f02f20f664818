/*
 * Lets each row of matrix "38" on form type "180" be linked to a complaint record. On form load it
 * registers a single-selection choose-from-list over the complaint object, binds it to the
 * complaint DocEntry column, sets translated captions and locks the DocNum and Series columns.
 * Before the list opens, its choices are filtered to the header business partner and the row's
 * item code. A picked complaint fills the row's three complaint cells, while a pick from
 * choose-from-list "6" clears them.
 */
using System;

namespace CylaLia.ProcessForce.UI.Events.SAP.SalesReturn
{
    [CylaLia.Core.UI.Attributes.EnableEvent("180")]
    class SalesReturnEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {

        public SalesReturnEventHandler() : base()
        {

        }

        /// <summary>
        /// The choose-from-list is added to the form before the column refers to it by its
        /// UniqueID, so the binding below can resolve it. Any failure is shown on the status bar
        /// and also registered.
        /// </summary>
        public override void OnFormLoadAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                SAPbouiCOM.ChooseFromListCreationParams oCFLsParams = Core.Connection.ConnectionHolder.Application.CreateObject(SAPbouiCOM.BoCreatableObjectType.cot_ChooseFromListCreationParams);
                oCFLsParams.MultiSelection = false;
                oCFLsParams.ObjectType = "DORBEFEN_Complaint";
                oCFLsParams.UniqueID = "CFL_ComplaintDocumentId";
                var form = itemEvent.CurrentForm;
                form.ChooseFromLists.Add(oCFLsParams);
                var matrix = form.Items.Item("38").Specific as SAPbouiCOM.Matrix;
                var docEntryColumn = matrix.Columns.Item("U_CmplDocEntry");
                docEntryColumn.ChooseFromListUID = "CFL_ComplaintDocumentId";
                docEntryColumn.ChooseFromListAlias = "DocEntry";
                docEntryColumn.TitleObject.Caption = CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_SalesReturn_ComplaintDocEntryColumnCaption");
                // Each Editable change has its own empty catch so a refusal does not stop the
                // remaining caption and lock setup.
                try
                {
                    docEntryColumn.Editable = true;
                }
                catch { }
                var docNumColumn = matrix.Columns.Item("U_CmplDocNum");
                docNumColumn.TitleObject.Caption = CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_SalesReturn_ComplaintDocNumColumnCaption");
                try
                {
                    // DocNum and Series stay read-only so they are filled only from the chosen
                    // complaint, not typed in.
                    docNumColumn.Editable = false;
                }
                catch { }
                var seriesColumn = matrix.Columns.Item("U_CmplSeries");
                seriesColumn.TitleObject.Caption = CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_SalesReturn_ComplaintSeriesColumnCaption");
                try
                {
                    seriesColumn.Editable = false;
                }
                catch { }
            }
            catch (Exception ex)
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage(ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }
        /// <summary>
        /// Conditions are rebuilt on every opening because they depend on the current row's item
        /// code.
        /// </summary>
        public override void OnChooseFromListBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "38" && itemEvent.ColUID == "U_CmplDocEntry")
            {
                var form = itemEvent.CurrentForm;
                form.ChooseFromLists.Item("CFL_ComplaintDocumentId").SetConditions(GetComplaintConditions(form, itemEvent));
            }
        }


        public override void OnChooseFromListAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            SAPbouiCOM.ChooseFromListEvent oCFLEvento = (SAPbouiCOM.ChooseFromListEvent)itemEvent.CFL_Event;

            try
            {
                // An empty or absent selection, as when the list is closed without a choice,
                // leaves the row untouched.
                if (oCFLEvento.SelectedObjects != null && oCFLEvento.SelectedObjects.Rows.Count > 0)
                {
                    if (oCFLEvento.ChooseFromListUID == "CFL_ComplaintDocumentId")
                    {
                        var matrix = itemEvent.CurrentForm.Items.Item("38").Specific as SAPbouiCOM.Matrix;
                        // The locked columns are unlocked so the writes below can set their cells,
                        // then locked again afterwards.
                        matrix.Columns.Item("U_CmplDocNum").Editable = true;
                        matrix.Columns.Item("U_CmplSeries").Editable = true;

                        try
                        {
                            // Values come from selected row 0, the only one possible with
                            // MultiSelection off. Each write is guarded separately so one failing
                            // cell does not skip the others.
                            matrix.GetCellSpecific("U_CmplDocEntry", itemEvent.Row).Value = oCFLEvento.SelectedObjects.GetValue("DocEntry", 0).ToString();
                        }
                        catch { }
                        try
                        {
                            matrix.GetCellSpecific("U_CmplDocNum", itemEvent.Row).Value = oCFLEvento.SelectedObjects.GetValue("DocNum", 0).ToString();
                        }
                        catch { }
                        try
                        {
                            matrix.GetCellSpecific("U_CmplSeries", itemEvent.Row).Value = oCFLEvento.SelectedObjects.GetValue("Series", 0).ToString();
                        }
                        catch { }

                        try {
                            matrix.Columns.Item("U_CmplDocNum").Editable = false;
                            matrix.Columns.Item("U_CmplSeries").Editable = false;
                        } catch { }

                    }

                    // A selection from choose-from-list "6" on a row empties all three complaint
                    // cells of that row. SetCellWithoutValidation writes without the validation a
                    // normal cell edit would trigger.
                    if (oCFLEvento.ChooseFromListUID == "6")
                    {
                        var matrix = itemEvent.CurrentForm.Items.Item("38").Specific as SAPbouiCOM.Matrix;
                        matrix.Columns.Item("U_CmplDocNum").Editable = true;
                        matrix.Columns.Item("U_CmplSeries").Editable = true;
                        try { 
                            matrix.SetCellWithoutValidation(itemEvent.Row, "U_CmplDocEntry", "");
                        } catch { }
                        try
                        {
                            matrix.SetCellWithoutValidation(itemEvent.Row, "U_CmplDocNum", "");
                        }
                        catch { }
                        try
                        {
                            matrix.SetCellWithoutValidation(itemEvent.Row, "U_CmplSeries", "");
                        }
                        catch { }

                        try
                        {
                            matrix.Columns.Item("U_CmplDocNum").Editable = false;
                            matrix.Columns.Item("U_CmplSeries").Editable = false;
                        }
                        catch { }
                    }
                }
            }
            catch (Exception ex)
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage(ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        /// <summary>
        /// Only events from form type "180" are handled; all others are ignored.
        /// </summary>
        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "180";
        }


        /// <summary>
        /// Builds ((U_BpCode = header CardCode) AND (U_ItemCode = row item code)). The first
        /// condition opens two brackets and closes one, and the second opens one and closes two.
        /// For example, CardCode "C100 " and item "A1" admit only complaints with U_BpCode "C100"
        /// and U_ItemCode "A1".
        /// </summary>
        private SAPbouiCOM.Conditions GetComplaintConditions(SAPbouiCOM.Form form, CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            var conditions = new SAPbouiCOM.Conditions();
            var condition = conditions.Add();
            condition.BracketOpenNum = 2;
            condition.Alias = "U_BpCode";
            condition.Operation = SAPbouiCOM.BoConditionOperation.co_EQUAL;
            // Reads row 0 of the header data source. TrimEnd drops trailing spaces that would
            // otherwise prevent an equal match.
            condition.CondVal = form.DataSources.DBDataSources.Item("ORDN").GetValue("CardCode", 0).TrimEnd();
            condition.BracketCloseNum = 1;
            // The relationship set on the first condition joins it to the condition added next.
            condition.Relationship = SAPbouiCOM.BoConditionRelationship.cr_AND;

            var matrix = form.Items.Item("38").Specific as SAPbouiCOM.Matrix;
            // Reads column "1" of the row that raised the event. An empty cell gives an empty
            // value, so only complaints whose item code equals that empty value would match.
            string itemcode = ((SAPbouiCOM.EditText)matrix.GetCellSpecific("1", itemEvent.Row)).Value;
            condition = conditions.Add();
            condition.BracketOpenNum = 1;
            condition.Alias = "U_ItemCode";
            condition.Operation = SAPbouiCOM.BoConditionOperation.co_EQUAL;
            condition.CondVal = itemcode;
            condition.BracketCloseNum = 2;

            return conditions;
        }
    }
}
