/*
 * Reacts to item events on the print parameters form and ignores the same events from other forms
 * through the IsFormModule check. Each override except the data source load first lets the base
 * handler run. Link presses on a few chosen columns record a linked object type. A collapse press
 * on the final row copies the first row to every row. Typing in the remark column fetches remarks.
 * Loading data refreshes the matrix and then the key parameter.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.ApplicationLayer.GUIParameters;
using CylaLia.ProcessForce.UI.Forms;
using sapb1 = SAPbouiCOM;
using CylaLia.ProcessForce.UI.Forms.Helpers;
using System.Collections.Generic;
using PostSharp.Patterns.Diagnostics;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    class PrintParamsEventHandler : ApplicationItemEvent
    {
        public override void OnMatrixLinkPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnMatrixLinkPressedAfter(FormUID, ref itemEvent);
            // This list is rebuilt on every link press. Only links in these column UIDs have their
            // object type set by CFL.
            List<string> customCFLs = new List<string>
                                        {
                                            "CFL_INTRW",
                                            "CFL_OPRR",
                                            "CFL_PDN"
                                        };

            if (this.IsFormModule(PrintParameterGUIParameters.FormUID))
            {
                if (customCFLs.Contains(itemEvent.ColUID))
                    PrintParamsDataTable.SetLinkedObjectTypeByCFL(itemEvent.ColUID, FormUID);
            }
        }

        public override void OnMatrixCollapsePressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnMatrixCollapsePressedAfter(FormUID, ref itemEvent);
            if (this.IsFormModule(PrintParameterGUIParameters.FormUID))
            {
                // This runs only when Row + 1 equals the data source size: with Size 5, Row 4
                // triggers the copy and Row 3 does not.
                if ((itemEvent.Row + 1) == this.CurrentDatasource().Size)
                    PrintParamsMatrix.CopyFirstRowToAllRows(FormUID);
            }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnValidateAfter(FormUID, ref itemEvent);
            if (this.IsFormModule(PrintParameterGUIParameters.FormUID))
            {
                // Only validation raised by a key press counts, and only in the remark column of
                // the view matrix.
                if (itemEvent.WindowsEventType == WindowsEventType.WE_KEY_DOWN)
                {
                    if (itemEvent.ItemUID.Equals(PrintParameterGUIParameters.ViewMatrixItemUID))
                        if (itemEvent.ColUID.Equals(PrintParameterGUIParameters.IssueReportRemarkFixedValuesColumnUID))
                            PrintParamsMatrix.GetRemarks(FormUID, itemEvent.Row);
                }
            }
        }

        public override void OnMatrixLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnMatrixLoadAfter(FormUID, ref itemEvent);
            if (this.IsFormModule(PrintParameterGUIParameters.FormUID))
            {
                Form.Mode = sapb1.BoFormMode.fm_OK_MODE;
            }
        }

        public override void OnDataSourceLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Unlike the other overrides, this one does not call the base handler.
            if (this.IsFormModule(PrintParameterGUIParameters.FormUID))
            {
                sapb1.Matrix m = Form.Items.Item(itemEvent.ItemUID).Specific;
                // The matrix is filled from its data source before ChangeKeyParam runs, so that
                // call sees the loaded rows.
                m.LoadFromDataSource();

                PrintParameterSettings.ChangeKeyParam(FormUID);
            }
        }
    }
}
