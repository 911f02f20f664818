/*
 * Customizes the form of type "65051", titled "Serial Number Details". Before load it applies an
 * XML layout, and after load it attaches a revision-code choose-from-list to column "U_Revision"
 * of matrix item "43". Before that list opens, it passes the ItemCode from data source OSRN to the
 * revision helper for filtering. After a pick, it writes the chosen code and description into the
 * event's matrix row. Data-selector results create or open quality-control tests.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.Tools.FormUpdater.Engine;
using CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;
using System;
using CylaLia.ProcessForce.UI.Forms.SAP.SerialNumberDetails;

namespace CylaLia.ProcessForce.UI.Events.SAP.SerialNumberDetails
{
    [EnableEvent("65051")]
    class SerialNumberDetailsEventHandler : ApplicationItemEvent
    {
        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Runs in the before-load phase so the XML layout is applied while the form is being
            // created.
            FormUpdater.UpdateFormEx(itemEvent.CurrentForm, itemEvent.FormTypeEx, @"UI\Forms\SAP\SerialNumberDetails\DORBEFEN_SerialNumberDetailsForm.xml", "Serial Number Details");
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Item "43" and column "U_Revision" must match the names used in
            // OnChooseFromListAfter.
            ItemRevisionsHelper.AddRevisionCodeCfl(itemEvent.CurrentForm, "43", "U_Revision");
        }

        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var cflEvent = itemEvent.CFL_Event;
            if (cflEvent.ChooseFromListUID == "CFL_RevisionCode")
            {
                var mainForm = itemEvent.CurrentForm;
                var ds = mainForm.DataSources;
                var dbDataSources = ds.DBDataSources;
                // Row 0 of OSRN holds the ItemCode that is passed for filtering revisions.
                var dbds = dbDataSources.Item("OSRN");
                try
                {
                    ItemRevisionsHelper.SetRevisionChooseFromListConditions(mainForm, cflEvent.ChooseFromListUID, dbds.GetValue("ItemCode", 0));
                }
                finally
                {
                    // The finally block releases the COM wrappers even when setting the conditions
                    // throws. mainForm is not in this list.
                    Memory.ReleaseComObject(new object[] { dbds, dbDataSources, ds });
                }
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var cflEvent = itemEvent.CFL_Event;
            // Cancelled or empty selections are skipped, and only the first selected row (index 0)
            // is read.
            if (cflEvent != null && cflEvent.SelectedObjects != null && cflEvent.SelectedObjects.Rows.Count > 0)
            {
                if (cflEvent.ChooseFromListUID == "CFL_RevisionCode")
                {
                    var mainForm = itemEvent.CurrentForm;
                    ItemRevisionsHelper.FillRevisionInMatrixRow(mainForm, "43", "U_Revision", "U_RevisionDesc", itemEvent.Row, cflEvent.SelectedObjects.GetValue("U_Code", 0), cflEvent.SelectedObjects.GetValue("U_Description", 0), true);
                }
            }
        }

        public override void OnDataSelectionAfter(string FormUID, DataSelectotEventArgs evargs)
        {
            // Acts only when a data selector is active and the raising form is of type "65051".
            if (!string.IsNullOrEmpty(DataSelectorHolder.FormUid) && ConnectionHolder.Application.Forms.Item(FormUID).TypeEx == "65051")
            {
                // The two Type checks are independent, so each selector result triggers at most
                // its own action.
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
            // Limits this handler to item events of form type "65051", the same string as the
            // attribute.
            return itemEvent.FormTypeEx == "65051";
        }

    }
}
