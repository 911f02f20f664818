/*
 * Handles the after-selection event of combo item "40" on form type "139". It recalculates header
 * delivery and receive times. It then copies header times into every matrix line when the column
 * "276" values differ from the address list stored for the form. The steps share the form's
 * controls and the FormDataHolder resource, and they bracket their writes with
 * SetGuardDeliveryAndReceiveDateTime. ChangeDateTimeByReceiveLeadTime shifts a DateTime by an
 * "hours:minutes" string.
 */
using CylaLia.Core.DI;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Queries;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Forms;

namespace CylaLia.ProcessForce.UI.Events.SAP.SalesOrder
{
    [EnableEvent("139")]
    internal partial class SalesOrderEventHandler : ApplicationItemEvent
    {
        #region Item Event

        /// <summary>
        /// All controls are fetched before the try block so that the finally block can release
        /// every one of them.
        /// </summary>
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form Form = itemEvent.CurrentForm;
            if (itemEvent.ItemUID == "40")
            {
                SAPbouiCOM.Item baseDataItem = itemEvent.CurrentForm.Items.Item("38");
                SAPbouiCOM.Matrix baseMatrix = baseDataItem.Specific as SAPbouiCOM.Matrix;
                SAPbouiCOM.Item shippingItem = Form.Items.Item("40");
                SAPbouiCOM.ComboBox combo = shippingItem.Specific as SAPbouiCOM.ComboBox;
                SAPbouiCOM.Item shipTypeItem = Form.Items.Item("4");
                SAPbouiCOM.EditText shipType = shipTypeItem.Specific as SAPbouiCOM.EditText;
                SAPbouiCOM.Item delTimeItem = Form.Items.Item("delTimeE");
                SAPbouiCOM.EditText delTimeE = delTimeItem.Specific as SAPbouiCOM.EditText;
                SAPbouiCOM.Item recLeadTimeItem = Form.Items.Item("12");
                SAPbouiCOM.EditText recLeadTime = recLeadTimeItem.Specific as SAPbouiCOM.EditText;
                SAPbouiCOM.Item recTimeItem = Form.Items.Item("recTimeE");
                SAPbouiCOM.EditText recTimeE = recTimeItem.Specific as SAPbouiCOM.EditText;
                SAPbouiCOM.Item recDateItem = Form.Items.Item("recDateE");
                SAPbouiCOM.EditText recDateE = recDateItem.Specific as SAPbouiCOM.EditText;
                try
                {
                    // Freezing suspends redraw during the several field writes; the finally block
                    // unfreezes the form even when a step throws.
                    Form.Freeze(true);

                    string shippingDefinedCombined = combo.Value;
                    string shipT = shipType.Value;
                    DateTime dateTime = DateTime.MinValue;
                    dateTime = CylaLia.ProcessForce.API.Queries.Query.SchedulingQueries.GetValueOfDeliveryTime(string.Empty, shippingDefinedCombined.Trim(), shipT);
                    // A DateTime.MinValue result leaves the current value in delTimeE untouched,
                    // so the receive calculation below then uses that existing time.
                    if (dateTime != DateTime.MinValue)
                    {
                        delTimeE.Value = dateTime.ToString("HHmm");
                    }

                    string delDate = recLeadTime.Value;
                    string delTime = delTimeE.Value;
                    if (!string.IsNullOrEmpty(delDate))
                    {
                        DateTime delDateT = default;
                        // Left-pads the time to four digits: "930" becomes "0000930" and then
                        // "0930", and an empty time becomes "0000".
                        string delTimeString = string.Format("0000{0}", delTime);
                        delTimeString = delTimeString.Substring(delTimeString.Length - 4);
                        // The value of item "12" must be exactly eight yyyyMMdd digits, otherwise
                        // ParseExact throws and the remaining steps are skipped.
                        delDateT = DateTime.ParseExact(delDate + delTimeString, "yyyyMMddHHmm", CultureInfo.InvariantCulture);
                        // The lead time is added to the parsed header date-time, so a 09:30 start
                        // with a 2:15 lead time yields 11:45, rolling into the next day past
                        // midnight.
                        TimeSpan leadTime = CylaLia.ProcessForce.API.Queries.Query.SchedulingQueries.GetValueOfReceiveLeadTime(string.Empty, combo.Value.Trim(), shipType.Value, string.Empty, false, delDateT, true);
                        delDateT = delDateT + leadTime;
                        // The guard is raised only for the two receive-field writes and lowered
                        // right after them.
                        this.SetGuardDeliveryAndReceiveDateTime(true);
                        recDateE.Value = delDateT.ToString("yyyyMMdd");
                        recTimeE.Value = delDateT.ToString("HHmm");
                        this.SetGuardDeliveryAndReceiveDateTime(false);
                    }

                    // int.Parse throws on a non-numeric value, which ends processing through the
                    // outer catch.
                    if (!string.IsNullOrEmpty(recLeadTime.Value) && int.Parse(recLeadTime.Value) != 0)
                    {
                        // RowCount - 1 leaves out the last matrix row, and rows are read from 1
                        // because matrix rows are 1-based.
                        int baseCount = baseMatrix.RowCount - 1;
                        // Without a stored list, the line update is skipped.
                        var listOfAdresses = FormDataHolder.GetResource(FormUID, SalesOrderEventHandler.ListOfShippingAddresses) as List<string>;
                        if (listOfAdresses != null)
                        {
                            var newAddressList = new List<string>();
                            for (int i = 1; i <= baseCount; i++)
                            {
                                dynamic n = baseMatrix.GetCellSpecific("276", i).Value;
                                newAddressList.Add(n);
                            }

                            var needChange = false;
                            // Compares positions up to the length of the new list; the first
                            // mismatch is enough to trigger the line update.
                            for (int i = 0; i < newAddressList.Count; i++)
                            {
                                if (newAddressList[i] != listOfAdresses[i])
                                {
                                    needChange = true;
                                    break;
                                }
                            }

                            if (needChange)
                            {
                                try
                                {
                                    this.SetGuardDeliveryAndReceiveDateTime(true);
                                    // Lines are written with PaneLevel 1 active, and PaneLevel 6
                                    // is restored afterwards; the guard stays raised for the whole
                                    // loop.
                                    Form.PaneLevel = 1;
                                    for (int i = 1; i <= baseCount; i++)
                                    {
                                        this.SetTimesFromHeaderIntoLine(Form, i, true);
                                    }
                                    Form.PaneLevel = 6;
                                }
                                finally
                                {
                                    // Lowering the guard in finally keeps it from staying raised
                                    // if a line update throws.
                                    this.SetGuardDeliveryAndReceiveDateTime(false);
                                }
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    // Any exception stops the remaining steps, but the finally block still runs.
                    var _ = e.Message;
                }
                finally
                {
                    // Releases the item and control COM wrappers fetched above; the form object
                    // itself is not released here.
                    Memory.ReleaseComObject(baseDataItem, baseMatrix, shippingItem, combo, shipTypeItem, shipType, delTimeItem, delTimeE, recLeadTimeItem, recLeadTime, recTimeItem, recTimeE, recDateItem, recDateE);
                    Form.Freeze(false);
                }
            }
        }

        /// <summary>
        /// Splits receiveLeadTime at its first colon: "2:30" adds 2 hours 30 minutes, and with
        /// trueForPlus false both parts are negated, subtracting the same span. A string with no
        /// colon gives IndexOf -1, so Substring throws.
        /// </summary>
        internal DateTime ChangeDateTimeByReceiveLeadTime(DateTime initialDateTime, string receiveLeadTime, bool trueForPlus = true)
        {
            int hours = 0;
            int minutes = 0;
            hours = int.Parse(receiveLeadTime.Substring(0, receiveLeadTime.IndexOf(':')));
            minutes = int.Parse(receiveLeadTime.Substring(receiveLeadTime.IndexOf(':') + 1));
            TimeSpan timeToChange = default;
            if (trueForPlus)
            {
                timeToChange = new TimeSpan(hours, minutes, 0);
            }
            else
            {
                timeToChange = new TimeSpan(-hours, -minutes, 0);
            }

            return initialDateTime.Add(timeToChange);
        }

        #endregion Item Event
    }
}
