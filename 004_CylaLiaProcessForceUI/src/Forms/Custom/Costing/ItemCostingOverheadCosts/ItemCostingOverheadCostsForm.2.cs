/*
 * Sets up the item costing overhead costs form on load and tells the resizing code which items to
 * scale. InitializeForm only freezes the form, with no data or user-field setup. It reports any
 * failure through the exception handler and then always makes the form visible and unfreezes it.
 * GetScalingData supplies the item list used when resizing. The nested classes add no members.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Resizing;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Forms.Custom.Costing.ItemCostingOverheadCosts
{
    /// <summary>
    /// Registers form type DORBEFEN_ITCOverCst with its layout file and business object ITCOvrCst;
    /// loading requires both the Core_v2 and Costing_Module licences.
    /// </summary>
    [LogAspect]
    [LoadForm("DORBEFEN_ITCOverCst", @"UI/Forms/Custom/Costing/ItemCostingOverheadCosts/DORBEFEN_ItemCostingOverheadCostsForm.xml", new[]
    {
        "ITCOvrCst"
    }, RequiredLicenceType.Core_v2, RequiredLicenceType.Costing_Module)]
    internal class ItemCostingOverheadCostsForm : AbstractFormInitializer
    {
        public ItemCostingOverheadCostsForm(Application application)
            : base(application)
        {
        }

        // Freeze(false) in the finally block balances this freeze. It runs even if the freeze call
        // itself throws.
        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);
            }
            catch (Exception exceptionMessage)
            {
                ExceptionHandler.RegisterErrorAndDisplay(exceptionMessage.Message, true, exceptionMessage);
            }
            finally
            {
                // Showing the form here means it appears even after an error has been reported.
                form.VisibleEx = true;
                form.Freeze(false);
            }
        }

        // Builds a new list on each call with three entries. Items "1" and "2" get a single false
        // flag, and the matrix "DataMtx" gets two true flags.
        public override List<Control> GetScalingData()
        {
            List<Control> controls = new List<Control>(1)
            {
                new Control("1", false),
                new Control("2", false),
                new Control("DataMtx", true, true)
            };
            return controls;
        }

        // These empty nested classes serve only as a naming hierarchy for controls and data
        // sources.
        internal class Controls
        {
            internal class Data
            {
                internal class Columns
                {
                }
            }
        }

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
