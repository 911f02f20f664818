/*
 * Sets up the resource overhead-costs screen the same way as the item screen. Its layout and menu
 * entry come from LoadForm. InitializeForm freezes the form, reports a failure without rethrowing
 * it, and in its finally block shows and unfreezes the form. GetScalingData names the same three
 * item IDs as the item screen, so both XML layouts need items with those IDs. The nested ID
 * classes are empty.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.MenuManagement;
using CylaLia.ProcessForce.API.Data;
using CylaLia.ProcessForce.API.Data.Objects.Overheads.ORCO;
using CylaLia.ProcessForce.UI.Interfaces;
using CylaLia.ProcessForce.UI.Utility.Enums;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using CylaLia.Core.UI.Resizing;
namespace CylaLia.ProcessForce.UI.Forms.Custom.Costing.ResourceCostingOverheadCosts
{
    /// <summary>
    /// Form type "DORBEFEN_RCTOverCst" is loaded from its XML layout and registered under menu entry
    /// "RCTOvrCst", with the same two licence types listed as the item screen.
    /// </summary>
    [LoadForm("DORBEFEN_RCTOverCst", "UI/Forms/Custom/Costing/ResourceCostingOverheadCosts/DORBEFEN_ResourceCostingOverheadCostsForm.xml", new string[] { "RCTOvrCst" }, RequiredLicenceType.Administrator, RequiredLicenceType.Production)]
    class ResourceCostingOverheadCostsForm : CylaLia.Core.UI.Forms.AbstractFormInitializer
    {
        public ResourceCostingOverheadCostsForm(Application application) : base(application)
        {
        }

        // The outer try has no catch of its own, so the finally block runs whether freezing works
        // or fails.
        public override void InitializeForm(Form form)
        {
            try
            {
                try
                {

                    form.Freeze(true);
                    
                }

                catch (Exception exception)
                {
                    // The error is logged and shown to the user, and initialization then continues
                    // into the finally block.
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(exception.Message, true, exception);
                }

            }
            finally
            {
                // VisibleEx is set before unfreezing, so the form appears and is redrawn once the
                // freeze is released.
                form.VisibleEx = true;
                form.Freeze(false);
            }
        }

        public override List<Control> GetScalingData()
        {
            // "DataMtx" is the only entry with both flags set to true, which separates it from
            // items "1" and "2".
            return new List<Control>
            {
                new Control("1", false),
                new Control("2", false),
                new Control("DataMtx", true, true)
            };
        }

        internal class Controls
        {
            internal class Data
            {
                internal class Columns
                {
                }
            }
        }

        // The DataTables and UserDataSources groupings are empty, so no data source IDs are
        // declared.
        internal class DataSources
        {
            internal class DataTables
            {
                internal class Data
                {
                    internal class Columns
                    {
                    }
                }
            }

            internal class UserDataSources
            {
                internal class Header
                {
                }
            }
        }
    }
}
