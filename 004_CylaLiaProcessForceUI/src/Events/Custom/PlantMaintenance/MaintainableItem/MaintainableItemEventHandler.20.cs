/*
 * Handles item events for the form named in the EnableEvent attribute. The constructor registers
 * the item UIDs to validate and prepares the resize layout and restore helper. Resizes pass
 * through the restore helper before the layout is applied. Before a matrix loads, a counter in the
 * form's "Load" user data source cancels that many loads.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.Tools;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using CylaLia.Core.DI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaintainableItem
{
    [EnableEvent("DORBEFEN_MainItem")]
    class MaintainableItemEventHandler : ApplicationItemEvent
    {
        public MaintainableItemEventHandler()
        {
            ItemsToValidate = new List<string>(1);
            ItemsToValidate.Add("MiCodeTbx");
            ItemsToValidate.Add("PMiCodeTbx");
            ItemsToValidate.Add("RscCodeTbx");
            ItemsToValidate.Add("ItmCodeTbx");
            ItemsToValidate.Add("FixANoTbx");
            ItemsToValidate.Add("DORBEFEN_MIT1");
            ItemsToValidate.Add("DORBEFEN_MIT3");
            ItemsToValidate.Add("DORBEFEN_MIT2");
            ItemsToValidate.Add("DORBEFEN_MIT4");
            ItemsToValidate.Add("DORBEFEN_MIT5");
            ItemsToValidate.Add("DORBEFEN_MIT6");
            ItemsToValidate.Add("DORBEFEN_MIT7");
            // The layout file is found from the process's current working directory, so it must be
            // started from the folder holding UI.
            formresizer = new FormResizeInfo(System.Environment.CurrentDirectory + "\\UI/Forms/Custom/PlantMaintenance/MaintainableItem/MaintainableItemForm.xml");
            formRestoreAdjHelper = new FormRestoreAdjustHelper();
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // While the helper reports resizing as disabled, both the helper and the layout resize
            // are skipped.
            if (formRestoreAdjHelper.DisableEventAfterResize)
            {
                return;
            }
            Form oForm = application.Forms.Item(itemEvent.FormUID);
            formRestoreAdjHelper.OnFormResize(oForm, ref itemEvent);
            formresizer.Resize(ref oForm);
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form oForm = itemEvent.CurrentForm;
            DataSource dataSources = oForm.DataSources;
            UserDataSources userDataSources = dataSources.UserDataSources;
            UserDataSource load = userDataSources.Item("Load");
            try
            {
                // A non-numeric or empty value throws here; the empty catch then lets the load go
                // ahead unchanged.
                int Loads = Convert.ToInt32(load.ValueEx);
                // Example: "2" cancels this load and stores "1", the next load stores "0", and the
                // third proceeds.
                if (Loads > 0)
                {
                    this.SetBubbleEvent(false);
                    load.ValueEx = (Loads - 1).ToString();
                }
            }
            catch
            {
            }
            finally
            {
                // These releases sit in finally so the COM objects are freed even when parsing
                // fails.
                Memory.ReleaseComObject(load);
                Memory.ReleaseComObject(userDataSources);
                Memory.ReleaseComObject(dataSources);
                Memory.ReleaseComObject(oForm);
            }
        }
    }

}
