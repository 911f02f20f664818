/*
 * Customizes SAP form type 65051 (serial number details) and wires revision-code selection and
 * quality-control actions into it. Before load, the form is updated from an XML layout file. After
 * load, a revision-code choose-from-list is attached to the U_Revision column of item 43. When
 * that list opens, its choices are narrowed by the ItemCode in row 0 of OSRN. When a choice is
 * made, the code and description are written back into the event's row. Data-selector results
 * either create or open a quality-control test.
 */
namespace CylaLia.ProcessForce.UI.Events.SAP.SerialNumberDetails
{
    using CylaLia.Core.Connection;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.UI.Tools.DataSelector;
    using CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest;
    using CylaLia.ProcessForce.UI.Events.Helpers;
    using CylaLia.ProcessForce.UI.Forms.SAP.SerialNumberDetails;

    [EnableEvent("65051")]
    internal class SerialNumberDetailsEventHandler : ApplicationItemEvent
    {
        public SerialNumberDetailsEventHandler()
        { }

        /// <summary>
        /// Passes the form, its type and a caption so the layout from the XML file is applied to
        /// it.
        /// </summary>
        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            CylaLia.ProcessForce.Tools.FormUpdater.Engine.FormUpdater.UpdateFormEx(itemEvent.CurrentForm,
                                                                                    itemEvent.FormTypeEx,
                                                                                    "UI\\Forms\\SAP\\SerialNumberDetails\\DORBEFEN_SerialNumberDetailsForm.xml",
                                                                                    "Serial Number Details");
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Sets up the same item and column that OnChooseFromListAfter fills later.
            ItemRevisionsHelper.AddRevisionCodeCfl(itemEvent.CurrentForm, "43", "U_Revision");
        }

        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var cfl_Event = itemEvent.CFL_Event;
            var cflId = cfl_Event.ChooseFromListUID;

            // Any other choose-from-list on the form passes through unchanged.
            if (cflId == "CFL_RevisionCode")
            {
                var form = itemEvent.CurrentForm;
                var dataSources = form.DataSources;
                var dbDataSources = dataSources.DBDataSources;
                var source = dbDataSources.Item("OSRN");

                try
                {
                    // The conditions use the item code from the first OSRN row only.
                    ItemRevisionsHelper.SetRevisionChooseFromListConditions(form,
                                                                            cfl_Event.ChooseFromListUID,
                                                                            source.GetValue("ItemCode", 0));
                }
                finally
                {
                    // The finally block releases these COM wrappers even if setting the conditions
                    // throws.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(source, dbDataSources, dataSources);
                }
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var cfl_Event = itemEvent.CFL_Event;

            // Skips cancelled or empty selections, where reading row 0 of SelectedObjects would
            // fail.
            if (cfl_Event != null && cfl_Event.SelectedObjects != null && cfl_Event.SelectedObjects.Rows.Count > 0)
            {
                var cflId = cfl_Event.ChooseFromListUID;

                if (cflId == "CFL_RevisionCode")
                {
                    // Only the first selected object is used, and it is written into the matrix
                    // row where the event was raised.
                    ItemRevisionsHelper.FillRevisionInMatrixRow(itemEvent.CurrentForm,
                                                                "43",
                                                                "U_Revision",
                                                                "U_RevisionDesc",
                                                                itemEvent.Row,
                                                                cfl_Event.SelectedObjects.GetValue("U_Code", 0),
                                                                cfl_Event.SelectedObjects.GetValue("U_Description", 0),
                                                                true);
                }
            }
        }

        public override void OnDataSelectionAfter(string FormUID, DataSelectotEventArgs evargs)
        {
            // Acts only when a data selector form is recorded and the form with this UID has type
            // 65051.
            if (!string.IsNullOrEmpty(DataSelectorHolder.FormUid) && ConnectionHolder.Application.Forms.Item(FormUID).TypeEx == "65051")
            {
                if (evargs.Type == "DORBEFEN_CreateQCT")
                {
                    // Both type checks are independent, and only creation passes the form's
                    // quality-control data.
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
            // Limits the handler to form type 65051, the same value given in EnableEvent.
            return itemEvent.FormTypeEx == "65051";
        }
    }
}
