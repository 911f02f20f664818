  /*
   * Adapts the serial number details form, type 65051, to add a revision column and quality
   * control actions. Before load, the form is updated from an XML definition. After load, a
   * revision choose-from-list is attached to matrix item 43. The before-CFL handler restricts
   * revisions to the current item, and the after-CFL handler writes the chosen code and
   * description into the row. Data selector results then create or open a quality control test.
   */
  using CylaLia.Core.DI.Database;
using CylaLia.Core.Forms;
using CylaLia.Core.Forms.Data;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Forms.SAP.SerialNumberDetails;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;
using IForm = SAPbouiCOM.IForm;

namespace CylaLia.ProcessForce.UI.Events.SAP.SerialNumberDetails
{
    [EnableEvent("65051")]
    class SerialNumberDetailsEventHandler : ApplicationItemEvent
    {
        [Log]
        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Runs before load, passing the form type, an XML layout path and a form title to the
            // updater.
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
            var cfl = itemEvent.CFL_Event;
            // Any other choose-from-list passes through without added conditions.
            if (cfl.ChooseFromListUID == "CFL_RevisionCode")
            {
                var form = itemEvent.CurrentForm;
                var dsources = form.DataSources;
                var dbsources = dsources.DBDataSources;
                var dbsource = dbsources.Item("OSRN");
                try
                {
                    // The item code comes from row 0 of OSRN, so only revisions of the item on the
                    // current serial number are listed.
                    ItemRevisionsHelper.SetRevisionChooseFromListConditions(form, cfl.ChooseFromListUID, dbsource.GetValue("ItemCode", 0));
                }
                finally
                {
                    // Releases the data source COM objects even if setting the conditions throws;
                    // the form object itself is not released here.
                    Core.DI.Tools.Memory.ReleaseComObject(dbsource, dbsources, dsources);
                }
            }
        }

        [Log]
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var cfl = itemEvent.CFL_Event;
            // A cancelled choice has no selected rows and is skipped; only the first selected row
            // is used.
            if (cfl != null && cfl.SelectedObjects != null && cfl.SelectedObjects.Rows.Count > 0 && cfl.ChooseFromListUID == "CFL_RevisionCode")
            {
                var form = itemEvent.CurrentForm;
                // The target matrix row comes from the event, not from the current selection.
                ItemRevisionsHelper.FillRevisionInMatrixRow(form, "43", "U_Revision", "U_RevisionDesc", itemEvent.Row, cfl.SelectedObjects.GetValue("U_Code", 0), cfl.SelectedObjects.GetValue("U_Description", 0), true);
            }
        }

        [Log]
        public override void OnDataSelectionAfter(string FormUID, DataSelectotEventArgs evargs)
        {
            // Acts only while the data selector holds a form UID and the event's form is of type
            // 65051.
            if (!string.IsNullOrEmpty(DataSelectorHolder.FormUid) && CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(FormUID).TypeEx == "65051")
            {
                if (evargs.Type == "DORBEFEN_CreateQCT")
                {
                    CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest.QualityControlTestTools.CreateQCTestOrPool(evargs, FormUID, CylaLia.ProcessForce.UI.Forms.SAP.SerialNumberDetails.SerialNumberDetailsForm.QualityControlData);
                }
                if (evargs.Type == "DORBEFEN_OpenQCT")
                {
                    CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest.QualityControlTestTools.OpenQCTestOrPool(evargs);
                }
            }
        }

        [Log]
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Accepts only item events of the same form type named in the attribute.
            var result = itemEvent.FormTypeEx == "65051";
            return result;
        }
    }
}
