/*
 * Handles SAP Business One UI events for forms of type "65050". On load, it stores the active form
 * as the parent when that form's type is "139". Pressing item "22" opens a bill of materials for
 * the item code in field "4". On close, it reads the focused row of the parent's matrix "38",
 * turns its date and delivery time into a receive date and time, and writes them back. Load and
 * close share the parent form through FormDataHolder, keyed by this form's UID, so the close logic
 * runs only when the load step stored a parent.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Queries;
using static CylaLia.ProcessForce.API.Tools.ItemUtils;
using CylaLia.ProcessForce.API.UI;
using NLog;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;
using System.Globalization;

namespace CylaLia.ProcessForce.UI.Events.SAP
{
    [EnableEvent("65050")]
    public class ItemAvailabilityCheckEventHandler : ApplicationItemEvent
    {
        #region ApplicationItemEvent

        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // This is the form that is active when the load begins, read before the new form is
            // shown.
            var xdd= ConnectionHolder.Application.Forms.ActiveForm;
            if ( xdd.Type.ToString()=="139")
            {
                FormDataHolder.SetResource(itemEvent.FormUID, "parentForm", xdd);
            }
            base.OnFormLoadBefore(FormUID, ref itemEvent);
        }
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID.Equals("22")) { 
            string itemCode = ((itemEvent.CurrentForm.Items.Item("4").Specific as EditText).Value);
            dynamic revisionCode = FormDataHolder.GetResource("139", "revisionCode");
            // When no revision was stored, it falls back to the item's default revision.
            if (string.IsNullOrEmpty(revisionCode))
            {
                revisionCode = ItemDetails.GetDefaultRevision("", itemCode).Code;
            }
            if (Technology.BillOfMaterialExists("", itemCode, revisionCode))
            {
                FormOpener.OpenBillOfMaterials(itemCode, revisionCode);
                // It cancels the default handling only when a bill of materials was found and
                // opened; otherwise the press proceeds normally.
                SetBubbleEvent(false);

            }
            }
        }
        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            dynamic parentForm = FormDataHolder.GetResource(itemEvent.FormUID, "parentForm");
            if (parentForm != null)
            {
                if (parentForm.Type.ToString() == "139")
                {
                    var items = parentForm.Items;
                    var matrixItem = items.Item("38");
                    var matrix = matrixItem.Specific as Matrix;
                    var typeItem = items.Item("40");
                    var type = typeItem.Specific as ComboBox;
                    var docNumItem = items.Item("4");
                    var docNum = docNumItem.Specific as EditText;

                    // The focused cell decides which row is recalculated, so nothing changes
                    // unless focus is on column "25".
                    var cellPosition = matrix.GetCellFocus();
                    try
                    {
                        var column = matrix.Columns.Item(cellPosition.ColumnIndex);
                        if (column.UniqueID == "25" || column.UniqueID == "25")
                        {
                            var itemCode = (matrix.GetCellSpecific("25", cellPosition.rowIndex).Value);
                            var deliveryTime = (matrix.GetCellSpecific("U_DelTime", cellPosition.rowIndex).Value);
                            if (!string.IsNullOrEmpty(itemCode.ToString()))
                            {
                                DateTime date = default(DateTime);
                                // The time is left-padded to four digits, so "930" becomes
                                // "0000930" and then "0930" after the next line.
                                string time = string.Format("0000{0}", deliveryTime);
                                time = time.Substring(time.Length - 4);

                                // Cell "25" must hold yyyyMMdd. Otherwise ParseExact throws, and
                                // the catch below reports the error.
                                date = DateTime.ParseExact(itemCode + time, "yyyyMMddHHmm", CultureInfo.InvariantCulture);

                                TimeSpan receiveLeadTime = CylaLia.ProcessForce.API.Queries.Query.SchedulingQueries
                                    .GetValueOfReceiveLeadTime("", type.Value, docNum.Value, (matrix.GetCellSpecific("24", cellPosition.rowIndex).Value), true, date);
                                // Adding the lead time can roll past midnight; for example, 23:30
                                // plus two hours gives 01:30 on the next day, and both fields
                                // below reflect that.
                                date = date + receiveLeadTime;

                                matrix.SetCellWithoutValidation(cellPosition.rowIndex, "U_RecTime", date.ToString("HHmm"));
                                matrix.SetCellWithoutValidation(cellPosition.rowIndex, "U_RecDate", date.ToString("yyyyMMdd"));

                            }

                        }
                        

                    }
                    catch (Exception ex)
                    {
                        // Errors are registered rather than rethrown, so the base close handling
                        // still runs.
                        ExceptionHandler.RegisterError(ex.Message, false, ex);
                    }
                    finally
                    {
                        // The COM wrappers are released in finally, whether or not the calculation
                        // succeeded.
                        Memory.ReleaseComObject(cellPosition, docNum, docNumItem, type, typeItem, matrix, matrixItem, items);
                    }
                }

            }
            base.OnFormCloseAfter(FormUID, ref itemEvent);
        }
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Only forms whose FormTypeEx is "65050" are routed to this handler.
            return itemEvent.FormTypeEx.Equals("65050");
        }

        #endregion
    }
}
