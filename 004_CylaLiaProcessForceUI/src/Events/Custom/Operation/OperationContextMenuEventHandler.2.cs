/*
 * Handles clicks on the operation form's context menu after SAP Business One processes them.
 * Matrix add and delete items go to MatrixContextMenuManager with a new empty operation document.
 * Items whose UID starts with "OPResPropAdd|" or "OPResPropDel|" add or remove a row in the PerRes
 * data table behind the respeopGrd grid. The duplicate item copies the form into a new document.
 * The pipe-separated UIDs it parses are built by OperationContextMenuInitializer.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using System;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Core;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Operation;
using CylaLia.ProcessForce.API.Core.SystemFields;
using CylaLia.ProcessForce.API.Events;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.API.Collections;

namespace CylaLia.ProcessForce.UI.Events.Custom.Operation
{
  [EnableEvent("DORBEFEN_Operation")]
  class OperationContextMenuEventHandler : ApplicationContextMenuEvent
  {
    /// <summary>
    /// Nothing is done before the click; all handling happens in OnMenuClickAfter.
    /// </summary>
    public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
    {
    }

    public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
    {
      // Each branch creates its own empty operation document and disposes the context menu after
      // the row change.
      if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Add)
      {
        IOperation operation = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Operation) as IOperation;
        MatrixContextMenuManager.AddRow(menuEvent, operation);
        MatrixContextMenuManager.DisposeContextMenu(menuEvent);
      }
      else if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Delete)
      {
        MatrixContextMenuManager.DeleteRow(menuEvent, UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Operation) as IOperation);
        MatrixContextMenuManager.DisposeContextMenu(menuEvent);
      }

      // For example "OPResPropAdd|F_12|3" splits into ["OPResPropAdd", "F_12", "3"], giving form
      // UID F_12 and row 3. The add branch reads the row and the grid but always appends one row
      // at the end of PerRes.
      if (menuEvent.MenuUID.StartsWith("OPResPropAdd|"))
      {
        string[] menuParams = menuEvent.MenuUID.Split('|');
        string FormUID = menuParams[1];
        int row = Convert.ToInt32(menuParams[2]);

        Form frmBOM = ConnectionHolder.Application.Forms.Item(FormUID);
        // A grid edit does not change the form mode by itself, so a form in OK mode is switched to
        // update mode here.
        if (frmBOM.Mode == BoFormMode.fm_OK_MODE)
          frmBOM.Mode = BoFormMode.fm_UPDATE_MODE;
        DataTable dt = frmBOM.DataSources.DataTables.Item("PerRes");
        Grid grid = (Grid)frmBOM.Items.Item("respeopGrd").Specific;
        dt.Rows.Add(1);
      }

      if (menuEvent.MenuUID.StartsWith("OPResPropDel|"))
      {
        string[] menuParams = menuEvent.MenuUID.Split('|');
        string FormUID = menuParams[1];
        int row = Convert.ToInt32(menuParams[2]);

        Form frmBOM = ConnectionHolder.Application.Forms.Item(FormUID);
        if (frmBOM.Mode == BoFormMode.fm_OK_MODE)
        {
          frmBOM.Mode = BoFormMode.fm_UPDATE_MODE;
        }
        DataTable dt = frmBOM.DataSources.DataTables.Item("PerRes");
        // The clicked row is a grid row. GetDataTableRowIndex maps it to the matching PerRes row
        // before removal, since the two can differ when the grid is sorted or grouped.
        int DBDsRow = ((Grid)frmBOM.Items.Item("respeopGrd").Specific).GetDataTableRowIndex(row);
        dt.Rows.Remove(DBDsRow);
      }
      
      // Duplicate reads the form into a document, sets OK mode, activates menu 1282, then writes
      // the saved document back into the form.
      if (menuEvent.MenuUID == "DORBEFEN_Duplicate")
      {
        try
        {
          // The form stays frozen during the whole sequence; the finally block unfreezes it even
          // if a step throws.
          menuEvent.CurrentForm.Freeze(true);

          IOperation operationUDO = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.Operation);

          (operationUDO as UIUDOBean)
            .LoadFromForm(menuEvent.CurrentForm);

          // LoadFromForm must come before the mode change and the menu activation, because
          // LoadToForm later restores the data captured at that point.
          menuEvent.CurrentForm.Mode = BoFormMode.fm_OK_MODE;

          ConnectionHolder
            .Application
            .Menus
            .Item("1282")
            .Activate();

          (operationUDO as UIUDOBean)
            .LoadToForm(menuEvent.CurrentForm);
        }
        finally
        {
          menuEvent.CurrentForm.Freeze(false);
        }
      }
    }
  }
}
