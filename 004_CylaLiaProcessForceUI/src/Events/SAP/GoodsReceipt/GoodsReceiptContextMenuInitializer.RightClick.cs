/*
 * Adds two context-menu entries to goods receipt forms (type 721): one to create a quality control
 * test and one to open an existing one, both placed in the AddNew group. Before each right click,
 * the menu manager and the shared matrix helper build the menu. When the click lands on a row of
 * matrix "13" while the form is in OK mode, the row's item code, the header DocEntry and the
 * matching batch or serial numbers are collected into a QcData. That QcData is stored in
 * GoodsReceiptForm.QualityControlData under the form UID, where GoodsReceiptEventHandler reads it
 * once a data selection completes. After the right click, both entries are removed from menu
 * "1280".
 */
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
using System;
using System.Collections.Generic;
using CylaLia.Core.Attributes;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.ProcessForce.API.Queries.QualityControl;
using CylaLia.Core.Connection;
using static CylaLia.Core.DI.Database.CTRecordset;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.UI.Forms.SAP.GoodsReceipt;
using CylaLia.ProcessForce.API.Queries.ItemDetails;

namespace CylaLia.ProcessForce.UI.Events.SAP.GoodsReceipt {
  using SAP = global::SAPbouiCOM;

  [EnableEvent("721")]
  partial class GoodsReceiptContextMenuInitializer : ApplicationRightClickEvent {
      /// <summary>
      /// Built once in the constructor and holds both entries; its CreationManager is also handed
      /// to the matrix helper on every right click.
      /// </summary>
      private ContextMenuManager _contextMenuManager;
    public GoodsReceiptContextMenuInitializer() {
      _contextMenuManager = new ContextMenuManager(false);

      // HasData is passed as this entry's condition and returns true in every case.
      _contextMenuManager.Add(new ContextMenuItem(
          CreateQualityControlTestMenuUID,
          CreateQualityControlTestMenuUID,
          ContextMenuType.String,
          ContextMenuItemType.Static,
          HasData
          ), ContextMenuGroups.AddNew);

      // This entry's condition is HasQCTData, which queries whether a test already exists for the
      // clicked row.
      _contextMenuManager.Add(new ContextMenuItem(
          OpenExsitingQualityControlTestMenuUID,
          OpenExsitingQualityControlTestMenuUID,
          ContextMenuType.String,
          ContextMenuItemType.Static,
          HasQCTData
          ), ContextMenuGroups.AddNew);
    }

    /// <summary>
    /// Maps the 1-based matrix row to a 0-based data source offset: row 3 reads offset 2 and needs
    /// a Size of at least 3. Any exception, such as int.Parse failing on DocEntry, yields false.
    /// </summary>
    private bool HasQCTData(SAP.Form form, ref API.Core.IUDOBean udo, PContextMenuInfo eventInfo) {
      try {
        SAP.Form activeForm = form;
        SAP.DBDataSource ignd1 = activeForm.DataSources.DBDataSources.Item("IGN1");
        // Row 0 or below means no matrix line was clicked.
        if (eventInfo.Row - 1 < ignd1.Size && eventInfo.Row > 0) {
          String ItemCode = ignd1.GetValue("ItemCode", eventInfo.Row - 1);
          int mnfEntry = int.Parse(ignd1.GetValue("DocEntry", eventInfo.Row - 1));
          String formUID = activeForm.UniqueID;
          if (QCTExists(ItemCode, mnfEntry)) {
            return true;
          }
          else {
            return false;
          }
        }
        else {
          return false;
        }

      }
      catch (Exception e) {
        return false;
      }
    }

    private bool HasData(SAP.Form form, ref API.Core.IUDOBean udo, PContextMenuInfo eventInfo) {
      return true;
    }

