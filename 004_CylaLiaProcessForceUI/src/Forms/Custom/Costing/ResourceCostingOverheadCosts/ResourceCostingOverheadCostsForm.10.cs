/*
 * Sets up the resource costing overhead costs form and supplies its scaling layout. On
 * initialization the form is frozen, and a finally block then makes it visible and unfreezes it,
 * so the form appears even if freezing throws; any exception is shown to the user instead of
 * passed on. GetScalingData gives the resizing code three controls with their flags. The nested
 * classes have no members.
 */
using CylaLia.Core.Attributes;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Resizing;
using PostSharp.Patterns.Diagnostics;
using PostSharp.Patterns.Contracts;
using SAPbouiCOM;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Forms.Custom.Costing.ResourceCostingOverheadCosts
{
    /// <summary>
    /// Ties form type DORBEFEN_RCTOverCst to its XML layout and the RCTOvrCst entry, and sets the
    /// licences the form requires.
    /// </summary>
    [LoadForm("DORBEFEN_RCTOverCst", "UI/Forms/Custom/Costing/ResourceCostingOverheadCosts/DORBEFEN_ResourceCostingOverheadCostsForm.xml", new string[] { "RCTOvrCst" }, RequiredLicenceType.Costing, RequiredLicenceType.Basic)]
    class ResourceCostingOverheadCostsForm : AbstractFormInitializer
    {
        public ResourceCostingOverheadCostsForm(Application application)
            : base(application) { }

        // The Log aspect from PostSharp wraps this method with call logging.
        [Log]
        public override void InitializeForm(Form form)
        {
            try
            {
                // Freezing is all the try block does; there is nothing else to set up.
                form.Freeze(true);
            }
            catch (Exception exc)
            {
                // Reporting here stops the exception from reaching the caller, and the finally
                // block still runs.
                ExceptionHandler.RegisterErrorAndDisplay(exc.Message, true, exc);
            }
            finally
            {
                // Showing the form comes before unfreezing, and both steps sit in finally, so they
                // run whether or not the try block succeeded.
                form.VisibleEx = true;
                form.Freeze(false);
            }
        }

        [Log]
        public override List<CylaLia.Core.UI.Resizing.Control> GetScalingData()
        {
            // Each call returns a fresh list. Controls "1" and "2" carry a single false flag,
            // while DataMtx carries two true flags, which sets it apart from the other two
            // entries.
            return new List<CylaLia.Core.UI.Resizing.Control>() 
            {
                new CylaLia.Core.UI.Resizing.Control("1",false),
                new CylaLia.Core.UI.Resizing.Control("2",false),
				new CylaLia.Core.UI.Resizing.Control("DataMtx",true,true)
			};
        }

        internal class DataSources
        {
            internal class UserDataSources
            {
                internal class Header { };
            }

            internal class DataTables
            {
                internal class Data
                {
                    internal class Columns { };
                };
            }
        }

        internal class Controls
        {
            internal class Data
            {
                internal class Columns { };
            };
        }
    }
}
