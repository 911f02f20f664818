/*
 * Customizes a form of type 65051 by handling its item events. Before the form loads, it merges
 * layout changes from an XML file. After load, it attaches a revision choose-from-list to column
 * U_Revision of matrix "43". Before that list opens, it filters revisions by the item code in row
 * 0 of the OSRN data source. After a pick, it writes the chosen code and description into the
 * event's matrix row. A data selection result either creates or opens a quality control test.
 */
using System;
using CylaLia.ProcessForce.Tools.FormUpdater.Engine;
using CylaLia.ProcessForce.Tools.Resources;
using SAPbouiCOM;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Forms.SAP.SerialNumberDetails;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.SAP.SerialNumberDetails
{
    [EnableEvent("65051")]
    [Log]
    internal class SerialNumberDetailsEventHandler : ApplicationItemEvent
    {
        public SerialNumberDetailsEventHandler() : base() { }

        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Runs before load completes, so the XML changes are in the form before the after-load
            // step adds the revision list.
            FormUpdater.UpdateFormEx(itemEvent.CurrentForm, itemEvent.FormTypeEx, "UI\\Forms\\SAP\\SerialNumberDetails\\DORBEFEN_SerialNumberDetailsForm.xml", "Serial Number Details");
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            UI.Events.Helpers.ItemRevisionsHelper.AddRevisionCodeCfl(itemEvent.CurrentForm, "43", "U_Revision");
        }

        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = null;

            ChooseFromListEvent chooseFromListEvent = itemEvent.CFL_Event;

            switch (chooseFromListEvent.ChooseFromListUID)
            {
                case "CFL_RevisionCode":
                    form = itemEvent.CurrentForm;
                    DataSources dataSources = form.DataSources;
                    DBDataSources dbDataSources = dataSources.DBDataSources;
                    // Row 0 of OSRN supplies the ItemCode that limits the revision list to that
                    // item.
                    DBDataSource dbDataSource = dbDataSources.Item("OSRN");
                    try
                    {
                        Helpers.ItemRevisionsHelper.SetRevisionChooseFromListConditions(form, chooseFromListEvent.ChooseFromListUID, dbDataSource.GetValue("ItemCode",0));
                    }
                    finally
                    {
                        // Runs in finally so the three COM wrappers are released even if setting
                        // the conditions throws.
                        Memory.ReleaseComObject(new object[] { dbDataSource, dbDataSources, dataSources });
                    }
                    break;
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            ChooseFromListEvent cflEvent;

            cflEvent = itemEvent.CFL_Event;

            // A cancelled or empty selection leaves the row unchanged, and only the first selected
            // row (index 0) is used.
            if (cflEvent != null && cflEvent.SelectedObjects != null && cflEvent.SelectedObjects.Rows.Count > 0)
            {
                switch (cflEvent.ChooseFromListUID)
                {
                    case "CFL_RevisionCode":
                        var form = itemEvent.CurrentForm;

                        // itemEvent.Row picks the matrix row that receives the U_Code and
                        // U_Description values.
                        ItemRevisionsHelper.FillRevisionInMatrixRow(form, "43", "U_Revision", "U_RevisionDesc", itemEvent.Row, cflEvent.SelectedObjects.GetValue("U_Code",0), cflEvent.SelectedObjects.GetValue("U_Description",0), true);
                        break;
                }
            }
        }

        public override void OnDataSelectionAfter(string FormUID, DataSelectotEventArgs evargs)
        {
            if (!string.IsNullOrEmpty(DataSelectorHolder.FormUid))
            {
                // The form's type is looked up by FormUID, so selections from other form types are
                // ignored.
                if(CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(FormUID).TypeEx == "65051")
                {
                    if (evargs.Type == "DORBEFEN_CreateQCT")
                    {
                        // The two Type checks are independent, and a type matching neither does
                        // nothing.
                        QualityControlTestTools.CreateQCTestOrPool(evargs, FormUID, SerialNumberDetailsForm.QualityControlData);
                    }
                    if (evargs.Type == "DORBEFEN_OpenQCT")
                    {
                        QualityControlTestTools.OpenQCTestOrPool(evargs);
                    }
                }
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            bool handled;

            // Only events from form type 65051 are claimed, the same type named in EnableEvent.
            handled = itemEvent.FormTypeEx == "65051";

            return handled;
        }
    }
}
