/*
 * Prepares the resource costing overhead costs form and returns the control entries used for its
 * scaling. InitializeForm freezes the form, then in finally makes it visible and unfreezes it, so
 * a failure in Freeze still leaves the form shown. That failure is reported through
 * ExceptionHandler and not rethrown. GetScalingData returns three entries, for ids 1, 2 and
 * DataMtx.
 */
using System;
namespace CylaLia.ProcessForce.UI.Forms.Custom.Costing.ResourceCostingOverheadCosts
{
    using System.Collections.Generic;
    using CylaLia.Core.Exceptions;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Forms;
    using CylaLia.Core.UI.Resizing;
    using CylaLia.Core.Helpers.Messages;
    using SAPbouiCOM;
    using PostSharp.Patterns.Diagnostics;
    using PostSharp.Aspects;

    
    /// <summary>
    /// The attribute names the form id, the XML layout path, one object type and two licence types.
    /// </summary>
    [LoadForm("DORBEFEN_RCTOverCst", "UI/Forms/Custom/Costing/ResourceCostingOverheadCosts/DORBEFEN_ResourceCostingOverheadCostsForm.xml", new[] { "RCTOvrCst" }, RequiredLicenceType.Costing, RequiredLicenceType.History)]
    internal class ResourceCostingOverheadCostsForm : AbstractFormInitializer
    {
        public ResourceCostingOverheadCostsForm(SAPbouiCOM.Application application) : base(application)
        {
        }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {                
                form.Freeze(true);
            }
            catch (Exception ex)
            {
                // Reporting instead of rethrowing lets InitializeForm return normally to its
                // caller.
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, isForeignLanguage: true, ex: ex);
            }

            finally
            {
                form.VisibleEx = true;
                
                form.Freeze(false);
                
            }
        }

        public override List<Control> GetScalingData()
        {
            // Each call builds a new list, so changes a caller makes do not carry over. DataMtx is
            // the only entry passed a second true argument.
            List<Control> controls = new List<Control>(1)
            {
                new Control("1", false),
                new Control("2", false),
                new Control("DataMtx", true, true)
            };

            return controls;

        }

        internal new class Controls
        {
            internal class Data
            {
            internal class Columns
                {
                }
            }
        }

        internal new class DataSources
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
