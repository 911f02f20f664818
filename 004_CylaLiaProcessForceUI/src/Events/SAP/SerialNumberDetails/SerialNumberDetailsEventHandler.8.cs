/*
 * Handles events of the SAP form whose type is "65051". Before the form loads, it is updated from
 * an XML form definition. After loading, a revision-code choose-from-list is attached to column
 * "U_Revision" of matrix "43". When that list opens, it is filtered by the serial's ItemCode, and
 * a chosen code and description are written into the matrix row. Data selector results of type
 * "DORBEFEN_CreateQCT" or "DORBEFEN_OpenQCT" create or open quality control tests.
 */
using CylaLia.ProcessForce.UI.Events.Helpers;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest;
using CylaLia.ProcessForce.Model.SAP.QualityControlData.QualityControlAdditional;

namespace CylaLia.ProcessForce.UI.Events.SAP.SerialNumberDetails
{
    /// <summary>
    /// The registered type "65051" is the same literal compared in OnDataSelectionAfter and
    /// HandleEvent, so all three must change together.
    /// </summary>
    [EnableEvent("65051")]
    class SerialNumberDetailsEventHandler : ApplicationItemEvent
    {
        public SerialNumberDetailsEventHandler() : base() { }

        [Log]
        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            CylaLia.ProcessForce.Tools.FormUpdater.Engine.FormUpdater.UpdateFormEx(itemEvent.CurrentForm, itemEvent.FormTypeEx, "UI\\Forms\\SAP\\SerialNumberDetails\\DORBEFEN_SerialNumberDetailsForm.xml", "Serial Number Details");
        }

        [Log]
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            ItemRevisionsHelper.AddRevisionCodeCfl(itemEvent.CurrentForm, "43", "U_Revision");
        }

        [Log]
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var cflEvent = itemEvent.CFL_Event;

            if (cflEvent.ChooseFromListUID == "CFL_RevisionCode")
            {
                var form = itemEvent.CurrentForm;
                var dataSources = form.DataSources;
                var dbDataSources = dataSources.DBDataSources;
                // Row 0 of "OSRN" is the serial record shown on the form, and its ItemCode limits
                // which revisions the list offers.
                var oserialsDataSource = dbDataSources.Item("OSRN");

                try
                {
                    ItemRevisionsHelper.SetRevisionChooseFromListConditions(form, cflEvent.ChooseFromListUID, oserialsDataSource.GetValue("ItemCode", 0));
                }
                finally
                {
                    // The finally block releases the COM wrappers even if setting the conditions
                    // throws; the form object itself is not released here.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(oserialsDataSource, dbDataSources, dataSources);
                }
            }
        }

        [Log]
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var cflEvent = itemEvent.CFL_Event;

            // A cancelled or empty selection has no rows and is ignored, and only the first
            // selected row (index 0) is used.
            if (cflEvent != null && cflEvent.SelectedObjects != null && cflEvent.SelectedObjects.Rows.Count > 0)
            {
                if (cflEvent.ChooseFromListUID == "CFL_RevisionCode")
                {
                    var form = itemEvent.CurrentForm;
                    ItemRevisionsHelper.FillRevisionInMatrixRow(form, "43", "U_Revision", "U_RevisionDesc", itemEvent.Row, cflEvent.SelectedObjects.GetValue("U_Code", 0), cflEvent.SelectedObjects.GetValue("U_Description", 0), true);
                }
            }
        }

        [Log]
        public override void OnDataSelectionAfter(string FormUID, DataSelectotEventArgs evargs)
        {
            // The form type is checked again because data selection results can also arrive for
            // other forms.
            if (!string.IsNullOrEmpty(DataSelectorHolder.FormUid))
            {
                if (CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(FormUID).TypeEx == "65051")
                {
                    if (evargs.Type == "DORBEFEN_CreateQCT")
                    {
                        QualityControlTestTools.CreateQCTestOrPool(evargs, FormUID, ProcessForce.UI.Forms.SAP.SerialNumberDetails.SerialNumberDetailsForm.QualityControlData);
                    }

                    if (evargs.Type == "DORBEFEN_OpenQCT")
                    {
                        QualityControlTestTools.OpenQCTestOrPool(evargs);
                    }
                }
            }
        }

        [Log]
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Returns true only for form type "65051", so any other form type yields false.
            var checkFormTypeEx = itemEvent.FormTypeEx == "65051";

            return checkFormTypeEx;
        }

    }
}
