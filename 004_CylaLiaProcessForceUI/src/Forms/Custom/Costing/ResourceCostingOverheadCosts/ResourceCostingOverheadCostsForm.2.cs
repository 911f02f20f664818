/*
 * Sets up the resource costing overhead costs form on load and supplies its resizing data,
 * mirroring the item variant. InitializeForm freezes the form, sends any exception to the
 * exception handler, and in its finally block shows the form and lifts the freeze. It loads no
 * document and sets up no user fields. GetScalingData lists the three items the resizing code
 * works on.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Resizing;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Forms.Custom.Costing.ResourceCostingOverheadCosts
{
    /// <summary>
    /// Registers form type DORBEFEN_RCTOverCst with its layout file and business object RCTOvrCst;
    /// loading requires both the Core_v2 and Costing_Module licences.
    /// </summary>
    [LogAspect]
    [LoadForm("DORBEFEN_RCTOverCst", @"UI/Forms/Custom/Costing/ResourceCostingOverheadCosts/DORBEFEN_ResourceCostingOverheadCostsForm.xml", new[]
    {
        "RCTOvrCst"
    }, RequiredLicenceType.Core_v2, RequiredLicenceType.Costing_Module)]
    internal class ResourceCostingOverheadCostsForm : AbstractFormInitializer
    {
        public ResourceCostingOverheadCostsForm(Application application)
            : base(application)
        {
        }

        // The finally block always unfreezes and shows the form, so a failure never leaves it
        // hidden or frozen.
        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);
            }
            catch (Exception exceptionMessage)
            {
                // The error is registered and displayed, and initialization simply ends without a
                // rethrow.
                ExceptionHandler.RegisterErrorAndDisplay(exceptionMessage.Message, true, exceptionMessage);
            }
            finally
            {
                form.VisibleEx = true;
                form.Freeze(false);
            }
        }

        // Returns items "1" and "2" with one false flag each, and the matrix "DataMtx" with two
        // true flags. Each call builds a new list.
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

        // These nested classes hold no members and only group names for controls and data sources.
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
