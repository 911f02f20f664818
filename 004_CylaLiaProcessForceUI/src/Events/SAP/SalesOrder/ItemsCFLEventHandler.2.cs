/*
 * Fills the revision code and name on sales order rows with each item's default revision when a
 * form of type "10003" closes. It acts only when the static state on
 * RevisionCodeOnSAPDocumentsEventHandler says the items list was opened, names the target form and
 * gives a row above zero. It walks the matrix from that row, stopping at the first row with no
 * item code or no default revision. Afterwards it clears the opened flag and form id and sets
 * NeedsToChangeFocus.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Custom.Production.ProductionOrders;
using CylaLia.ProcessForce.UI.Events.SAP.RevisionCodeOnSapDocuments;
using SAPbouiCOM;
using System;
using CylaLia.Core.UI;
using static CylaLia.ProcessForce.API.Tools.ItemUtils;
using CylaLia.Core.Connection;

namespace CylaLia.ProcessForce.UI.Events.SAP.SalesOrder
{
    internal partial class ItemsCFLEventHandler : ApplicationItemEvent
    {
        internal partial class Revision
        {
            public Revision()
            {}

            /// <summary>
            /// Holds a revision code and its name as returned by GetRevision.
            /// </summary>
            public Revision(string code, string name)
            {
                Code = code;
                Name = name;
            }
        }

        public override void OnFormUnLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (RevisionCodeOnSAPDocumentsEventHandler.IsItemsCFLOpened && !string.IsNullOrEmpty(RevisionCodeOnSAPDocumentsEventHandler.SalesOrderFormId) && RevisionCodeOnSAPDocumentsEventHandler.RowNo > 0)
            {
                Form salesOrderForm = null;

                try
                {
                    salesOrderForm = ConnectionHolder.Application.Forms.Item(RevisionCodeOnSAPDocumentsEventHandler.SalesOrderFormId);

                    if (salesOrderForm != null)
                    {
                        var matrix = salesOrderForm.Items.Item(RevisionCodeOnSAPDocumentsEventHandler.GetMatrixUID(salesOrderForm.TypeEx)).Specific as Matrix;
                        // Saves the matrix's current cell focus in position before any cells are
                        // written.
                        position = matrix.GetCellFocus();

                        // Freezes the form so the row writes are not redrawn one by one; the
                        // finally block unfreezes it whenever the form was found.
                        salesOrderForm.Freeze(true);

                        var rowNo = RevisionCodeOnSAPDocumentsEventHandler.RowNo;


                        // Walks the rows from RowNo onward. It stops at the first row with an
                        // empty item code or no default revision.
                        for (int i = 0; i < matrix.RowCount - rowNo; i++)
                        {
                            // The item code column is "1250000001" when the form type is
                            // "1250000100", otherwise "1". With RowCount 5 and RowNo 3 the loop
                            // runs for i = 0 and 1, so rows 3 and 4 are read.
                            string itemCode = ((matrix.GetCellSpecific(RevisionCodeOnSAPDocumentsEventHandler.SalesOrderFormType == "1250000100" ? "1250000001" : "1", RevisionCodeOnSAPDocumentsEventHandler.RowNo + i) as EditText).Value);
                            if (string.IsNullOrEmpty(itemCode))
                                return;
                            Revision revisionToUse = GetRevision(itemCode);

                            if (string.IsNullOrEmpty(revisionToUse.Code))
                                return;

                            matrix.SetCellWithoutValidation(RevisionCodeOnSAPDocumentsEventHandler.RowNo + i, "U_Revision", revisionToUse.Code);
                            matrix.SetCellWithoutValidation(RevisionCodeOnSAPDocumentsEventHandler.RowNo + i, "U_RevisionName", revisionToUse.Name);
                        }
                    }
                }
                catch (Exception e)
                {
                    // The error is shown to the user. The finally block still runs, so the state
                    // is reset even when filling fails.
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
                }
                finally
                {
                    if (salesOrderForm != null)
                        salesOrderForm.Freeze(false);
                    // Resetting the flag makes later unloads of this form type skip the block
                    // until the flag is set again.
                    RevisionCodeOnSAPDocumentsEventHandler.IsItemsCFLOpened = false;
                    RevisionCodeOnSAPDocumentsEventHandler.SalesOrderFormId = "";
                    RevisionCodeOnSAPDocumentsEventHandler.NeedsToChangeFocus = true;
                }
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            if (itemEvent.FormTypeEx == "10003")
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// An empty item code gives a parameterless Revision without a lookup. Otherwise the
        /// default revision comes from ItemDetails.GetDefaultRevision, called with an empty first
        /// argument, and its Code and Description become the Code and Name.
        /// </summary>
        private Revision GetRevision(string itemCode)
        {
            if (string.IsNullOrEmpty(itemCode))
                return new Revision();
            var codeDescrContainer = ItemDetails.GetDefaultRevision("", itemCode);
            return new Revision(codeDescrContainer.Code, codeDescrContainer.Description);
        }
    }
}
