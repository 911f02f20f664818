/*
 * Tracks which open form the print-parameters feature is looking at by reacting to click,
 * double-click, matrix link, matrix collapse and validate events. All handlers share static state
 * on PrintParamsForm: LookedFormUID, LastClickedFormUID, the FormsWithGrid collection and the
 * FormsSettings dictionary keyed by form UID. Successful events generally mark the form as looked
 * at and call GetOptions on its settings when an entry exists. A failed click instead clears the
 * form's settings keys and the looked-at marker.
 */
using System;
using System.Linq;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Custom.Form;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters {
    internal class PrintParamsEventHandler : ApplicationItemEvent {
        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent) {
            if (itemEvent.ActionSuccess == false) {
                // Reset only applies when the failed click belongs to the form being tracked, so
                // failures on unrelated forms leave the current tracking intact.
                if (PrintParamsForm.LookedFormUID == FormUID || PrintParamsForm.LastClickedFormUID == FormUID) {
                    if (PrintParamsForm.FormsSettings.ContainsKey(FormUID))
                        PrintParamsForm.FormsSettings[FormUID].RemoveKeys();
                    PrintParamsForm.LookedFormUID = "";
                }
                return;
            }
            var app = Common.CRMSBOApplication.GetInstance();
            // A click on a form other than the last clicked one drops tracking only when the
            // active form reports no selected item; otherwise LookedFormUID is left as it was.
            if (PrintParamsForm.LastClickedFormUID != FormUID && !app.Forms.ActiveForm.Selected.IsSet())
                PrintParamsForm.LookedFormUID = "";
            else if (PrintParamsForm.LastClickedFormUID == FormUID)//why? because there are sometimes more clicking etc...
            {
                PrintParamsForm.LookedFormUID = FormUID;
                if (PrintParamsForm.FormsSettings.ContainsKey(FormUID))
                    PrintParamsForm.FormsSettings[FormUID].GetOptions();
            }
        }
        public override void OnDoubleClickBefore(string FormUID, ref PItemEvent itemEvent) {
            if (itemEvent.ActionSuccess == false)
                return;
            // Double-click marks the form as having a grid without the matrix checks done for link
            // presses.
            PrintParamsForm.FormsWithGrid.Add(FormUID);
            PrintParamsForm.LookedFormUID = FormUID;
            if (PrintParamsForm.FormsSettings.ContainsKey(FormUID))
                PrintParamsForm.FormsSettings[FormUID].GetOptions();
        }
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent) {
            if (itemEvent.ActionSuccess == false)
                return;
            var app = Common.CRMSBOApplication.GetInstance();
            try {
                int row = -1;
                // Matrix lookup goes through form type and count, and assumes the matrix item is
                // named "Mtx0".
                var grid = (SAPbouiCOM.Matrix)app.Forms.GetFormByTypeAndCount(itemEvent.FormType, itemEvent.FormTypeCount).Items.Item("Mtx0").Specific;

                // Selection order is tried first from row 0; if that gives -1, the default
                // ordering is tried before giving up.
                row = grid.GetNextSelectedRow(0, SAPbouiCOM.BoOrderType.ot_SelectionOrder);

                if (row == -1)
                    row = grid.GetNextSelectedRow();

                if (row == -1)
                    return;

                // The "#" column is searched by UniqueID first so rows are only validated on
                // matrices that have an index column.
                bool hasIndexColumn = false;
                foreach (var item in grid.Columns) {
                    if (((SAPbouiCOM.Column)item).UniqueID == "#") {
                        hasIndexColumn = true;
                        break;
                    }
                }
                if (!hasIndexColumn)
                    return;

                SAPbouiCOM.IColumn column = grid.Columns.Item("#");

                if (column == null)
                    return;
                // The index cell must parse as a number from 1 to the row count; with 5 rows, a
                // value of 0 or 6 returns, and a non-numeric value throws and is caught below.
                double val = Convert.ToDouble(((SAPbouiCOM.EditText)column.Cells.Item(row).Specific).Value);
                if (val <= 0 || val > grid.Rows.Count)
                    return;
            } catch {
                return;
            }

            // Reached only after a valid selected row passed every check above.
            PrintParamsForm.FormsWithGrid.Add(FormUID);
            PrintParamsForm.LookedFormUID = FormUID;
            if (PrintParamsForm.FormsSettings.ContainsKey(FormUID))
                PrintParamsForm.FormsSettings[FormUID].GetOptions();
        }
        public override void OnMatrixCollapsePressedBefore(string FormUID, ref PItemEvent itemEvent) {
            if (itemEvent.ActionSuccess == false)
                return;
            PrintParamsForm.FormsWithGrid.Add(FormUID);
            PrintParamsForm.LookedFormUID = FormUID;
            if (PrintParamsForm.FormsSettings.ContainsKey(FormUID))
                PrintParamsForm.FormsSettings[FormUID].GetOptions();
        }

        public override void OnValidateBefore(string FormUID, ref PItemEvent itemEvent) {
            if (itemEvent.ActionSuccess == false)
                return;
            var app = Common.CRMSBOApplication.GetInstance();
            // Uses the active form's selection, not a form looked up by FormUID, and forwards its
            // value to that form's settings.
            if (app.Forms.ActiveForm.Selected.IsSet()) {
                var form = app.Forms.ActiveForm;
                if (PrintParamsForm.FormsSettings.ContainsKey(FormUID))
                    PrintParamsForm.FormsSettings[FormUID].SelectSelectionItem(form.Selected.Value);
            }
        }
    }
}
