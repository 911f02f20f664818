/*
 * Handles events for the maintainable item form: the constructor fills the list of control IDs,
 * builds a resizer from a form XML layout and a restore-adjust helper; resize events run that
 * helper and then the resizer; matrix loads are cancelled while a "Load" counter kept in the
 * form's user data sources is above zero.
 */
using System;
using CylaLia.Core.DI.Data;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.GUI;
using CylaLia.Core.UI.Interfaces;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.BusinessLogic.PlantMaintenance;
using CylaLia.ProcessForce.DI.Modules.PlantMaintenance;
using CylaLia.ProcessForce.DI.Modules.PlantMaintenance.Machine;
using CylaLia.ProcessForce.DI.Modules.PlantMaintenance.Maintainable;
using CylaLia.ProcessForce.DI.Modules.Resources;
using CylaLia.ProcessForce.DI.PlanTechnology;
using CylaLia.ProcessForce.UI.Queries;
using CylaLia.ProcessForce.UI.Queries.ProductionOrder;
using CylaLia.ProcessForce.UI.Queries.ProductionOrder.Settings;
using CylaLia.ProcessForce.Base;
using CylaLia.Core.UI.Events.PFHelperEvents;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaintainableItem
{
    [EnableEvent("DORBEFEN_MainItem")]
    partial class MaintainableItemEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        public MaintainableItemEventHandler()
        {
            // The list starts with capacity 1 and grows as the twelve IDs below are added.
            ItemsToValidate = new System.Collections.Generic.List<string>(1);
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

            // The layout path is built from the process's current directory, so the XML is found
            // only when that directory holds the UI/Forms tree.
            formresizer = new FormResizeInfo(System.Environment.CurrentDirectory + "\\UI/Forms/Custom/PlantMaintenance/MaintainableItem/MaintainableItemForm.xml");
            formRestoreAdjHelper = new Tools.FormRestoreAdjustHelper();
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // When the helper reports the resize as one to ignore, neither the helper nor the
                // resizer runs.
                if (this.formRestoreAdjHelper.DisableEventAfterResize)
                    return;
                SAPbouiCOM.Form oform = application.Forms.Item(itemEvent.FormUID);
                // The helper sees the event before the resizer applies the XML layout to the form.
                this.formRestoreAdjHelper.OnFormResize(oform, ref itemEvent);
                formresizer.Resize(ref oform);
            }
            catch { throw; }
            finally
            {
            }
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                SAPbouiCOM.Form oform = itemEvent.CurrentForm;
                SAPbouiCOM.DataSources dataSources = oform.DataSources;
                SAPbouiCOM.UserDataSources userDataSources = dataSources.UserDataSources;
                SAPbouiCOM.UserDataSource loadCounter = userDataSources.Item("Load");
                try
                {
                    // A value that cannot be converted to an integer throws, the empty catch
                    // swallows it, and the load goes ahead unchanged.
                    int remainingLoads = Convert.ToInt32(loadCounter.ValueEx);
                    if (remainingLoads > 0)
                    {
                        // With the counter at "2", this load is cancelled and the counter becomes
                        // "1"; the next is cancelled and it becomes "0"; the third load proceeds.
                        SetBubbleEvent(false);
                        loadCounter.ValueEx = (remainingLoads - 1).ToString();
                    }
                }
                catch
                {
                }
                finally
                {
                    // The COM wrappers are released in the reverse order of acquisition, even when
                    // reading or writing the counter failed.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(loadCounter);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSources);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(oform);
                }
            }
            catch { throw; }
            finally
            {
            }
        }
    }
}
