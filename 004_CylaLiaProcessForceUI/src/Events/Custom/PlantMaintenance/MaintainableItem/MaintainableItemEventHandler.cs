using System;
using System.Collections.Generic;
using CylaLia.Core.UI.Attributes;
using SAPbouiCOM;
using CylaLia.ProcessForce.Tools;
using CylaLia.ProcessForce.Core;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.UI.Controllers.MaintenanceControllers.MaintenanceController;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaintainableItem
{
    [EnableEvent("DORBEFEN_MainItem")]
    class MaintainableItemEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        public MaintainableItemEventHandler()
        {
            // The list grows past its starting capacity of 1 as the twelve item IDs are added.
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
            // The layout file path is resolved from the current working directory, not from the
            // assembly location.
            formresizer = new FormResizeInfo(Environment.CurrentDirectory + @"\UI/Forms/Custom/PlantMaintenance/MaintainableItem/MaintainableItemForm.xml");
            formRestoreAdjHelper = new FormRestoreAdjustHelper();
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // While the helper flags that the resize it triggered itself is in progress, the
                // event is ignored so the form is not laid out twice.
                if (formRestoreAdjHelper.DisableEventAfterResize)
                    return;
                var form = base.application.Forms.Item(itemEvent.FormUID);
                formRestoreAdjHelper.OnFormResize(form, ref itemEvent);
                formresizer.Resize(ref form);
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                Form oForm = itemEvent.CurrentForm;
                DataSources oDataSources = oForm.DataSources;
                UserDataSources oUserDataSources = oDataSources.UserDataSources;
                UserDataSource oUserDataSource = oUserDataSources.Item("Load");
                // A "Load" value that cannot be converted to an integer is ignored, so the matrix
                // then loads as normal.
                try
                {
                    // A "Load" value above zero means this matrix load is skipped. Each skip
                    // lowers the value by one, so a value of 2 skips the next two loads and then
                    // lets loads run again.
                    int current = Convert.ToInt32(oUserDataSource.ValueEx);
                    if (current > 0)
                    {
                        base.SetBubbleEvent(false); // skip loading data again
                        oUserDataSource.ValueEx = (current - 1).ToString();
                    }
                }
                catch
                {
                    // ignored
                }
                finally
                {
                    // COM wrappers are released innermost first, ending with the form. They are
                    // released in the finally block so they are freed even when the conversion
                    // throws.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(oUserDataSource);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(oUserDataSources);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(oDataSources);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(oForm);

                }
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
