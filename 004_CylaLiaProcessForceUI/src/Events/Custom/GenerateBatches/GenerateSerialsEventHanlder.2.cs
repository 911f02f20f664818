/*
 * Generates serial numbers for a parent batch form, driven by item events from its
 * serial-generation child form. The two forms are linked through user data sources: the child
 * stores "ParentUID", and the parent's "ChildUID" is cleared when the child closes. Pressing "18"
 * walks the parent's batch rows that still have quantity left. For each such row it writes new
 * serials into the parent's serial matrix and presses the parent's button "1".
 */
using System;
using System.Collections.Generic;
using System.Text;
using SAPbouiCOM;
using CylaLia.Core.UI.Events;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Tools.Converters;
using CylaLia.ProcessForce.API.Generators.SerialNumberGenerator;
using CylaLia.ProcessForce.UI.Events.SAP.BatchGenerateHandling;

namespace CylaLia.ProcessForce.UI.Events.Custom.GenerateBatches
{
    [EnableEvent("DORBEFEN_GenSer")]
    class GenerateSerialsEventHanlder : ApplicationItemEvent
    {
        /// <summary>
        /// Any exception, such as a missing parent form, is swallowed so the child's close always
        /// completes.
        /// </summary>
        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                string parRef = itemEvent.CurrentForm.DataSources.UserDataSources.Item("ParentUID").Value.Trim();
                ConnectionHolder.Application.Forms.Item(parRef).DataSources.UserDataSources.Item("ChildUID").Value = "";
            }
            catch
            {
            }
         
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Pressing "28" closes the child without writing anything.
            if (itemEvent.ItemUID == "28")
            {
                itemEvent.CurrentForm.Close();
            }
            if (itemEvent.ItemUID=="18")
            {
                // The item code and classification used for every row come from data stored for
                // this form under "DataSer".
                BatchGeneratorMenuEventHandler.BatchGenerateItem item = FormDataHolder.GetResource(FormUID, "DataSer");
                var parentForm = ConnectionHolder.Application.Forms.Item(itemEvent.CurrentForm.DataSources.UserDataSources.Item("ParentUID").Value);
                Matrix batchMat = parentForm.Items.Item("43").Specific;
                DBDataSource dbBatchDataSources = parentForm.DataSources.DBDataSources.Item("SBDR");
                Item bt = parentForm.Items.Item("1");
                Matrix batchMat2 = parentForm.Items.Item("3").Specific;
                for (var i = 0; i < batchMat.RowCount; i++)
                {
                    // Matrix rows are 1-based while SBDR offsets are 0-based, so row i+1 is
                    // clicked before offset i is read.
                    batchMat.Columns.Item("0").Cells.Item(i + 1).Click(BoCellClickType.ct_Regular, 0);
                    var itemCode = dbBatchDataSources.GetValue("ItemCode", i).Trim();
                    var docQuantity = dbBatchDataSources.GetValue("DocQuan", i).Trim();
                    var totalCreated = dbBatchDataSources.GetValue("TotalCreat", i).Trim();
                    int createdSerial;
                    int shouldFindIndex;
                    int foundIndex;
                    // The remaining quantity is DocQuan minus TotalCreat; for example, 10 ordered
                    // and 4 created gives 6 serials.
                    if ((DoubleConverter.Converter.Convert(docQuantity) - DoubleConverter.Converter.Convert(totalCreated)) > 0)
                    {
                        parentForm.Freeze(true);
                        List<SerialInformation> serials = SerialNumberGenerator.GenerateSerials(string.Empty, item.ItemCode, item.Classification, (int)(DoubleConverter.Converter.Convert(docQuantity) - DoubleConverter.Converter.Convert(totalCreated)), out createdSerial, out shouldFindIndex, out foundIndex);
                        for (var k = 0; k < (DoubleConverter.Converter.Convert(docQuantity) - DoubleConverter.Converter.Convert(totalCreated)); k++)
                        {
                            var itemDocNum = serials[k].SerialNumber;
                            // Each serial goes into the serial matrix's last row, whose count is
                            // read again on every pass.
                            int rowCount = batchMat2.RowCount;
                            ((EditText)batchMat2.GetCellSpecific("1", rowCount)).Value = serials[k].ManufacturingSerialNumber;
                            ((EditText)batchMat2.GetCellSpecific("54", rowCount)).Value = itemDocNum;
                            ((EditText)batchMat2.GetCellSpecific("53", rowCount)).Value = serials[k].LotNumber;
                        }
                        // Button "1" is pressed once per row, after all of that row's serials are
                        // written.
                        bt.Click(BoCellClickType.ct_Regular);
                        parentForm.Freeze(false);
                    }
                }
                // Closing the child raises its close event, which clears the parent's "ChildUID".
                itemEvent.CurrentForm.Close();
                return;
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Only events from forms of type DORBEFEN_GenSer reach the handlers above.
            return ("DORBEFEN_GenSer" == itemEvent.FormTypeEx);
        }
    }
}
