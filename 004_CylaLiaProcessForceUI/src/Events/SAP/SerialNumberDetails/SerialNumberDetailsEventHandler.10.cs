/*
 * Adds quality-control and item-revision behaviour to forms of type "65051", the type named in the
 * attribute and the HandleEvent check. Before a form loads, its layout is updated from an XML
 * definition. After it loads, a revision choose-from-list is attached to column "U_Revision" of
 * item "43". Revision choices are filtered by the ItemCode in the "OSRN" data source, and the
 * chosen code and description are written back to the event's row. Data-selection results of two
 * types either create or open a quality-control test or pool.
 */
using System;
using CylaLia.Core.Callbacks;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.API.Documents.SerialNumberDetail.Impl;
using CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest;
using CylaLia.ProcessForce.UI.Forms.SAP.SerialNumberDetails;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.Tools.FormUpdater.Engine;

namespace CylaLia.ProcessForce.UI.Events.SAP.SerialNumberDetails
{
    [EnableEvent("65051")]
    class SerialNumberDetailsEventHandler : ApplicationItemEvent
    {
        public SerialNumberDetailsEventHandler()
        {
        }

        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                FormUpdater.UpdateFormEx(itemEvent.CurrentForm, itemEvent.FormTypeEx, "UI\\Forms\\SAP\\SerialNumberDetails\\DORBEFEN_SerialNumberDetailsForm.xml", "Serial Number Details");
            }
            catch
            {
                throw;
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                ItemRevisionsHelper.AddRevisionCodeCfl(itemEvent.CurrentForm, "43", "U_Revision");
            }
            catch
            {
                throw;
            }
        }

        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var cflEvent = itemEvent.CFL_Event;

                // Only the revision list is filtered; the matrix row itself is not read, and the
                // item code comes from row 0 of "OSRN".
                if (cflEvent.ChooseFromListUID == "CFL_RevisionCode")
                {
                    var form = itemEvent.CurrentForm;
                    var dataSources = form.DataSources;
                    var dBDataSources = dataSources.DBDataSources;
                    var document = dBDataSources.Item("OSRN");
                    try
                    {
                        ItemRevisionsHelper.SetRevisionChooseFromListConditions(form, cflEvent.ChooseFromListUID, document.GetValue("ItemCode", 0));
                    }
                    finally
                    {
                        // The finally block releases these three COM objects even if the helper
                        // throws. The form object is not passed here.
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(document, dBDataSources, dataSources);
                    }
                }
            }
            catch
            {
                throw;
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var cflEvent = itemEvent.CFL_Event;
                // Every condition must hold, so an empty or cancelled selection changes nothing.
                // Only the first selected row (index 0) is used, even when several rows come back.
                if (cflEvent != null && cflEvent.SelectedObjects != null && cflEvent.SelectedObjects.Rows.Count > 0 && cflEvent.ChooseFromListUID == "CFL_RevisionCode")
                {
                    var form = itemEvent.CurrentForm;
                    // itemEvent.Row picks the matrix row that receives "U_Code" into U_Revision
                    // and "U_Description" into U_RevisionDesc.
                    ItemRevisionsHelper.FillRevisionInMatrixRow(form, "43", "U_Revision", "U_RevisionDesc",
                        itemEvent.Row, cflEvent.SelectedObjects.GetValue("U_Code", 0), cflEvent.SelectedObjects.GetValue("U_Description", 0), true);
                }
            }
            catch
            {
                throw;
            }
        }

        public override void OnDataSelectionAfter(string FormUID, DataSelectotEventArgs evargs)
        {
            try
            {
                // The event is acted on only when DataSelectorHolder.FormUid is non-empty and the
                // form with this FormUID has type "65051".
                if (!string.IsNullOrEmpty(DataSelectorHolder.FormUid) && Core.Connection.ConnectionHolder.Application.Forms.Item(FormUID).TypeEx == "65051")
                {

                    // The two type checks compare against distinct strings, so one event runs at
                    // most one action. Any other type is ignored.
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
            catch
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // Only form type "65051" gets true, the same value as the EnableEvent attribute.
                return itemEvent.FormTypeEx == "65051";
            }
            catch
            {
                throw;
            }
        }


    }
}