    public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, String formTypeEx) {
      if (formTypeEx == "721") {
		  SAP.Form form = eventInfo.CurrentForm;
          _contextMenuManager.BeforeRightClickEx(form, eventInfo);
          #region MatrixContextMenuManager
          // The shared matrix collection is initialized lazily, only on the first right click that
          // finds it uninitialized.
          if (!Helpers.MatrixContextMenuManager.IsMatrixCollectionInitialized) {
            Helpers.MatrixContextMenuManager.InitializeMatrixCollection();
          }
          Helpers.MatrixContextMenuManager.InitializeContextMenuEx(form.TypeEx, eventInfo, _contextMenuManager.CreationManager);
          #endregion
          // The menu setup above runs for every right click on the form; the data capture below
          // runs only for matrix "13" rows.
          if (eventInfo.Row <= 0) return;
          form = eventInfo.CurrentForm;
          if (eventInfo.ItemUID != "13")
            return;
          form = eventInfo.CurrentForm;
          try {
            // In any mode other than OK, nothing is captured, but the outer finally still releases
            // the form.
            if (form.Mode != SAP.BoFormMode.fm_OK_MODE)
              return;
            SAP.DataSource ds = form.DataSources;
            SAP.DBDataSources dbs = ds.DBDataSources;
            SAP.DBDataSource oignd = dbs.Item("OIGN");
            SAP.DBDataSource ignd1 = dbs.Item("IGN1");
            try {
              // An early return here still passes through both finally blocks, so the COM objects
              // are released.
              if (eventInfo.Row > ignd1.Size)
                return;

              // TrimEnd strips trailing padding from the database value before it is used as a
              // key.
              String _itemCode = ignd1.GetValue("ItemCode", eventInfo.Row - 1).TrimEnd();
              // DocEntry comes from the header source at offset 0, not from the clicked line.
              int _docEntry = int.Parse(oignd.GetValue("DocEntry", 0).TrimEnd());
              String _itemMngType = ItemUtils.GetItemManageType("", _itemCode);

              // A blank item code stores nothing, so any QcData saved earlier for this form stays
              // in place.
              if (!String.IsNullOrEmpty(_itemCode)) {
                QcData qcData = new QcData();
                qcData.ItemCode = _itemCode;
                qcData.DocEntry = _docEntry;
                // Returns null for types other than "S" and "B", or when no rows are found; in
                // that case SerialNo and Batches stay null.
                var result = GetBatchSerialData(_itemCode, _itemMngType, _docEntry);
                if (result != null) {
                  if (_itemMngType == "S") {
                    qcData.SerialNo = result as List<int>;
                  }
                  else if (_itemMngType == "B") {
                    qcData.Batches = result as List<String>;
                  }
                }
                // One entry per form UID, overwritten on each right click, so the most recently
                // clicked row wins.
                if (GoodsReceiptForm.QualityControlData.ContainsKey(eventInfo.FormUID)) {
                  GoodsReceiptForm.QualityControlData[eventInfo.FormUID] = qcData;
                }
                else {
                  GoodsReceiptForm.QualityControlData.Add(eventInfo.FormUID, qcData);
                }
              }

            }
            catch (Exception e) {
              // Errors are shown to the user; the finally block below still releases the data
              // sources.
              ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally {
              Memory.ReleaseComObject(ignd1);
              Memory.ReleaseComObject(dbs);
              Memory.ReleaseComObject(ds);
            }
            // Runs before form is passed to ReleaseComObject in the finally block below.
            _contextMenuManager.FinalInitializeMenu(form);
          }
          finally {
            Memory.ReleaseComObject(form);
          }
      }
    }

    /// <summary>
    /// Removes both entries from the submenus of menu "1280" after the click; the Exists checks
    /// avoid removing an absent entry, and any other failure is ignored.
    /// </summary>
    public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, String formTypeEx) {
      try {
        var parentMnu = ConnectionHolder.Application.Menus.Item("1280");
        if (parentMnu.SubMenus.Exists(CreateQualityControlTestMenuUID)) {
          parentMnu.SubMenus.RemoveEx(CreateQualityControlTestMenuUID);
        }

        if (parentMnu.SubMenus.Exists(OpenExsitingQualityControlTestMenuUID)) {
          parentMnu.SubMenus.RemoveEx(OpenExsitingQualityControlTestMenuUID);
        }
      }
      catch {
        //nothing
      }
    }

    /// <summary>
    /// True when the query returns at least one row.
    /// </summary>
    private bool QCTExists(String itemCode, int docEntry) {
      using (CTRecordset rs = new QualityControlBaseQueries().QCTExistsGoodReceipt("", itemCode, docEntry)) {
        if (rs.RecordCount > 0) {
          return true;
        }
        else {
          return false;
        }
      }
    }

    /// <summary>
    /// Reads the first column of every row: "S" yields a List&lt;int&gt; and "B" a
    /// List&lt;String&gt;. It returns null for any other type, a null recordset or zero rows. The
    /// recordset is disposed in finally, and any error is rethrown with its message kept.
    /// </summary>
    private object GetBatchSerialData(String itemCode, String mngType, int docEntry) {
      CTRecordset rs = null;
      try {
        if (mngType == "B") {
          rs = new ItemDetailsBaseQuerties().GetBatchDataGoodsReceipt("", itemCode, docEntry);
        }
        else if (mngType == "S") {
          rs = new ItemDetailsBaseQuerties().GetSerialDataGoodsReceipt("", itemCode, docEntry);
        }
        else {
          return null;
        }
        if (rs == null) return null;
        int rows = rs.RecordCount;
        if (rows == 0)
          return null;
        // Declared dynamic so the same Add call binds at run time to whichever list was created.
        dynamic _results;
        if (mngType == "S") {
          _results = new List<int>();
        }
        else {
          _results = new List<String>();
        }

        // Runs RecordCount times; MoveNext advances one row after each read, so 3 rows produce 3
        // Adds.
        for (int i = 0; i < rows; i++) {
          if (mngType == "S") {
            _results.Add(rs.Fields.Item(0).Value);
          }
          else {
            _results.Add(rs.Fields.Item(0).Value);
          }
          rs.MoveNext();
        }
        return _results;
      }
      catch (Exception e) {
        throw new Exception(e.Message, e);
      }
      finally {
        if (rs != null) rs.Dispose();
      }
    }

  }
}
