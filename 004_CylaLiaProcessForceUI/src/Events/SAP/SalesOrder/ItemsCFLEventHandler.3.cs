/*
 * After a choose-from-list form of type 10003 unloads, copies each matched item's default revision
 * code and name into the revision columns of the sales document matrix, starting at a stored row.
 * The form ID, form type, row and open flag come from static fields on
 * RevisionCodeOnSAPDocumentsEventHandler. This handler reads those fields and then resets them.
 */
namespace CylaLia.ProcessForce.UI.Events.SAP.SalesOrder
{
    using System;

    using CylaLia.Core.Connection;
    using CylaLia.Core.Exceptions;
    using CylaLia.Core.UI.Events;
    using CylaLia.ProcessForce.API.Tools.ItemUtils;
    using CylaLia.ProcessForce.UI.Events.SAP.RevisionCodeOnSapDocuments;

    using SAPbouiCOM;

    internal partial class ItemsCFLEventHandler : ApplicationItemEvent
    {
        public override void OnFormUnLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Runs only when a list was opened for a known form and a row above zero was recorded;
            // otherwise the unload is ignored.
            if (RevisionCodeOnSAPDocumentsEventHandler.IsItemsCFLOpened && !string.IsNullOrEmpty(RevisionCodeOnSAPDocumentsEventHandler.SalesOrderFormId) && RevisionCodeOnSAPDocumentsEventHandler.RowNo > 0)
            {
                // Kept apart from form so the finally block unfreezes only a form that was
                // actually frozen.
                Form frozenForm = null;
                try
                {
                    var form = ConnectionHolder.Application.Forms.Item(RevisionCodeOnSAPDocumentsEventHandler.SalesOrderFormId);
                    if (form != null)
                    {
                        var matrix = form.Items.Item(RevisionCodeOnSAPDocumentsEventHandler.GetMatrixUID(form.TypeEx)).Specific as Matrix;
                        position = matrix.GetCellFocus();
                        form.Freeze(true);
                        frozenForm = form;

                        var rowNo = RevisionCodeOnSAPDocumentsEventHandler.RowNo;
                        // Visits rows RowNo through RowCount - 1. With RowCount 5 and RowNo 2, the
                        // loop runs 3 times, over rows 2, 3 and 4.
                        int times = matrix.RowCount - rowNo;
                        for (int i = 0; i < times; i++)
                        {
                            // Column "1250000001" is read for form type 1250000100, and column "1"
                            // for any other type.
                            var itemCode = (matrix.GetCellSpecific((RevisionCodeOnSAPDocumentsEventHandler.SalesOrderFormType == "1250000100" ? "1250000001" : "1"), RevisionCodeOnSAPDocumentsEventHandler.RowNo + i) as EditText).Value;
                            // The first empty item code, or the first item without a default
                            // revision, ends the whole method and leaves later rows as they were.
                            // The finally block still resets state and unfreezes the form.
                            if (string.IsNullOrEmpty(itemCode))
                                return;
                            var rev = GetRevision(itemCode);
                            if (string.IsNullOrEmpty(rev.Code))
                                return;
                            matrix.SetCellWithoutValidation(RevisionCodeOnSAPDocumentsEventHandler.RowNo + i, "U_Revision", rev.Code);
                            matrix.SetCellWithoutValidation(RevisionCodeOnSAPDocumentsEventHandler.RowNo + i, "U_RevisionName", rev.Name);
                        }
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    // Cleared on every path, success or error, so a later unload without a new
                    // list opening does nothing; focus is flagged to be moved.
                    RevisionCodeOnSAPDocumentsEventHandler.IsItemsCFLOpened = false;
                    RevisionCodeOnSAPDocumentsEventHandler.SalesOrderFormId = "";
                    RevisionCodeOnSAPDocumentsEventHandler.NeedsToChangeFocus = true;
                    frozenForm?.Freeze(false);
                }
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent) => itemEvent.FormTypeEx == "10003";

        /// <summary>
        /// An empty item code yields an empty Revision, so the caller's empty-code check stops the
        /// loop. Otherwise it wraps the item's default revision code and description, requested
        /// with an empty first argument.
        /// </summary>
        private Revision GetRevision(string itemCode)
        {
            if (string.IsNullOrEmpty(itemCode))
                return new Revision();
            var rev = ItemDetails.GetDefaultRevision("", itemCode);
            return new Revision(rev.Code, rev.Description);
        }

        internal partial class Revision
        {
            public Revision() { }

            public Revision(string code, string name)
            {
                this.Code = code;
                this.Name = name;
            }
        }
    }
}
