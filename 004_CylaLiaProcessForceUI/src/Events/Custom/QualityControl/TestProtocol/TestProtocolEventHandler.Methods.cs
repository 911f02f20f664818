/*
 * Holds helper routines for the test protocol form: a safe BOM code lookup, a width calculation
 * from the form's current size, tab switching, and finding the selected matrix row. The width
 * calculation reads and writes size fields declared elsewhere in the class. Tab switching and the
 * lookups report or swallow their own errors, so callers get either a result or a fallback value.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestProtocol
{
    partial class TestProtocolEventHandler
    {
        /// <summary>
        /// Returns an empty string when either code is missing or when the lookup throws, so
        /// callers get "" instead of an exception.
        /// </summary>
        private string GetBillOfMaterialsCode(string itemCode, string revCode)
        {
            if (string.IsNullOrEmpty(itemCode) || string.IsNullOrEmpty(revCode))
                return "";

            try
            {
                return CylaLia.ProcessForce.API.Tools.ItemUtils.Technology.GetBomCode("", itemCode, revCode);
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// Clamps the form size to the default minimums, records it as the current size and returns
        /// the width available to a matrix.
        /// </summary>
        public int CalculateMatrixWidth(SAPbouiCOM.Form form)
        {
            int marginWidth = 0;
            newFormHeight = form.Height;
            newFormWidth = form.Width;
            int prevFormHeight = form.Height;
            int prevFormWidth = form.Width;

            if (newFormHeight < defaultFormHeight)
                newFormHeight = defaultFormHeight;
            if (newFormWidth < defaultFormWidth)
                newFormWidth = defaultFormWidth;

            // Gives a margin from the change against the stored width, which the branches below
            // overwrite.
            if (newFormWidth > currentFormWidth)
                marginWidth += newFormWidth - currentFormWidth - 35;
            else
                marginWidth -= (currentFormWidth - newFormWidth - 35);

            if (newFormHeight < defaultFormHeight)
            {
                currentFormHeight = prevFormHeight;
            }
            else
            {
                currentFormHeight = newFormHeight;
            }

            // Both branches assign marginWidth, so the result comes from here: for example, a form
            // 1000 wide gives 1000 - 35 = 965, and 565 is the fixed value for the narrow branch.
            if (newFormWidth < defaultFormWidth)
            {
                currentFormWidth = prevFormWidth;
                marginWidth = 565;
            }
            else
            {
                currentFormWidth = newFormWidth;
                marginWidth = newFormWidth - 35;
            }

            // newFormHeight and newFormWidth are cleared so that no value carries over past this
            // call.
            newFormHeight = 0;
            newFormWidth = 0;

            return marginWidth;
        }

        /// <summary>
        /// Shows the pane that belongs to the clicked tab; an unknown item ID changes nothing.
        /// </summary>
        private void SwitchFolder(PItemEvent itemEvent)
        {
            try
            {
                var frm = itemEvent.CurrentForm;
                switch (itemEvent.ItemUID)
                {
                    case "tprPrpTab":
                        frm.Freeze(true);
                        // Tabs with a matrix enable form settings and point them at that matrix;
                        // tabs without one disable settings. The form is frozen so the changes are
                        // drawn once.
                        frm.Settings.Enabled = true;
                        frm.Settings.MatrixUID = "tprPrpMtx";
                        frm.PaneLevel = 1;
                        frm.Freeze(false);
                        break;

                    case "tprIPrTab":
                        frm.Freeze(true);
                        frm.Settings.Enabled = true;
                        frm.Settings.MatrixUID = "tprIPrMtx";
                        frm.PaneLevel = 8;
                        frm.Freeze(false);
                        break;

                    case "tprFrqTab":
                        frm.Freeze(true);
                        frm.Settings.Enabled = false;
                        frm.PaneLevel = 2;
                        frm.Freeze(false);
                        break;

                    case "tprTrsTab":
                        frm.Freeze(true);
                        frm.Settings.Enabled = false;
                        frm.PaneLevel = 3;
                        frm.Freeze(false);
                        break;

                    case "tprRscTab":
                        frm.Freeze(true);
                        frm.Settings.Enabled = true;
                        frm.Settings.MatrixUID = "tprRscMtx";
                        frm.PaneLevel = 4;
                        frm.Freeze(false);
                        break;

                    case "tprItmTab":
                        frm.Freeze(true);
                        frm.Settings.Enabled = true;
                        frm.Settings.MatrixUID = "tprItmMtx";
                        frm.PaneLevel = 5;
                        frm.Freeze(false);
                        break;

                    case "tprInsTab":
                        frm.Freeze(true);
                        frm.Settings.Enabled = false;
                        frm.PaneLevel = 6;
                        frm.Freeze(false);
                        break;

                    case "tprAttTab":
                        frm.Freeze(true);
                        frm.Settings.Enabled = true;
                        frm.Settings.MatrixUID = "tprAttMtx";
                        frm.PaneLevel = 7;
                        frm.Freeze(false);
                        break;

                    case "QcFreqTab":
                        frm.Freeze(true);
                        frm.Settings.Enabled = true;
                        frm.Settings.MatrixUID = "DORBEFEN_TCL9";
                        frm.PaneLevel = 9;
                        frm.Freeze(false);
                        break;

                    case "tprQPlnTab":
                        frm.Freeze(true);
                        frm.Settings.Enabled = true;
                        frm.Settings.MatrixUID = "tprQPlnMtx";
                        frm.PaneLevel = 10;
                        frm.Freeze(false);
                        break;
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterError(ex.Message, true,ex);
            }
        }

        /// <summary>
        /// Matrix rows are 1-based; the first selected row is returned, or -1 when none is selected
        /// or the matrix is empty.
        /// </summary>
        private int GetSelectedRow(Form form, string matrixUid)
        {
            var mat = form.Items.Item(matrixUid).Specific as Matrix;
            int selectedRow = -1;
            for (int i = 1; i <= mat.RowCount; i++)
            {
                if (mat.IsRowSelected(i))
                {
                    selectedRow = i;
                    break;
                }
            }
            return selectedRow;
        }
    }
}
