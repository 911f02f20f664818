using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.QualityControl;
using CylaLia.ProcessForce.API.Documents.QualityControl.Test.QualityControlTest2;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using GoodsReceiptPoQcData = CylaLia.ProcessForce.UI.Forms.SAP.GoodsReceiptPo.QcData;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest
{
    internal partial class QualityControlTestTools
    {
        /// <summary>
        /// The goods receipt PO's test protocol pick (its line's data as its context menu keeps it): a new
        /// QC test of the picked protocol for the receipt (transaction type PG), its partner, batches and
        /// serial numbers, as the goods receipt's pick makes one.
        /// </summary>
        internal static void CreateQCTestOrPool(DataSelectotEventArgs evargs, string FormUID, Dictionary<string, GoodsReceiptPoQcData> QualityControlData)
        {
            SAPbouiCOM.Form form = null;
            var values = evargs.Values;
            try
            {
                if (values.Count > 0 && values[values.Keys[0]].Count > 0)
                {
                    var qcData = QualityControlData[FormUID];
                    form = FormDispatcher.Dispatch("DORBEFEN_OQCT").LoadForm(null);
                    form.Freeze(true);
                    var doc = API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.QualityControlTest) as IQualityControlTest2;
                    ((UIUDOBean)doc).LoadFromForm(form);
                    doc.U_TestProtocolNo = (string)values[values.Keys[0]]["U_TestPrclCode"];
                    doc.U_TransType = "PG";
                    doc.U_BpCode = qcData.BpCode;
                    doc.U_MnfOrder = qcData.DocEntry;
                    for (var i = 0; i < qcData.Batches.Count; i++)
                    {
                        doc.Batches.SetCurrentLine(i);
                        doc.Batches.U_Batch = qcData.Batches[i];
                        doc.Batches.Add();
                    }
                    var serialNumbers = qcData.SerialNo.Count > 0 ? QualityControlTools.GetSerialNumbersData("", qcData.ItemCode) : new List<SerialNumberData>();
                    for (var i = 0; i < qcData.SerialNo.Count; i++)
                    {
                        doc.SerialNumbers.SetCurrentLine(i);
                        doc.SerialNumbers.U_SysNumber = qcData.SerialNo[i];
                        var serialNoData = serialNumbers.First(x => x.SystemNumber == qcData.SerialNo[i]);
                        doc.SerialNumbers.U_BatchId = serialNoData.BatchId;
                        doc.SerialNumbers.U_IntrSerial = serialNoData.InternalNumber;
                        doc.SerialNumbers.U_SuppSerial = serialNoData.SupplementalNumber;
                        doc.SerialNumbers.Add();
                    }
                    ((UIUDOBean)doc).LoadToFormAfterLoad(form);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                DataSelectorForm.Dispose();
                DataSelectorHolder.Dispose();
                form?.Freeze(false);
            }
        }
    }
}
