/*
 * Handles item events on goods receipt forms, accepting only type 721 in HandleEvent. Pressing the
 * link arrow in column "1" of matrix "13" opens the bill of materials for the line's item and
 * revision, if one exists. A "DORBEFEN_CreateQCT" selection opens a new quality control test form
 * and fills it from the QcData that the right-click handler stored for the form, plus the chosen
 * protocol. A "DORBEFEN_OpenQCT" selection opens the chosen test by its DocEntry.
 */
using System;
using CylaLia.Core.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Documents.QualityControl;
using CylaLia.ProcessForce.API.Documents.QualityControl.Test.QualityControlTest2;
using CoreDocuments = CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using CylaLia.Core.Connection;
using System.Collections.Generic;
using System.Linq;
using CylaLia.ProcessForce.UI.Forms.SAP.GoodsReceipt;
using Factory = CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Events.SAP.GoodsReceipt {
  using SAP = global::SAPbouiCOM;

  [EnableEvent]
  [ApplyFilter("721", "143")]
  class GoodsReceiptEventHandler : ApplicationItemEvent {
    public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent) {
      if (itemEvent.ItemUID != "13") {
        return;
      }
      if (itemEvent.ColUID != "1") {
        return;
      }

      // Row is 1-based, so the data source is read at Row - 1.
      String _ItemCode = itemEvent.CurrentForm.DataSources.DBDataSources.Item("IGN1").GetValue("ItemCode", (itemEvent.Row - 1)).Trim();
      String _OilRevisionCode = itemEvent.CurrentForm.DataSources.DBDataSources.Item("IGN1").GetValue("U_Revision", (itemEvent.Row - 1)).Trim();

      if (!ItemUtils.Technology.BillOfMaterialExists("", _ItemCode, _OilRevisionCode, false)) {
        return;
      }

      String _ToBomCode = ItemUtils.Technology.GetBomCode("", _ItemCode, _OilRevisionCode);

      API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_2", _ToBomCode, API.Core.ObjectTypes.BillOfMaterials, false);
      // Cancels the standard link handling after the BOM form has been opened.
      SetBubbleEvent(false);

    }

    public override void OnDataSelectionAfter(string FormUID, DataSelectotEventArgs evargs) {
      // An empty FormUid means no data selector is active, so nothing is done.
      if (String.IsNullOrEmpty(DataSelectorHolder.FormUid))
        return;

      if (ConnectionHolder.Application.Forms.Item(FormUID).TypeEx != "721") {
        return;
      }

      if (evargs.Type == "DORBEFEN_CreateQCT") {
        SAP.Form _sapForm = null;
        SortedList<int, Dictionary<string, dynamic>> values = evargs.Values;

        // Only the first selected row is used; in the SortedList, Keys[0] is the lowest key.
        if (values.Count > 0 && values[values.Keys[0]].Count > 0) {
          try {
            String protocolNo = (String)values[values.Keys[0]]["U_TestPrclCode"];
            // The indexer throws if no right click stored data for this form; the error is
            // registered in the catch below.
            var qcData = GoodsReceiptForm.QualityControlData[FormUID];

            _sapForm = CoreDocuments.FormDispatcher.Dispatch("DORBEFEN_OQCT").LoadForm();
            // The form stays frozen while it is filled and is unfrozen in finally.
            _sapForm.Freeze(true);
            IQualityControlTest2 _QualityControl = API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.QualityControlTest) as IQualityControlTest2;
            _QualityControl.LoadFromForm(_sapForm);
            _QualityControl.U_TestProtocolNo = protocolNo;
            _QualityControl.U_TransType = "GR";
            _QualityControl.U_BpCode = qcData.BpCode;
            // The line's item, with its name as the test screen's item pick gives it.
            _QualityControl.U_ItemCode = qcData.ItemCode;
            _QualityControl.U_ItemName = CylaLia.Core.DI.Tools.ItemUtils.GetItemName("", qcData.ItemCode);
            // U_MnfOrder receives the goods receipt DocEntry captured at right click.
            _QualityControl.U_MnfOrder = qcData.DocEntry;
            if (qcData.Batches != null) {
              for (int i = 0; i < qcData.Batches.Count; i++) {
                _QualityControl.Batches.SetCurrentLine(i);
                _QualityControl.Batches.U_Batch = qcData.Batches[i];
                _QualityControl.Batches.Add();
              }
            }

            List<SerialNumberData> List = new List<SerialNumberData>();
            if (qcData.SerialNo != null) {
              // The item's serial data is loaded once and matched to each stored number by its
              // system number.
              List = QualityControlTools.GetSerialNumbersData("", qcData.ItemCode);
              for (int i = 0; i < qcData.SerialNo.Count; i++) {
                _QualityControl.SerialNumbers.SetCurrentLine(i);
                _QualityControl.SerialNumbers.U_SysNumber = qcData.SerialNo[i];
                SerialNumberData obj = List.Where(x => x.SystemNumber == qcData.SerialNo[i]).FirstOrDefault();
                _QualityControl.SerialNumbers.U_BatchId = obj.BatchId;
                _QualityControl.SerialNumbers.U_IntrSerial = obj.InternalNumber;
                _QualityControl.SerialNumbers.U_SuppSerial = obj.SupplementalNumber;
                _QualityControl.SerialNumbers.Add();
              }
            }

            // Pushes the filled document values onto the frozen form.
            _QualityControl.LoadToFormAfterLoad(_sapForm);

          }
          catch (Exception e) {
            ExceptionHandler.RegisterError(e.Message, true, e);
          }
          finally {
            // The selector is disposed whether filling succeeded or failed.
            DataSelectorForm.Dispose();
            DataSelectorHolder.Dispose();
            if (_sapForm != null) {
              _sapForm.Freeze(false);
            }
          }
        }
      }
      if (evargs.Type == "DORBEFEN_OpenQCT") {
        if (evargs.Values.Count > 0) {
          // Opens the first selected entry by its DocEntry.
          API.UI.FormOpener.OpenDocumentForm("DORBEFEN_OQCT", evargs.Values.First().Value["DocEntry"].ToString(), API.Core.ObjectTypes.QualityControlTest);
        }
      }
    }

    /// <summary>
    /// Although ApplyFilter lists "721" and "143", only 721 forms are handled here.
    /// </summary>
    public override bool HandleEvent(ref PItemEvent itemEvent) {
      return itemEvent.FormTypeEx == "721";
    }
  }
}
