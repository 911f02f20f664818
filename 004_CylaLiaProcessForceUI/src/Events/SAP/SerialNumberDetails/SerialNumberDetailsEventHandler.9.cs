/*
 * Adds item revision selection and quality control test actions to one SAP Business One form type.
 * An XML layout update runs before the form loads, and afterwards a revision choose-from-list is
 * attached to column "U_Revision" of item "43". When that list opens, its conditions are set from
 * the OSRN ItemCode; when a choice returns, the chosen code and description fill the current
 * matrix row. Data selector results are passed to quality control tools to create or open a test
 * or pool.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Forms.SAP.SerialNumberDetails;
using SAPbouiCOM;
using CylaLia.ProcessForce.Tools.FormUpdater.Engine;
using CylaLia.Core.UI.Tools.DataSelector;

namespace CylaLia.ProcessForce.UI.Events.SAP.SerialNumberDetails
{
    /// <summary>
    /// The same form type string is checked again in HandleEvent and OnDataSelectionAfter, so all
    /// three must be kept matching.
    /// </summary>
    [EnableEvent("65051")]
    internal class SerialNumberDetailsEventHandler : ApplicationItemEvent
    {
        public SerialNumberDetailsEventHandler() : base() { }

        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Runs in the before-load phase, so OnFormLoadAfter works on the form with this layout
            // already applied.
            FormUpdater.UpdateFormEx(itemEvent.CurrentForm, itemEvent.FormTypeEx, "UI\\Forms\\SAP\\SerialNumberDetails\\DORBEFEN_SerialNumberDetailsForm.xml", "Serial Number Details");
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            ItemRevisionsHelper.AddRevisionCodeCfl(itemEvent.CurrentForm, "43", "U_Revision");
        }

        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            ChooseFromListEvent chooseFromListEvent = itemEvent.CFL_Event;

            // Only the revision list is filtered; any other choose-from-list on the form opens
            // with no changes.
            if (chooseFromListEvent.ChooseFromListUID == "CFL_RevisionCode")
            {
                SAPbouiCOM.Form form = itemEvent.CurrentForm;
                SAPbouiCOM.DataSource dataSources = form.DataSources;
                SAPbouiCOM.DBDataSources dbDataSources = dataSources.DBDataSources;
                SAPbouiCOM.DBDataSource dBDataSource = dbDataSources.Item("OSRN");
                try
                {
                    // ItemCode is read from row 0 of OSRN, so the revisions offered follow the
                    // item of that first record.
                    ItemRevisionsHelper.SetRevisionChooseFromListConditions(form, chooseFromListEvent.ChooseFromListUID, dBDataSource.GetValue("ItemCode", 0));
                }
                finally
                {
                    // Runs in finally, so the three COM wrappers are released even when setting
                    // the conditions throws.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dBDataSource, dbDataSources, dataSources);
                }
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            ChooseFromListEvent chooseFromListEvent = itemEvent.CFL_Event;
            if (chooseFromListEvent != null && chooseFromListEvent.SelectedObjects != null)
            {
                // A cancelled or empty choice writes nothing; when rows return, only row 0 is
                // used.
                if (chooseFromListEvent.SelectedObjects.Rows.Count > 0)
                {
                    if (chooseFromListEvent.ChooseFromListUID == "CFL_RevisionCode")
                    {
                        var form = itemEvent.CurrentForm;
                        // The values go into the matrix row given by itemEvent.Row.
                        ItemRevisionsHelper.FillRevisionInMatrixRow(form, "43", "U_Revision", "U_RevisionDesc", itemEvent.Row, chooseFromListEvent.SelectedObjects.GetValue("U_Code", 0), chooseFromListEvent.SelectedObjects.GetValue("U_Description", 0), true);
                    }
                }
            }
        }

        public override void OnDataSelectionAfter(string FormUID, DataSelectotEventArgs evargs)
        {
            // Runs only when a data selector form is recorded and the event's own form is of this
            // type.
            if (!string.IsNullOrEmpty(DataSelectorHolder.FormUid))
                if (CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(FormUID).TypeEx == "65051")
                {
                    if (evargs.Type == "DORBEFEN_CreateQCT")
                    {
                        // Creating needs the shared QualityControlData, while opening needs only
                        // the selector arguments.
                        QualityControlTestTools.CreateQCTestOrPool(evargs, FormUID, SerialNumberDetailsForm.QualityControlData);
                    }

                    if (evargs.Type == "DORBEFEN_OpenQCT")
                    {
                        QualityControlTestTools.OpenQCTestOrPool(evargs);
                    }
                }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "65051";
        }
    }
}
