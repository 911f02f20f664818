/*
 * Extends the form of type "65051" (serial number details). Before load it applies an XML layout,
 * and after load it attaches a revision choose-from-list to column "U_Revision" of matrix "43".
 * When that list opens, its choices are limited to revisions of the item code in the OSRN data
 * source. After a pick, the chosen code and description are written into the matrix row.
 * Data-selector results of two types create or open quality control tests or pools.
 */
using System;
using CylaLia.ProcessForce.Tools.FormUpdater.Engine;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using CylaLia.Core.Connection;
using CylaLia.Core.Helpers;
using CylaLia.Core;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.Drawings.ServiceOrder;
using CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest;
using CylaLia.ProcessForce.UI.Forms.SAP.SerialNumberDetails;
using CylaLia.Core.DI;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.DB;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.Manufacturing.ConfigurationProperties;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.UI.ToolTips;

namespace CylaLia.ProcessForce.UI.Events.SAP.SerialNumberDetails
{
    [EnableEvent("65051")]
    class SerialNumberDetailsEventHandler : ApplicationItemEvent
    {
        public SerialNumberDetailsEventHandler()
        { }
        [Log]
        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            FormUpdater.UpdateFormEx(itemEvent.CurrentForm, itemEvent.FormTypeEx, @"UI\Forms\SAP\SerialNumberDetails\DORBEFEN_SerialNumberDetailsForm.xml", "Serial Number Details");
        }

        [Log]
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Adds the revision list to matrix 43. The two choose-from-list handlers below act
            // only on the list with UID CFL_RevisionCode.
            ItemRevisionsHelper.AddRevisionCodeCfl(itemEvent.CurrentForm, "43", "U_Revision");
        }

        [Log]
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            ChooseFromListEvent chooseFromListEvent = itemEvent.CFL_Event;
            string choseFromListUID = chooseFromListEvent.ChooseFromListUID;

            if (choseFromListUID == "CFL_RevisionCode")
            {
                Form currentForm = itemEvent.CurrentForm;
                DataSources dataSources = currentForm.DataSources;
                DBDataSources dBDataSources = dataSources.DBDataSources;
                // The item code is read at offset 0 of OSRN, so the conditions follow the current
                // serial record's item, not the clicked matrix row.
                DBDataSource serialDataSource = dBDataSources.Item("OSRN");
                try
                {
                    ItemRevisionsHelper.SetRevisionChooseFromListConditions(currentForm, chooseFromListEvent.ChooseFromListUID, serialDataSource.GetValue("ItemCode", 0));
                }
                finally
                {
                    // The finally block frees these COM wrappers even when setting the conditions
                    // throws. The form object itself is not released here.
                    Memory.ReleaseComObject(serialDataSource, dBDataSources, dataSources);
                }
            }
        }

        [Log]
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            ChooseFromListEvent chooseFromListEvent = itemEvent.CFL_Event;
            // A missing event, no selection or zero selected rows leaves the matrix unchanged.
            // Only the first selected row (index 0) is used.
            if (chooseFromListEvent != null && chooseFromListEvent.SelectedObjects != null && chooseFromListEvent.SelectedObjects.Rows.Count > 0)
            {
                string choseFromListUID = chooseFromListEvent.ChooseFromListUID;
                if (choseFromListUID == "CFL_RevisionCode")
                {
                    Form currentForm = itemEvent.CurrentForm;
                    // itemEvent.Row is the matrix row the list was opened from, so the revision
                    // code and description land in that row.
                    ItemRevisionsHelper.FillRevisionInMatrixRow(currentForm, "43", "U_Revision", "U_RevisionDesc", itemEvent.Row, chooseFromListEvent.SelectedObjects.GetValue("U_Code", 0), chooseFromListEvent.SelectedObjects.GetValue("U_Description", 0), true);
                }
            }
        }

        [Log]
        public override void OnDataSelectionAfter(string FormUID, CylaLia.Core.UI.Tools.DataSelector.DataSelectotEventArgs evargs)
        {
            // Both checks must pass: a data selector form UID must be set, and the form named by
            // FormUID must be of type 65051.
            if (!string.IsNullOrEmpty(CylaLia.Core.UI.Tools.DataSelector.DataSelectorHolder.FormUid) && ConnectionHolder.Application.Forms.Item(FormUID).TypeEx == "65051")
            {
                if (evargs.Type == "DORBEFEN_CreateQCT")
                {
                    // Creating passes the form UID and the static
                    // SerialNumberDetailsForm.QualityControlData, while opening needs only the
                    // event arguments.
                    QualityControlTestTools.CreateQCTestOrPool(evargs, FormUID, SerialNumberDetailsForm.QualityControlData);
                }
                if (evargs.Type == "DORBEFEN_OpenQCT")
                {
                    QualityControlTestTools.OpenQCTestOrPool(evargs);
                }
            }
        }

        [Log]
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Returns true only for form type 65051, the same value given in the EnableEvent
            // attribute.
            return (itemEvent.FormTypeEx == "65051");
        }
    }
}
