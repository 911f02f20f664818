/*
 * Adds revision and quality-control handling to the form of type "65051", whose data comes from
 * the OSRN data source. Before the form loads, its layout is updated from an XML definition. After
 * it loads, a revision-code choose-from-list is attached to column U_Revision of matrix "43". When
 * that list opens, it is filtered by the serial's item code, and a picked revision fills the
 * current matrix row. Data-selector results create or open quality-control tests.
 */
#region Namespaces

using System;

using CylaLia.Core.Connection;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.Core.UI.Attributes;

using CylaLia.ProcessForce.Tools.FormUpdater.Engine;

using PostSharp.Patterns.Diagnostics;

using SAPbouiCOM;

using CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Forms.SAP.SerialNumberDetails;

#endregion

namespace CylaLia.ProcessForce.UI.Events.SAP.SerialNumberDetails
{
    [EnableEvent(DocumentTypeID: "65051")]
    internal class SerialNumberDetailsEventHandler : ApplicationItemEvent
    {
        public SerialNumberDetailsEventHandler()
            : base()
        {
        }

        [Log(PostSharp.Patterns.Diagnostics.LogLevel.Debug)]
        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Runs before the form is drawn, passing FormUpdater the form, its type, the XML
            // definition path and the title "Serial Number Details".
            FormUpdater.UpdateFormEx(itemEvent.CurrentForm, itemEvent.FormTypeEx, "UI\\Forms\\SAP\\SerialNumberDetails\\DORBEFEN_SerialNumberDetailsForm.xml", "Serial Number Details");
        }

        [Log(PostSharp.Patterns.Diagnostics.LogLevel.Debug)]
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Runs after load because matrix "43" and its U_Revision column must already exist on
            // the form.
            ItemRevisionsHelper.AddRevisionCodeCfl(itemEvent.CurrentForm, "43", "U_Revision");
        }

        [Log(PostSharp.Patterns.Diagnostics.LogLevel.Debug)]
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var cflEvent = itemEvent.CFL_Event;
            switch (cflEvent.ChooseFromListUID)
            {
                case "CFL_RevisionCode":
                {
                    Form form = itemEvent.CurrentForm;
                    var dataSources = form.DataSources;
                    var dataSourcesDB = dataSources.DBDataSources;
                    var oitm = dataSourcesDB.Item("OSRN");
                    try
                    {
                        // The item code comes from row 0 of OSRN, so the revision list only offers
                        // revisions for that one item.
                        ItemRevisionsHelper.SetRevisionChooseFromListConditions(form, cflEvent.ChooseFromListUID, oitm.GetValue("ItemCode", 0));
                    }
                    finally
                    {
                        // Releasing in finally frees the COM references even when setting the list
                        // conditions throws.
                        Memory.ReleaseComObject(oitm, dataSourcesDB, dataSources);
                    }
                    break;
                }
            }
        }

        [Log(PostSharp.Patterns.Diagnostics.LogLevel.Debug)]
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var cflEvent = itemEvent.CFL_Event;
            // A cancelled or empty selection leaves SelectedObjects null or without rows, and then
            // nothing is written.
            if (cflEvent != null && cflEvent.SelectedObjects != null && cflEvent.SelectedObjects.Rows.Count > 0)
            { 
                switch (cflEvent.ChooseFromListUID)
                {
                    case "CFL_RevisionCode":
                        Form form = itemEvent.CurrentForm;
                        // Only the first selected record (index 0) is used, and its code and
                        // description go into the row the event came from.
                        ItemRevisionsHelper.FillRevisionInMatrixRow(form, "43",
                            "U_Revision", "U_RevisionDesc", itemEvent.Row,
                            cflEvent.SelectedObjects.GetValue("U_Code", 0),
                            cflEvent.SelectedObjects.GetValue("U_Description", 0), true);
                        break;
                }
            }
        }


        [Log(PostSharp.Patterns.Diagnostics.LogLevel.Debug)]
        public override void OnDataSelectionAfter(string FormUID, DataSelectotEventArgs evargs)
        {
            // Both checks must pass: the data selector must have a form UID set, and the form must
            // be of type 65051.
            if (!string.IsNullOrEmpty(DataSelectorHolder.FormUid) && ConnectionHolder.Application.Forms.Item(FormUID).TypeEx == "65051")
            {
                if (evargs.Type == "DORBEFEN_CreateQCT")
                {
                    QualityControlTestTools.CreateQCTestOrPool(evargs, FormUID, SerialNumberDetailsForm.QualityControlData); 
                }
                // These are separate ifs rather than else-if, so each type is compared on every
                // call.
                if (evargs.Type == "DORBEFEN_OpenQCT")
                {
                    QualityControlTestTools.OpenQCTestOrPool(evargs);
                }
            }
        }
        
        [Log(PostSharp.Patterns.Diagnostics.LogLevel.Debug)]
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // The base class routes events here only when this returns true, so the handlers above
            // apply only to form type 65051.
            return (itemEvent.FormTypeEx == "65051");
        }
    }
}
