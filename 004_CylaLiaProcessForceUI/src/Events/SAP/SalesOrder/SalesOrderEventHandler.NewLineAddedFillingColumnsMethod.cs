/*
 * Writes the receive date, receive time and delivery time into one sales order matrix row from a
 * parameter object. When the row's column "25" holds a date, it then recomputes the receive date
 * and time as that date plus the delivery time plus a lead time from a scheduling query. The cell
 * writes run after SetGuardDeliveryAndReceiveDateTime(true), and the finally block passes false.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.WindowManagement;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Customer;
using CylaLia.ProcessForce.API.Customer.Address;
using CylaLia.ProcessForce.API.DocumentTypes;
using CylaLia.ProcessForce.API.Items;
using CylaLia.ProcessForce.API.Queries;
using CylaLia.ProcessForce.Scheduling;
using CylaLia.ProcessForce.UI.Forms.FormsManager;
using SAPbobsCOM;
using SAPbouiCOM;
using System;
using System.Globalization;
using win = System.Windows;

namespace CylaLia.ProcessForce.UI.Events.SAP.SalesOrder
{
    internal partial class SalesOrderEventHandler : ApplicationItemEvent
    {


        internal static void NewLineAddedFillingColumnsMethod(object data)
        {

            try
            {
                // The argument is cast with as, so any other type yields null. The first member
                // access then throws inside the inner try, where the exception is caught and the
                // guard is still reset.
                NewLineAddedHelpingParameters helpingObject = data as NewLineAddedHelpingParameters;

                try
                {
                    SetGuardDeliveryAndReceiveDateTime(true);

                    // These carried values stay in the row if column "25" is empty or a later step
                    // throws.
                    helpingObject.salesOrderMatrix.SetCellWithoutValidation(helpingObject.row, "U_RecDate", helpingObject.receiveDateValue);
                    helpingObject.salesOrderMatrix.SetCellWithoutValidation(helpingObject.row, "U_RecTime", helpingObject.receiveTimeValue);
                    helpingObject.salesOrderMatrix.SetCellWithoutValidation(helpingObject.row, "U_DelTime", helpingObject.deliveryTimeValue);

                    SetGuardDeliveryAndReceiveDateTime(true);

                    dynamic deliveryDate = helpingObject.salesOrderMatrix.GetCellSpecific("25", helpingObject.row).Value;
                    dynamic deliveryTime = helpingObject.salesOrderMatrix.GetCellSpecific("U_DelTime", helpingObject.row).Value;

                    if (!String.IsNullOrEmpty(deliveryDate.ToString()))
                    {
                        DateTime receiveDateTime;
                        String timeValue = "0000{0}";
                        // Pads the delivery time to four digits so it can join the yyyyMMdd date
                        // as one yyyyMMddHHmm string. For example, 930 becomes "0000930", then
                        // "0930".
                        timeValue = String.Format(timeValue, deliveryTime);
                        timeValue = timeValue.Substring(timeValue.Length - 4);
                        receiveDateTime = DateTime.ParseExact(deliveryDate + timeValue, "yyyyMMddHHmm", System.Globalization.CultureInfo.InvariantCulture);
                        TimeSpan leadTime = Query.SchedulingQueries.GetValueOfReceiveLeadTime("", helpingObject.shipToAddressValue, helpingObject.customerCodeValue, helpingObject.salesOrderMatrix.GetCellSpecific("24", helpingObject.row).Value, true, receiveDateTime);
                        // Adding the lead time can cross midnight, which is why both the time and
                        // date cells are rewritten. For example, 23:30 plus 2 hours gives 01:30 on
                        // the next day.
                        receiveDateTime = receiveDateTime + leadTime;
                        helpingObject.salesOrderMatrix.SetCellWithoutValidation(helpingObject.row, "U_RecTime", receiveDateTime.ToString("HHmm"));
                        helpingObject.salesOrderMatrix.SetCellWithoutValidation(helpingObject.row, "U_RecDate", receiveDateTime.ToString("yyyyMMdd"));
                    }
                }
                catch (Exception ex)
                {
                    var message = ex.Message;

                }
                finally
                {
                    // This runs whether the block succeeded or threw, so the guard does not stay
                    // at true.
                    SetGuardDeliveryAndReceiveDateTime(false);
                }

            }
            catch (Exception)
            {
                throw;
            }
        }

    }
}
