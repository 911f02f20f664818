/*
 * Provides the SAP Business One UI form initializer for the form registered by the attribute
 * below, and includes a helper that checks whether an item with a given unique ID exists on a
 * form. The constructor passes the application object to the base class, and InitializeForm makes
 * no changes to the form it receives.
 */
using SAPbouiCOM;

using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Controls.Exceptions;
using CylaLia.Core.UI.Controls.FormSettings;
using CylaLia.Core;
using CylaLia.Core.UI.Controls;
using UI = CylaLia.Core.UI;
using CylaLia.Core.Loggers;
using CylaLia.Core.DI;
using CylaLia.Core.Messaging;
using CylaLia.Core.UI.Data.Helpers;
using CylaLia.Core.UI.Favorites;
using CylaLia.Core.UI.Forms.QueryManagers;
using CylaLia.Core.UI.Helpers;

using CylaLia.ProcessForce;
using CylaLia.ProcessForce.Forms;
using CylaLia.ProcessForce.API;
using CylaLia.Core.UI.Forms.ItemSetting;
using SboDateTime = CylaLia.Core.UI.Controls.Dates.SboDateTime;
using CylaLia.Core.UI.Forms.ItemSetting.ChoosFromList;
using CylaLia.Core.UI.Forms.QueryManagers.RecordsSetQueryManagement;
using CylaLia.ProcessForce.API.Timers;
using CylaLia.ProcessForce.API.Exceptions;
using CylaLia.ProcessForce.UI.Forms.Interface.CapacityPlanning;
using CylaLia.ProcessForce.UI.Forms.Interface.Scheduling.ResourceManagement;
using CylaLia.ProcessForce.UI.Forms.Interface.Scheduling.WorkOrderOperationsManagement;
using CylaLia.Core.UI.Forms.ItemCopy;
using CylaLia.ProcessForce.UI.Forms;
using CylaLia.ProcessForce.UI.Forms.Custom.InitialData;
using System.Windows.Forms;
using Process = CylaLia.Core.Process;
using Reports = CylaLia.ProcessForce.Models.StaticResources.Reports;

namespace CylaLia.ProcessForce.UI.Forms.Custom.InitialDataCreator
{
    /// <summary>
    /// Registers this form with its layout file and the "DORBEFEN_15" identifier; whether it can be
    /// opened depends on the InitialData and ProcessForce licence types listed here.
    /// </summary>
    [LoadForm("UI/Forms/Custom/InitialDataCreator/DORBEFEN_InitialDataCreatorForm.xml", new string[] { "DORBEFEN_15" }, RequiredLicenceType.InitialData, RequiredLicenceType.ProcessForce)]
    class InitialDataCreatorForm : AbstractFormInitializer
    {
        // Keeps no state of its own; the application object is handed straight to the base
        // initializer.
        public InitialDataCreatorForm(SAPbouiCOM.Application application) : base(application)
        {

        }
        // The body is empty, so the form keeps exactly the items defined in its layout file.
        public override void InitializeForm(SAPbouiCOM.Form form)
        {


        }


        // Walks form.Items in order and compares each UniqueID to uniqueId with ordinal,
        // case-sensitive string equality; for example, items "1" and "2" with uniqueId "2" give
        // true on the second pass.
        private bool IsObjectAlive(SAPbouiCOM.Form form, string uniqueId)
        {
            // Starting at false makes a form with no items, or with no matching item, return
            // false.
            bool isObjectAlive = false;
            foreach (SAPbouiCOM.Item item in form.Items)
            {
                if (item.UniqueID == uniqueId)
                {
                    isObjectAlive = true;
                    // Stopping at the first match means duplicate IDs do not change the result.
                    break;
                }
            }
            return isObjectAlive;
        }


    }
}
