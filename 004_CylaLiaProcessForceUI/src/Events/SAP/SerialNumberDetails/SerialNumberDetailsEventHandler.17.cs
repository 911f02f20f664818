/*
 * Customizes SAP form type 65051 by adding a revision-code chooser and quality-control test
 * actions. Before the form loads, its layout is updated from an XML definition. After loading, a
 * revision choose-from-list is attached to column U_Revision of matrix item 43. When that list
 * opens, its choices are limited by the item code read from the OSRN data source. A chosen
 * revision's code and description are written back into the event's matrix row.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Tools.FormUpdater.Engine;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest;
using CylaLia.ProcessForce.UI.Forms.SAP.SerialNumberDetails;
using SAPbouiCOM;
using CylaLia.ProcessForce.UI.Events.Helpers;

namespace CylaLia.ProcessForce.UI.Events.SAP.SerialNumberDetails
{
    [EnableEvent("65051")]
    internal class SerialNumberDetailsEventHandler : ApplicationItemEvent
    {
        public SerialNumberDetailsEventHandler()
        {
        }

        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            FormUpdater.UpdateFormEx(itemEvent.CurrentForm, itemEvent.FormTypeEx,
                @"UI\Forms\SAP\SerialNumberDetails\DORBEFEN_SerialNumberDetailsForm.xml", "Serial Number Details");
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            ItemRevisionsHelper.AddRevisionCodeCfl(itemEvent.CurrentForm, "43", "U_Revision");
        }

        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var CFL = itemEvent.CFL_Event;
            switch (CFL.ChooseFromListUID)
            {
                case "CFL_RevisionCode":
                    var form = itemEvent.CurrentForm;
                    var dataSources = form.DataSources;
                    var dbDataSources = dataSources.DBDataSources;
                    // The item code comes from row 0 of OSRN, so the revision list is filtered by
                    // the first record's item.
                    var DataSource = dbDataSources.Item("OSRN");
                    try
                    {
                        ItemRevisionsHelper.SetRevisionChooseFromListConditions(form, CFL.ChooseFromListUID, DataSource.GetValue("ItemCode", 0));
                    }
                    finally
                    {
                        // The COM wrappers are released in finally, so they are freed even when
                        // setting the conditions throws; the form object itself is not released
                        // here.
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(new object[] { DataSource, dbDataSources, dataSources });
                    }

                    break;
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var CFL = itemEvent.CFL_Event;
            // A cancelled or empty selection skips filling the row.
            if (CFL != null && CFL.SelectedObjects != null && CFL.SelectedObjects.Rows.Count > 0)
            {
                switch (CFL.ChooseFromListUID)
                {
                    case "CFL_RevisionCode":
                            // Only the first selected row's U_Code and U_Description are used,
                            // written into the matrix row that raised the event.
                            ItemRevisionsHelper.FillRevisionInMatrixRow(itemEvent.CurrentForm, "43", "U_Revision", "U_RevisionDesc", itemEvent.Row,
                                CFL.SelectedObjects.GetValue("U_Code", 0), CFL.SelectedObjects.GetValue("U_Description", 0), true);
                        break;

                    default:
                        break;
                }
            }
        }

        public override void OnDataSelectionAfter(string FormUID, DataSelectotEventArgs evargs)
        {
            // Acts only when the data selector holds a form UID and the form named by FormUID has
            // type 65051.
            if (!string.IsNullOrEmpty(DataSelectorHolder.FormUid))
            {
                if (Core.Connection.ConnectionHolder.Application.Forms.Item(FormUID).TypeEx == "65051")
                {
                    if (evargs.Type == "DORBEFEN_CreateQCT")
                    {
                        QualityControlTestTools.CreateQCTestOrPool(evargs, FormUID, SerialNumberDetailsForm.QualityControlData);
                    }
                    // The two type checks are separate ifs, but they compare different constants,
                    // so at most one action runs.
                    if (evargs.Type == "DORBEFEN_OpenQCT")
                    {
                        QualityControlTestTools.OpenQCTestOrPool(evargs);
                    }
                }
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // True only for form type 65051; any other form type gives false.
            return itemEvent.FormTypeEx == "65051";
        }
    }
}
