/*
 * Handles events for the SAP form of type "65051". Before load it applies an XML layout to the
 * form, and after load it attaches a revision choose-from-list to column "U_Revision" of matrix
 * "43". When that list opens, it is filtered by the item code in the "OSRN" data source, and a
 * chosen revision's code and description are written into the event's matrix row. Data-selector
 * results for the same form type create or open quality control tests or pools.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.Tools.FormUpdater.Engine;
using CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Forms.SAP.SerialNumberDetails;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.SAP.SerialNumberDetails
{
    [EnableEvent("65051")]
    class SerialNumberDetailsEventHandler : ApplicationItemEvent
    {
        public SerialNumberDetailsEventHandler() : base()
        {
        }

        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Runs in the before-load phase so the XML changes are applied to the form before it
            // is shown.
            FormUpdater.UpdateFormEx(itemEvent.CurrentForm, itemEvent.FormTypeEx, $@"UI\Forms\SAP\SerialNumberDetails\DORBEFEN_SerialNumberDetailsForm.xml", "Serial Number Details");
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            ItemRevisionsHelper.AddRevisionCodeCfl(itemEvent.CurrentForm, "43", "U_Revision");
        }

        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            ChooseFromListEvent cflEvent = itemEvent.CFL_Event;
            // Only the revision list is filtered here; any other choose-from-list passes through
            // unchanged.
            if (cflEvent.ChooseFromListUID == "CFL_RevisionCode")
            {
                Form form = itemEvent.CurrentForm;
                DataSource dataSources = form.DataSources;
                DBDataSources dBDataSources = dataSources.DBDataSources;
                DBDataSource sourceMatrix = dBDataSources.Item("OSRN");
                try
                {
                    // The filter uses the ItemCode at offset 0 of "OSRN", so revisions are limited
                    // to that one item.
                    ItemRevisionsHelper.SetRevisionChooseFromListConditions(form, cflEvent.ChooseFromListUID, sourceMatrix.GetValue("ItemCode", 0));
                }
                finally
                {
                    // Releasing in finally frees these COM objects even if setting the conditions
                    // throws; the form itself is not released here.
                    Core.DI.Tools.Memory.ReleaseComObject(sourceMatrix, dBDataSources, dataSources);
                }
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var chooseFromListEvent = itemEvent.CFL_Event;
            // Skips the event when there is no selection or it comes from another list; only the
            // first selected row, index 0, is used.
            if (chooseFromListEvent != null && chooseFromListEvent.SelectedObjects != null && chooseFromListEvent.SelectedObjects.Rows.Count > 0
                    && chooseFromListEvent.ChooseFromListUID == "CFL_RevisionCode")
            {
                Form form = itemEvent.CurrentForm;
                ItemRevisionsHelper.FillRevisionInMatrixRow(
                    form,
                    "43",
                    "U_Revision",
                    "U_RevisionDesc",
                    itemEvent.Row,
                    chooseFromListEvent.SelectedObjects.GetValue("U_Code", 0),
                    chooseFromListEvent.SelectedObjects.GetValue("U_Description", 0), true);

            }
        }

        public override void OnDataSelectionAfter(string FormUID, DataSelectotEventArgs evargs)
        {
            // Both checks must pass: a data-selector form must be recorded, and the form raising
            // the event must be of type "65051".
            if (!string.IsNullOrEmpty(DataSelectorHolder.FormUid) && Core.Connection.ConnectionHolder.Application.Forms.Item(FormUID).TypeEx == "65051")
            {
                if (evargs.Type == "DORBEFEN_CreateQCT")
                {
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
            // Claims only events from form type "65051", the same type named in the EnableEvent
            // attribute.
            return (itemEvent.FormTypeEx == "65051");
        }
    }
}
