/*
 * Handles events for the maintainable item form. The constructor lists the item IDs to validate
 * and prepares two resize helpers: a layout resizer loaded from the form's XML file and a
 * restore-adjust helper. Each resize event passes through the restore helper and then the resizer,
 * unless the helper has set its flag to skip resizing. Before a matrix loads, the handler reads a
 * counter from the form's "Load" user data source. While that counter is positive, the load is
 * cancelled and the counter drops by one.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using CylaLia.ProcessForce.UI.MenuManagement.MD.Masterdata;
using CylaLia.ProcessForce.UI.MenuManagement;
using CylaLia.ProcessForce.TranslationManager;
using CylaLia.ProcessForce.UI.Interface.SAP.ActiveX;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Items;
using CylaLia.ProcessForce.UI.Managers;
using CylaLia.ProcessForce.API.UDEMerger.Core;
using CylaLia.ProcessForce.UI.Events.UDE;
using CylaLia.UI.BrowseEvents;
using CylaLia.ProcessForce.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaintainableItem
{
    // ReSharper disable once CheckNamespace

    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_MainItem")]
    partial class MaintainableItemEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {

        /// <summary>
        /// Initializes a new instance of the <see cref="MaintainableItemEventHandler"/> class.
        /// </summary>
        public MaintainableItemEventHandler()
        {
            //
            //Enter the ID's of the Fields that needs to be  Validated
            //
            ItemsToValidate=new List<string>(1);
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


            // The layout file path is built from the process's current directory, so the
            // application has to start from a folder that contains the UI/Forms tree.
            formresizer = new Core.UI.Tools.FormResizeInfo(Environment.CurrentDirectory + @"\UI/Forms/Custom/PlantMaintenance/MaintainableItem/MaintainableItemForm.xml");
            formRestoreAdjHelper = new FormRestoreAdjustHelper();
        }

        public override void OnFormResizeAfter(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                // When the restore helper sets this flag, the handler skips the whole resize,
                // including the layout step.
                if (formRestoreAdjHelper.DisableEventAfterResize)
                    return;
                var form = this.application.Forms.Item(itemEvent.FormUID);
                // The restore helper gets the event before the layout is applied, and it can
                // change the event through the ref parameter.
                this.formRestoreAdjHelper.OnFormResize(form, ref itemEvent);
                this.formresizer.Resize(ref form);
            }
            catch (Exception) { throw; }
        }


        


        
        public override void OnMatrixLoadBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                Form Form = itemEvent.CurrentForm; 
                DataSources dataSources = Form.DataSources;
                UserDataSources userDataSources = dataSources.UserDataSources;
                UserDataSource uSource = userDataSources.Item("Load");
                try
                {
                    // If the stored value is not numeric, Convert throws, the empty catch swallows
                    // the error, and the load goes ahead.
                    int loadNum = Convert.ToInt32(uSource.ValueEx);
                    if (loadNum > 0)
                    {
                        // Example: with "Load" set to "2", the first two loads are cancelled and
                        // the value becomes "1" and then "0". The third load runs.
                        SetBubbleEvent(false);
                        uSource.ValueEx = (loadNum - 1).ToString();
                    }
                }
                catch
                {

                } 
                finally 
                {
                    // The COM objects are released innermost first, from the data source out to
                    // the form. Because this is in a finally block, they are released even when
                    // parsing fails.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(uSource);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSources);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(Form);
                }
            }
            catch (Exception)
            {

                throw;
            }  
        }

    }


}
