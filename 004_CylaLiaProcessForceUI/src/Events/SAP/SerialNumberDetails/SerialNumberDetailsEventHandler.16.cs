/*
 * Customizes the SAP form of type "65051". Before load it merges an XML layout into the form;
 * after load it adds a revision-code choose-from-list for column "U_Revision" of item "43". When
 * that list opens, its conditions come from the ItemCode in the OSRN data source. When a value is
 * picked, it fills the revision columns of the event's row. Data-selector results of two types
 * create or open a quality-control test or pool, and HandleEvent answers true only for form type
 * "65051".
 */
using System;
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
        public SerialNumberDetailsEventHandler() : base()
        {
        }
        public override void OnFormLoadBefore(String FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                FormUpdater.UpdateFormEx(itemEvent.CurrentForm, itemEvent.FormTypeEx, "UI\\Forms\\SAP\\SerialNumberDetails\\DORBEFEN_SerialNumberDetailsForm.xml", "Serial Number Details");
            }
            catch (Exception)
            {
                throw;
            }
        }
        public override void OnFormLoadAfter(String FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Sets up the revision choose-from-list on item "43"; the handlers below recognise
                // their list only by the UID "CFL_RevisionCode".
                ItemRevisionsHelper.AddRevisionCodeCfl(itemEvent.CurrentForm, "43", "U_Revision");
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var cflEvent = itemEvent.CFL_Event;
                var cflUid = cflEvent.ChooseFromListUID;

                // Any other choose-from-list on the form passes through with no change.
                if (cflUid == "CFL_RevisionCode")
                {
                    var form = itemEvent.CurrentForm;

                    var dataSources = form.DataSources;
                    var datasource = dataSources.DBDataSources;
                    var header = datasource.Item("OSRN");

                    try
                    {
                        // The conditions are built from ItemCode in row 0 of OSRN, so they follow
                        // whatever item the form currently holds.
                        ItemRevisionsHelper.SetRevisionChooseFromListConditions(form,
                                                                                cflEvent.ChooseFromListUID,
                                                                                header.GetValue("ItemCode", 0));
                    }
                    finally
                    {
                        // Runs in finally so the COM wrappers are released even if setting the
                        // conditions throws; the form object itself is not released here.
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(header, datasource, dataSources);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnChooseFromListAfter(String FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var cflEvent = itemEvent.CFL_Event;

                // A cancelled list or an empty selection returns early, leaving the row unchanged.
                if (cflEvent == null || cflEvent.SelectedObjects == null || cflEvent.SelectedObjects.Rows.Count <= 0)
                    return;

                var cflUid = cflEvent.ChooseFromListUID;

                if (cflUid == "CFL_RevisionCode")
                {
                    var form = itemEvent.CurrentForm;

                    // Only the first selected record (index 0) is used, so with a multi-selection
                    // every record after the first is ignored.
                    ItemRevisionsHelper.FillRevisionInMatrixRow(
                        form,
                        "43",
                        "U_Revision",
                        "U_RevisionDesc",
                        itemEvent.Row,
                        cflEvent.SelectedObjects.GetValue("U_Code", 0),
                        cflEvent.SelectedObjects.GetValue("U_Description", 0),
                        true);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnDataSelectionAfter(String FormUID, DataSelectotEventArgs evargs)
        {
            try
            {
                // Acts only while DataSelectorHolder holds a form UID, and then only if the form
                // found by FormUID is of type "65051".
                if (!String.IsNullOrEmpty(DataSelectorHolder.FormUid))
                {
                    if (CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(FormUID).TypeEx == "65051")
                    {
                        // The two type checks are independent; a type matching neither does
                        // nothing.
                        if (evargs.Type == "DORBEFEN_CreateQCT")
                            QualityControlTestTools.CreateQCTestOrPool(evargs, FormUID, SerialNumberDetailsForm.QualityControlData);

                        if (evargs.Type == "DORBEFEN_OpenQCT")
                            QualityControlTestTools.OpenQCTestOrPool(evargs);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                return itemEvent.FormTypeEx == "65051";
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
