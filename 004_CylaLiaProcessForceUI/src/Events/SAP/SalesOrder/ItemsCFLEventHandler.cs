/*
 * When a form of type "10003" unloads after being opened as the item list for a sales order, fills
 * the revision columns of the sales order matrix. The flags, the form ID and the start row are
 * read from static state on RevisionCodeOnSAPDocumentsEventHandler. Filling starts at that row,
 * and each row gets the item's default revision code and name. The shared state is reset
 * afterwards whether filling succeeds or fails.
 */
using System;
using CylaLia.Core;
using CylaLia.Core.Connection;
using CylaLia.Core.DI;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.Database;
using CylaLia.ProcessForce.UI.Events.SAP.RevisionCodeOnSapDocuments;
using PostSharp.Patterns.Diagnostics;
using SAPbobsCOM;
using SAPbouiCOM;
namespace CylaLia.ProcessForce.UI.Events.SAP.SalesOrder
{
    partial class ItemsCFLEventHandler : ApplicationItemEvent
    {
        public override void OnFormUnLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = null;
            Matrix matrix;
            // Runs only when all three shared values are set; a RowNo of zero or less skips all
            // work.
            if (RevisionCodeOnSAPDocumentsEventHandler.IsItemsCFLOpened
                && !string.IsNullOrEmpty(RevisionCodeOnSAPDocumentsEventHandler.SalesOrderFormId) 
                && RevisionCodeOnSAPDocumentsEventHandler.RowNo > 0)
            {
                try
                {
                    form = ConnectionHolder.Application.Forms.Item(RevisionCodeOnSAPDocumentsEventHandler.SalesOrderFormId);

                    if (form != null)
                    {
                        matrix = (form.Items.Item(RevisionCodeOnSAPDocumentsEventHandler.GetMatrixUID(form.TypeEx)).Specific) as Matrix;
                        // Records the matrix cell that has focus in position before the rows are
                        // changed.
                        position = matrix.GetCellFocus();

                        // The finally below unfreezes the form even if reading or writing a cell
                        // throws.
                        form.Freeze(true);
                        try
                        {
                            int rowNo = RevisionCodeOnSAPDocumentsEventHandler.RowNo;
                            // With RowCount 5 and RowNo 3 this gives 2 passes, covering rows 3 and
                            // 4.
                            int rowCount = matrix.RowCount - rowNo;

                            for (int i = 0; i < rowCount; i++)
                            {
                                // The column UID is chosen by the stored form type.
                                string itemCode = (matrix.GetCellSpecific(RevisionCodeOnSAPDocumentsEventHandler.SalesOrderFormType == "1250000100" ? "1250000001" : "1", RevisionCodeOnSAPDocumentsEventHandler.RowNo + i) as EditText).Value;
                                if (string.IsNullOrEmpty(itemCode))
                                     break;

                                Revision revision = GetRevision(itemCode);
                                // Filling stops at the first item without a default revision, so
                                // later rows are left unchanged.
                                if (string.IsNullOrEmpty(revision.Code))
                                     break;

                                matrix.SetCellWithoutValidation(RevisionCodeOnSAPDocumentsEventHandler.RowNo + i, "U_Revision", revision.Code);
                                matrix.SetCellWithoutValidation(RevisionCodeOnSAPDocumentsEventHandler.RowNo + i, "U_RevisionName", revision.Name);
                            }
                        }
                        finally
                        {
                            form.Freeze(false);
                        }
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    // The state is cleared in every case, so later unloads do nothing until the
                    // flags are set again.
                    RevisionCodeOnSAPDocumentsEventHandler.IsItemsCFLOpened = false;
                    RevisionCodeOnSAPDocumentsEventHandler.SalesOrderFormId = "";
                    RevisionCodeOnSAPDocumentsEventHandler.NeedsToChangeFocus = true;
                }
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            bool result = false;
            // Only events from forms whose FormTypeEx is "10003" are handled.
            result = itemEvent.FormTypeEx == "10003";
             return result;
        }

        internal partial class Revision
        {
            public Revision() { }
            public Revision(string code, string name)
            {
                Code = code;
                Name = name;
            }
        }

        /// <summary>
        /// Returns an empty Revision for an empty code; otherwise maps the default revision's
        /// Description to Name.
        /// </summary>
        Revision GetRevision(string itemCode)
        {
            if (string.IsNullOrEmpty(itemCode))
                return new Revision();

            var revision = (ItemUtils.ItemDetails.GetDefaultRevision(string.Empty, itemCode));
            return new Revision(revision.Code, revision.Description);
        }
    }
}
