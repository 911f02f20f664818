/*
 * Handles context-menu clicks on the operation form after SAP Business One processes them. Copy
 * and Delete are passed to MatrixContextMenuManager along with a new empty Operation document, and
 * the menu is disposed afterwards. Menu IDs with the prefixes "OPResPropAdd|" and "OPResPropDel|"
 * carry a form UID and a grid row, and they edit the "PerRes" data table of that form.
 * "DORBEFEN_Duplicate" copies the current form's values into an Operation object, activates menu
 * 1282 and writes the values back. Only the after-click hook does anything.
 */
using System;
using System.Runtime.CompilerServices;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.UI.Events.Helpers;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Operation
{

    [EnableEvent("DORBEFEN_Operation")]
    [Log]
    class OperationContextMenuEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {

        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            // Each branch builds its own empty Operation document and gives it to the manager, and
            // the manager works on the row.
            if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Copy)
            {
                var op = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Operation) as API.Documents.Operation.IOperation;
                MatrixContextMenuManager.AddRow(menuEvent, op);
                MatrixContextMenuManager.DisposeContextMenu(menuEvent);
            }
            else if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Delete)
            {
                MatrixContextMenuManager.DeleteRow(menuEvent,
                    UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Operation) as API.Documents.Operation.IOperation);
                MatrixContextMenuManager.DisposeContextMenu(menuEvent);
            }


            // The menu ID has the form prefix|FormUID|RowId, so "OPResPropAdd|F_5|2" gives form
            // F_5 and row 2. A missing part or a non-numeric row throws.
            if (menuEvent.MenuUID.StartsWith("OPResPropAdd|"))
            {
                string[] item = menuEvent.MenuUID.Split('|');
                var FormUID = item[1];
                var RowId = Convert.ToInt32(item[2]);
                SAPbouiCOM.Form Form = ConnectionHolder.Application.Forms.Item(FormUID);

                // Moving from OK mode to update mode marks the form as changed, so the new row can
                // be saved.
                if (Form.Mode == BoFormMode.fm_OK_MODE)
                {
                    Form.Mode = BoFormMode.fm_UPDATE_MODE;
                }
                var Dt = Form.DataSources.DataTables.Item("PerRes");
                SAPbouiCOM.Grid Grid = Form.Items.Item("respeopGrd").Specific;
                Dt.Rows.Add();
            }
            if (menuEvent.MenuUID.StartsWith("OPResPropDel|"))
            {
                var item = menuEvent.MenuUID.Split('|');
                var FormUID = item[1];
                var RowId = Convert.ToInt32(item[2]);
                var Form = ConnectionHolder.Application.Forms.Item(FormUID);
                if (Form.Mode == BoFormMode.fm_OK_MODE)
                {
                    Form.Mode = BoFormMode.fm_UPDATE_MODE;
                }
                var Dt = Form.DataSources.DataTables.Item("PerRes");
                // Grid row numbers can differ from data-table row numbers, so the row is
                // translated before removal.
                int DtRowId = (Form.Items.Item("respeopGrd").Specific as SAPbouiCOM.Grid).GetDataTableRowIndex(RowId);

                Dt.Rows.Remove(DtRowId);
            }
            if (menuEvent.MenuUID == "DORBEFEN_Duplicate")
            {
                try
                {
                    menuEvent.CurrentForm.Freeze(true);
                    API.Documents.Operation.IOperation objekt = UdoFactoryClass
                        .CreateDocument(string.Empty, ObjectTypes.Operation);

                    // The form values are captured before the mode changes and the menu runs, so
                    // they can be restored afterwards.
                    objekt.LoadFromForm(menuEvent.CurrentForm);
                    menuEvent.CurrentForm.Mode = BoFormMode.fm_OK_MODE;
                    ConnectionHolder.Application.Menus.Item("1282").Activate();
                    objekt.LoadToForm(menuEvent.CurrentForm);
                }
                finally
                {
                    // Unfreezing in finally keeps the form from staying frozen if loading or
                    // activation throws.
                    menuEvent.CurrentForm.Freeze(false);
                }
            }
        }
    }
}
