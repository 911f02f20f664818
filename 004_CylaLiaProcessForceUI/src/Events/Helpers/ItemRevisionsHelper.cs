/*
 * Adds a revision choose-from-list to the matrices on SAP Business One forms and keeps the
 * revision cells in step with the item in each row. AddRevisionCodeCfl registers a single-select
 * list over the DORBEFEN_ItemRevisions object and binds it to the revision code column.
 * SetRevisionChooseFromListConditions narrows that list to the revisions of one item code whose
 * status is allowed for the form type. FillRevisionInMatrixRow writes a chosen code and its
 * description back into a row. Methods that obtain UI API objects release them in finally blocks,
 * and an empty matrix UID is resolved from the form's TypeEx by the document event handler.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Tools;
using CylaLia.ProcessForce.UI.Events.SAP.RevisionCodeOnSapDocuments;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.Helpers
{
    public static class ItemRevisionsHelper
    {
        /// <summary>
        /// The same UID is used to register the list on the form and to bind the revision code
        /// column to it.
        /// </summary>
        public const string RevisionCodeCflUid = "CFL_RevisionCode";
        public const string RevisionCodeColumnUid = "U_Revision";
        public const string RevisionNameColumnUid = "U_RevisionName";

        /// <summary>
        /// Resolves the matrix when none is given, adds the list and binds the column to it, so
        /// picking a revision copies that record's U_Code into the cell.
        /// </summary>
        public static void AddRevisionCodeCfl(Form form, string matrixUid = "", string columnUid = RevisionCodeColumnUid)
        {
            if (string.IsNullOrEmpty(matrixUid))
            {
                matrixUid = RevisionCodeOnSAPDocumentsEventHandler.GetMatrixUID(form.TypeEx);
            }

            var formItems = form.Items;
            var matrix = formItems.Item(matrixUid).Specific as Matrix;
            var matrixColumns = matrix.Columns;
            var codeColumn = matrixColumns.Item(columnUid);

            var chooseFromListCollection = form.ChooseFromLists;
            // The creation parameters are only needed while the list is added, and they are
            // released with the other COM objects below.
            var chooseFromListParams = ConnectionHolder.Application.CreateObject(BoCreatableObjectType.cot_ChooseFromListCreationParams) as ChooseFromListCreationParams;
            try
            {
                chooseFromListParams.ObjectType = "DORBEFEN_ItemRevisions";
                chooseFromListParams.UniqueID = RevisionCodeCflUid;
                chooseFromListParams.MultiSelection = false;
                chooseFromListCollection.Add(chooseFromListParams);

                codeColumn.ChooseFromListUID = RevisionCodeCflUid;
                codeColumn.ChooseFromListAlias = "U_Code";
            }
            finally
            {
                Memory.ReleaseComObject(chooseFromListParams, chooseFromListCollection, codeColumn, matrixColumns, matrix, formItems);
            }
        }

        /// <summary>
        /// Turns off editing of the description column in the resolved matrix, so that column is
        /// filled only by code such as FillRevisionInMatrixRow.
        /// </summary>
        public static void SetRevisionNameColumnReadOnly(Form form, string matrixUid = "", string revisionDescriptionColumnUid = RevisionNameColumnUid)
        {
            if (string.IsNullOrEmpty(matrixUid))
            {
                matrixUid = RevisionCodeOnSAPDocumentsEventHandler.GetMatrixUID(form.TypeEx);
            }

            var formItems = form.Items;
            var matrix = formItems.Item(matrixUid).Specific as Matrix;
            var matrixColumns = matrix.Columns;
            var revisionDesriptionColumn = matrixColumns.Item(revisionDescriptionColumnUid);

            var chooseFromListCollection = form.ChooseFromLists;
            var chooseFromListParams = ConnectionHolder.Application.CreateObject(BoCreatableObjectType.cot_ChooseFromListCreationParams) as ChooseFromListCreationParams;
            try
            {
                revisionDesriptionColumn.Editable = false;
            }
            finally
            {
                Memory.ReleaseComObject(chooseFromListParams, chooseFromListCollection, revisionDesriptionColumn, matrixColumns, matrix, formItems);
            }
        }

        /// <summary>
        /// Uses the default revision column UIDs with foceSet false, so both cells are written with
        /// SetCellWithoutValidation.
        /// </summary>
        public static void FillRevisionInMatrixRow(Form form, string matrixUid, int rowNumber, string revision, string revisionDescription)
        {
            FillRevisionInMatrixRow(form, matrixUid, RevisionCodeColumnUid, RevisionNameColumnUid, rowNumber, revision, revisionDescription);
        }

        /// <summary>
        /// Hidden columns are skipped, and a row past the end changes nothing: with RowCount 3 and
        /// rowNumber 4 the method returns before the form is frozen. With foceSet the description
        /// goes through the cell's EditText instead.
        /// </summary>
        public static void FillRevisionInMatrixRow(Form form, string matrixUid, string revisionColumnUid, string revisionDescriptionColumnUid, int rowNumber, string revision, string revisionDescription, bool foceSet = false)
        {
            var formItems = form.Items;
            var matrixItem = formItems.Item(matrixUid);
            var matrix = matrixItem.Specific as Matrix;
            // Records whether Freeze(true) ran, so the outer finally unfreezes only a form this
            // method froze and not after the early return.
            var frozen = false;

            try
            {
                if (rowNumber > matrix.RowCount)
                {
                    return;
                }

                // Freezing keeps the form from redrawing between the two cell writes. The outer
                // finally unfreezes the form once it has been frozen here.
                form.Freeze(true);
                frozen = true;

                var matrixColumns = matrix.Columns;
                var revisionColumn = matrixColumns.Item(revisionColumnUid);
                var revisionDescriptionColumn = matrixColumns.Item(revisionDescriptionColumnUid);

                try
                {
                    if (revisionColumn.Visible)
                    {
                        // SetCellWithoutValidation puts the value into the cell without running
                        // the matrix's validation.
                        matrix.SetCellWithoutValidation(rowNumber, revisionColumnUid, revision);
                    }

                    if (revisionDescriptionColumn.Visible)
                    {
                        if (foceSet)
                        {

                            // GetCellSpecific returns the cell's edit control, and its Value is
                            // set the way a typed entry would be.
                            var desc = matrix.GetCellSpecific(revisionDescriptionColumnUid, rowNumber) as EditText;
                            try
                            {
                                // Any exception from this assignment is caught and ignored, so the
                                // revision code written above stays in the row.
                                desc.Value = revisionDescription;
                            }
                            catch (Exception)
                            {
                            }
                            finally
                            {
                                Memory.ReleaseComObject(desc);
                            }
                        }
                        else
                        {
                            matrix.SetCellWithoutValidation(rowNumber, revisionDescriptionColumnUid, revisionDescription);
                        }
                    }
                }
                finally
                {

                    Memory.ReleaseComObject(revisionDescriptionColumn, revisionColumn, matrixColumns);
                }
            }
            finally
            {
                if (frozen)
                {
                    form.Freeze(false);
                }
                Memory.ReleaseComObject(matrix, matrixItem, formItems);
            }
        }

        /// <summary>
        /// Replaces the list's conditions with a filter built from the item code and the statuses
        /// the event handler allows for this form type.
        /// </summary>
        public static void SetRevisionChooseFromListConditions(Form form, string chooseFromListUid, string itemCode)
        {
            var chooseFromListCollection = form.ChooseFromLists;
            var chooseFromList = chooseFromListCollection.Item(chooseFromListUid);

            try
            {
                chooseFromList.SetConditions(GetRevisionChooseFromListConditions(itemCode, RevisionCodeOnSAPDocumentsEventHandler.GetAvailableStatusesForForm(form.TypeEx)));
            }
            finally
            {
                Memory.ReleaseComObject(chooseFromList, chooseFromListCollection);
            }
        }

        /// <summary>
        /// Reads the item code from the given row first; a row past the end gives an empty code,
        /// and then no filter is built from it.
        /// </summary>
        public static void SetRevisionChooseFromListConditions(Form form, string chooseFromListUid, string matrixUid, string itemCodeColumnUid, int rowNumber)
        {
            SetRevisionChooseFromListConditions(form, chooseFromListUid, GetSelectedItemCode(form, matrixUid, itemCodeColumnUid, rowNumber));
        }

        private static string GetSelectedItemCode(Form form, string matrixUid, string itemCodeColumnUid, int rowNumber)
        {
            var formItems = form.Items;
            var matrix = formItems.Item(matrixUid).Specific as Matrix;

            try
            {
                // A row number above RowCount yields an empty string instead of reading a cell.
                if (rowNumber > matrix.RowCount)
                {
                    return "";
                }

                var itemCodeCell = matrix.GetCellSpecific(itemCodeColumnUid, rowNumber) as EditText;
                try
                {
                    return itemCodeCell.Value;
                }
                finally
                {
                    Memory.ReleaseComObject(itemCodeCell);
                }
            }
            finally
            {
                Memory.ReleaseComObject(matrix, formItems);
            }
        }

        /// <summary>
        /// Builds ItemCode = X AND ((Status = A) OR (Status = B) ...). With statuses A and B: A
        /// opens two brackets, closes one and is joined by OR; B opens one and closes two. With a
        /// blank item code, neither the item nor the statuses are filtered.
        /// </summary>
        private static Conditions GetRevisionChooseFromListConditions(string itemCode, List<string> availableStatuses)
        {
            var conditions = new Conditions();
            var cflCondition = conditions.Add();

            if (!string.IsNullOrWhiteSpace(itemCode))
            {
                cflCondition.Alias = "U_ItemCode";
                cflCondition.Operation = BoConditionOperation.co_EQUAL;
                cflCondition.CondVal = itemCode;
                // AND joins the item code condition to the bracketed group of statuses that
                // follows.
                cflCondition.Relationship = BoConditionRelationship.cr_AND;

                for (int i = 0; i < availableStatuses.Count; i++)
                {
                    var condition = conditions.Add();


                    // The first status opens two brackets, one for the whole OR group and one for
                    // its own term.
                    if (i == 0)
                    {
                        condition.BracketOpenNum = 2;
                    }
                    else
                    {
                        condition.BracketOpenNum = 1;
                    }

                    condition.Alias = "U_Status";
                    condition.Operation = BoConditionOperation.co_EQUAL;
                    condition.CondVal = availableStatuses[i];

                    // Every status except the last closes only its own bracket and is joined to
                    // the next status by OR.
                    if (i < availableStatuses.Count - 1)
                    {
                        condition.Relationship = BoConditionRelationship.cr_OR;
                        condition.BracketCloseNum = 1;
                    }

                    // The last status closes its own bracket and the group bracket, so a single
                    // status gives ((Status = A)).
                    if (i == availableStatuses.Count - 1)
                    {
                        condition.BracketCloseNum = 2;
                    }

                }
            }

            return conditions;
        }
    }
}
