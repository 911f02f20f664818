/*
 * Handles item events for the DORBEFEN_MainItem form. The constructor lists the item UIDs to
 * validate and builds a resize layout from the form's XML definition plus a restore-adjust helper.
 * After a resize, the helper adjusts the form before the resizer lays it out. Before a matrix
 * load, a counter in the form's "Load" user data source decides whether the load is suppressed.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Database.ApplicationSystemObjects;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.ProcessForce.API;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.XmlSerializer;
using CylaLia.ProcessForce.Database;
using SAPbouiCOM;
using CylaLia.ProcessForce.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaintainableItem
{
    /// <summary>
    /// Handles item events only for the "DORBEFEN_MainItem" form.
    /// </summary>
    [EnableEvent("DORBEFEN_MainItem")]
    class MaintainableItemEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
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
            // The XML path is built from the process working directory at construction time, so
            // the layout depends on where the add-on was started.
            formresizer = new CylaLia.Core.UI.Tools.FormResizeInfo(Environment.CurrentDirectory + @"\UI/Forms/Custom/PlantMaintenance/MaintainableItem/MaintainableItemForm.xml");
            formRestoreAdjHelper = new CylaLia.ProcessForce.Tools.FormRestoreAdjustHelper();
        }


        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // While the helper reports this flag, neither the helper nor the resizer runs.
                if (formRestoreAdjHelper.DisableEventAfterResize)
                    return;
                var form = application.Forms.Item(itemEvent.FormUID);
                // The helper receives the event by reference before the resizer runs.
                formRestoreAdjHelper.OnFormResize(form, ref itemEvent);
                formresizer.Resize(ref form);
            }
            catch
            {
                throw;
            }
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                SAPbouiCOM.Form MaintainableItemForm = itemEvent.CurrentForm;
                SAPbouiCOM.DataSources dataSource = MaintainableItemForm.DataSources;
                SAPbouiCOM.UserDataSources userDataSources = dataSource.UserDataSources;
                SAPbouiCOM.UserDataSource Load = userDataSources.Item("Load");
                try
                {
                    // A non-numeric value makes this conversion throw; the empty catch swallows it
                    // and the load continues.
                    int loadCount = Convert.ToInt32(Load.ValueEx);
                    // With "2", this load is suppressed and the value becomes "1", then "0". The
                    // third load proceeds.
                    if (loadCount > 0)
                    {
                        // Marks the event as not bubbling, which stops this matrix load.
                        SetBubbleEvent(false);
                        Load.ValueEx = (loadCount - 1).ToString();
                    }
                }
                catch
                {
                }
                finally
                {
                    // These release calls also run when reading the counter failed. They release
                    // the objects in reverse order of acquisition.
                    Memory.ReleaseComObject(Load);
                    Memory.ReleaseComObject(userDataSources);
                    Memory.ReleaseComObject(dataSource);
                    Memory.ReleaseComObject(MaintainableItemForm);
                }
            }
            catch
            {
                throw;
            }
        }
    }
}
