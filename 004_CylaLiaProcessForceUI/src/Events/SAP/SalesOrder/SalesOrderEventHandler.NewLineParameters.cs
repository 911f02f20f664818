/*
 * Part of the sales order item-event handler. It holds a check that an event comes from this
 * handler's form type, a helper that snapshots values from the open sales order form, and static
 * state. NewLineAddedHelpingParameters reads each form item in its own try block, so one missing
 * or unreadable item leaves only its own field null or empty. The static fields belong to the
 * class, so every handled form shares them.
 */
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.UI.Events.CreateDocsFromBefore;
using CylaLia.ProcessForce.API.UI.Events.SaveThroughUDO;
using System;
using System.Collections.Generic;
using System.Resources;
using CylaLia.ProcessForce.Interface;
using CylaLia.Core.UI.Collections;
using CylaLia.Core.UI.Resizing;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.SAP.SalesOrder
{
   [LogException]
    partial class SalesOrderEventHandler : ApplicationItemEvent
    {
        [ProcessForceEventEntryLog]
        public static Boolean ShouldHandleItemCFL(CylaLia.ProcessForce.UI.Events.SAP.RevisionCodeOnSapDocuments.RevisionCodeOnSAPDocumentsEventHandler.InnerItemEventDetails itemEvent)
        {
            // True only when the event's FormTypeEx equals this class's FormType, so events from
            // other form types are skipped.
            return itemEvent.FormTypeEx == FormType;
        }

        internal partial class NewLineAddedHelpingParameters
        {
            public NewLineAddedHelpingParameters(CylaLia.ProcessForce.UI.Events.SAP.RevisionCodeOnSapDocuments.RevisionCodeOnSAPDocumentsEventHandler.InnerItemEventDetails itemEvent)
            {
                try
                {
                    var salesOrderItem = itemEvent.CurrentForm.Items.Item("38");
                    // "as" gives null instead of throwing when the item is not a matrix, so
                    // salesOrderMatrix can be null even without an exception. Users must check it.
                    salesOrderMatrix = salesOrderItem.Specific as SAPbouiCOM.Matrix;
                }
                catch (Exception)
                {
                    salesOrderMatrix = null;
                }

                try
                {
                    var receiveDate = itemEvent.CurrentForm.Items.Item("recDateE").Specific as SAPbouiCOM.EditText;
                    // If the item is not an EditText, the cast gives null and reading Value
                    // throws. The catch turns this into an empty string, the same result as a
                    // missing item.
                    receiveDateValue = receiveDate.Value;
                }
                catch (Exception)
                {
                    receiveDateValue = "";
                }
                try
                {
                    var receiveTime = itemEvent.CurrentForm.Items.Item("recTimeE").Specific as SAPbouiCOM.EditText;
                    receiveTimeValue = receiveTime.Value;
                }
                catch (Exception)
                {
                    receiveTimeValue = "";
                }

                try
                {
                    var deliveryTime = itemEvent.CurrentForm.Items.Item("delTimeE").Specific as SAPbouiCOM.EditText;
                    deliveryTimeValue = deliveryTime.Value;
                }
                catch (Exception)
                {
                    deliveryTimeValue = "";
                }
                try
                {
                    var shipToAddress = itemEvent.CurrentForm.Items.Item("40").Specific as SAPbouiCOM.ComboBox;
                    shipToAddressValue = shipToAddress.Value;
                }
                catch (Exception)
                {
                    shipToAddressValue = "";
                }
                try
                {
                    var customerCode = itemEvent.CurrentForm.Items.Item("4").Specific as SAPbouiCOM.EditText;
                    customerCodeValue = customerCode.Value;
                }
                catch (Exception)
                {
                    customerCodeValue = "";
                }

            }
        }

        /// <summary>
        /// These start as an empty dictionary, false flags, an empty form id and RowNo -1.
        /// </summary>
        internal static Dictionary<String, int> MatrixRows = new Dictionary<String, int>();
        private static bool IsItemsCFLOpened = false;
        private static String SalesOrderFormId = "";
        private static int RowNo = -1;
        private static bool NeedsToChangeFocus = false;
        private static bool HideItemAvalibilitycheck = false;



    }
}
