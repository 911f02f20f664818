/*
 * Customises form type 65051 and wires its revision and quality-control behaviour. Before load,
 * the layout is updated from an XML definition. After load, a revision choose-from-list is added
 * to matrix "43" column "U_Revision". When that list opens, its conditions are set from the OSRN
 * item code. After a choice, the chosen code and description are written into the event's matrix
 * row. Data-selector results of two types create or open QC tests or pools.
 */
using System;
using CylaLia.ProcessForce.Database;
using SAPbouiCOM;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.Tools.FormUpdater.Engine;
using CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Forms.SAP.SerialNumberDetails;

namespace CylaLia.ProcessForce.UI.Events.SAP.SerialNumberDetails
{
    [EnableEvent("65051")]
    internal class SerialNumberDetailsEventHandler : ApplicationItemEvent
    {
        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            FormUpdater.UpdateFormEx(itemEvent.CurrentForm, itemEvent.FormTypeEx, "UI\\Forms\\SAP\\SerialNumberDetails\\DORBEFEN_SerialNumberDetailsForm.xml", "Serial Number Details");
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            ItemRevisionsHelper.AddRevisionCodeCfl(itemEvent.CurrentForm, "43", "U_Revision");
        }

        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var oCFl = itemEvent.CFL_Event;
            // Only the revision list gets conditions; other lists open unfiltered.
            if (oCFl.ChooseFromListUID == "CFL_RevisionCode")
            {
                var form = itemEvent.CurrentForm;
                var dataSources = form.DataSources;
                var dbDataSources = dataSources.DBDataSources;
                var dbDataSource = dbDataSources.Item("OSRN");
                try
                {
                    // Offset 0 reads ItemCode from the data source's first record, not from the
                    // clicked row.
                    ItemRevisionsHelper.SetRevisionChooseFromListConditions(form, oCFl.ChooseFromListUID, dbDataSource.GetValue("ItemCode", 0));
                }
                finally
                {
                    // Released in finally so the three COM wrappers are freed even if setting the
                    // conditions throws.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dbDataSource, dbDataSources, dataSources);
                }
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var oCFl = itemEvent.CFL_Event;
            // A cancelled list leaves no selected rows, so nothing is written; with several
            // selections only row 0 is used.
            if (oCFl != null && oCFl.SelectedObjects != null && oCFl.SelectedObjects.Rows.Count > 0 && oCFl.ChooseFromListUID == "CFL_RevisionCode")
            {
                var form = itemEvent.CurrentForm;
                // itemEvent.Row picks which matrix row receives the code and description.
                ItemRevisionsHelper.FillRevisionInMatrixRow(form, "43", "U_Revision", "U_RevisionDesc", itemEvent.Row, oCFl.SelectedObjects.GetValue("U_Code", 0), oCFl.SelectedObjects.GetValue("U_Description", 0), true);
            }
        }

        public override void OnDataSelectionAfter(string FormUID,
            DataSelectotEventArgs evargs)
        {
            // Both checks must pass: a data-selector form UID must be set and the form named by
            // FormUID must have type 65051.
            if (!string.IsNullOrEmpty(DataSelectorHolder.FormUid)
                && ConnectionHolder.Application.Forms.Item(FormUID).TypeEx ==
                "65051")
            {
                // Both types are tested separately; any other type is ignored.
                if (evargs.Type == "DORBEFEN_CreateQCT")
                {
                    QualityControlTestTools.CreateQCTestOrPool(evargs, FormUID,
                        SerialNumberDetailsForm.QualityControlData);
                }
                if (evargs.Type == "DORBEFEN_OpenQCT")
                {
                    QualityControlTestTools.OpenQCTestOrPool(evargs);
                }
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // True only for form type 65051.
            var handled = itemEvent.FormTypeEx == "65051";

            return handled;
        }
    }
}
