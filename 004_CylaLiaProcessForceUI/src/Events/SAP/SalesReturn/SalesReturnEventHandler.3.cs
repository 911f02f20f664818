/*
 * Adds a choose-from-list to the line matrix "38" of form type "180", so each row can link to one
 * DORBEFEN_Complaint document, and stores the chosen document's DocEntry, DocNum and Series in the
 * row's user columns. On form load the list is registered under the UID "CFL_ComplaintDocumentId"
 * and bound to U_CmplDocEntry, and the three columns get translated captions. Before the list
 * opens, its conditions are rebuilt from the header CardCode and the current row's column "1"
 * value. After a pick the three cells are filled, and after a pick from list "6" they are cleared.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using SAPbouiCOM;
using System;
using CylaLia.Core.Translations;

namespace CylaLia.ProcessForce.UI.Events.SAP.SalesReturn
{
     [EnableEvent("180")]
    class SalesReturnEventHandler : ApplicationItemEvent 
    {
        public SalesReturnEventHandler() : base() { }

        /// <summary>
        /// The list must be added to the form before its UID is assigned to the column, because the
        /// column can only refer to a list the form already holds. Any failure in this setup is
        /// shown in the status bar and registered.
        /// </summary>
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                ChooseFromListCreationParams cflParams = ConnectionHolder.Application.CreateObject(BoCreatableObjectType.cot_ChooseFromListCreationParams);
                // Only one complaint can be picked, which is why later code reads just row 0 of
                // the selection.
                cflParams.MultiSelection = false;
                cflParams.ObjectType = "DORBEFEN_Complaint";
                cflParams.UniqueID = "CFL_ComplaintDocumentId";
                SAPbouiCOM.Form form = itemEvent.CurrentForm;
                form.ChooseFromLists.Add(cflParams);
                var matrix = (form.Items.Item("38").Specific as Matrix);
                var DocEntryColumn = matrix.Columns.Item("U_CmplDocEntry");
                DocEntryColumn.ChooseFromListUID = "CFL_ComplaintDocumentId";
                DocEntryColumn.ChooseFromListAlias = "DocEntry";
                DocEntryColumn.TitleObject.Caption = Translation.GetTranslatedMessage("DORBEFEN_SalesReturn_ComplaintDocEntryColumnCaption");
                // A failure to change editability is ignored, so the remaining columns are still
                // captioned and configured.
                try
                {
                    DocEntryColumn.Editable = true;
                }
                catch (Exception) { }
                var docNumColumn = matrix.Columns.Item("U_CmplDocNum");
                docNumColumn.TitleObject.Caption = Translation.GetTranslatedMessage("DORBEFEN_SalesReturn_ComplaintDocNumColumnCaption");
                try
                {
                     
                    docNumColumn.Editable = false;
                }
                catch (Exception) { }
                var serverColumn = matrix.Columns.Item("U_CmplSeries");
                serverColumn.TitleObject.Caption = Translation.GetTranslatedMessage("DORBEFEN_SalesReturn_ComplaintSeriesColumnCaption");
                try
                {
                    
                    serverColumn.Editable = false;
                }
                catch (Exception) { }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage(ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }
        /// <summary>
        /// Conditions are set on every opening rather than once at load, because the business
        /// partner and the row's column "1" value can change between openings.
        /// </summary>
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "38" && itemEvent.ColUID == "U_CmplDocEntry")
            {
                var Form = itemEvent.CurrentForm;
                Form.ChooseFromLists.Item("CFL_ComplaintDocumentId").SetConditions(GetComplaintConditions(Form,itemEvent));
            }
        }
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // A closed or cancelled list can deliver no selection, so null or empty selections
                // fall through and leave the row untouched.
                ChooseFromListEvent cflEvent = itemEvent.CFL_Event; if (cflEvent.SelectedObjects != null)
                {
                    if (cflEvent.SelectedObjects.Rows.Count > 0)
                    {
                        if (cflEvent.ChooseFromListUID == "CFL_ComplaintDocumentId")
                        {
                            var matrix = (itemEvent.CurrentForm.Items.Item("38").Specific as Matrix);

                            // The read-only DocNum and Series columns are unlocked only for the
                            // writes below and locked again afterwards, so users cannot type into
                            // them. Each cell write has its own try, so one failed write does not
                            // skip the others.
                            matrix.Columns.Item("U_CmplDocNum").Editable = true;
                            matrix.Columns.Item("U_CmplSeries").Editable = true;
                            try { (matrix.GetCellSpecific("U_CmplDocEntry", itemEvent.Row)).Value = (cflEvent.SelectedObjects.GetValue("DocEntry", 0)).ToString(); } catch { }
                            try { (matrix.GetCellSpecific("U_CmplDocNum", itemEvent.Row)).Value = (cflEvent.SelectedObjects.GetValue("DocNum", 0)).ToString(); } catch { }
                            try { (matrix.GetCellSpecific("U_CmplSeries", itemEvent.Row)).Value = (cflEvent.SelectedObjects.GetValue("Series", 0)).ToString(); } catch { }
                            try
                            {
                                matrix.Columns.Item("U_CmplDocNum").Editable = false;
                                matrix.Columns.Item("U_CmplSeries").Editable = false;
                            }
                            catch (Exception) { }
                        }
                        else if (cflEvent.ChooseFromListUID == "6")
                        {
                            var matrix = (itemEvent.CurrentForm.Items.Item("38").Specific as Matrix);

                            matrix.Columns.Item("U_CmplDocNum").Editable = true;
                            matrix.Columns.Item("U_CmplSeries").Editable = true;
                            try { matrix.SetCellWithoutValidation(itemEvent.Row, "U_CmplDocEntry", ""); } catch { }
                            try { matrix.SetCellWithoutValidation(itemEvent.Row, "U_CmplDocNum", ""); } catch { }
                            try { matrix.SetCellWithoutValidation(itemEvent.Row, "U_CmplSeries", ""); } catch { }
                            try
                            {
                                matrix.Columns.Item("U_CmplDocNum").Editable = false;
                                matrix.Columns.Item("U_CmplSeries").Editable = false;
                            }
                            catch (Exception) { }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage(ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }
        /// <summary>
        /// The base class uses this to route only events from form type "180" to this handler.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "180";
        }
        /// <summary>
        /// The conditions form (U_BpCode = CardCode) AND (U_ItemCode = row value). The first
        /// condition opens two brackets and closes one, and the second opens one and closes two, so
        /// the brackets balance at three and three. For example, with CardCode "C100" and row value
        /// "A1", the list shows only complaints for that partner and that item.
        /// </summary>
        private SAPbouiCOM.Conditions GetComplaintConditions(SAPbouiCOM.Form form,PItemEvent itemEvent)
        {
            SAPbouiCOM.Conditions result = new SAPbouiCOM.Conditions();

            SAPbouiCOM.Condition condition = result.Add();
            condition.BracketOpenNum = 2;
            condition.Alias = "U_BpCode";
            condition.Operation = SAPbouiCOM.BoConditionOperation.co_EQUAL;
            // Trailing spaces are trimmed so the equality match compares the bare code.
            condition.CondVal = form.DataSources.DBDataSources.Item("ORDN").GetValue("CardCode", 0).TrimEnd();
            condition.BracketCloseNum = 1;
            condition.Relationship = SAPbouiCOM.BoConditionRelationship.cr_AND;
            var matrix = (form.Items.Item("38").Specific as Matrix);
            // The value comes from column "1" of the row that triggered the event. An empty cell
            // therefore filters for an empty U_ItemCode.
            var itemCode = (matrix.GetCellSpecific("1", itemEvent.Row)).Value;

            var condition2 = result.Add();
            condition2.BracketOpenNum = 1;
            condition2.Alias = "U_ItemCode";
            condition2.Operation = SAPbouiCOM.BoConditionOperation.co_EQUAL;
            condition2.CondVal =itemCode;
            condition2.BracketCloseNum = 2;

            return result;

        }
    }

}
