/*
 * Sets up the resource overhead-costs form, which is loaded from the XML layout and the single
 * string ID given in its LoadForm attribute. When the form opens, InitializeForm freezes it, and
 * any exception is registered and displayed. The finally block always sets VisibleEx and calls
 * Freeze(false), so the form still appears after a failed freeze. GetScalingData returns the
 * control list the resizing framework uses: entries for "1", "2" and the "DataMtx" matrix. The
 * nested Controls and DataSources classes are empty.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Resizing;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Logging;

namespace CylaLia.ProcessForce.UI.Forms.Custom.Costing.ResourceCostingOverheadCosts
{
    /// <summary>
    /// Two RequiredLicenceType values are listed alongside the layout path and the "RCTOvrCst" ID.
    /// </summary>
    [LoadForm("UI/Forms/Custom/Costing/ResourceCostingOverheadCosts/DORBEFEN_ResourceCostingOverheadCostsForm.xml",
    new String[] { "RCTOvrCst" }, RequiredLicenceType.Professional, RequiredLicenceType.Standard)]
    class ResourceCostingOverheadCostsForm : AbstractFormInitializer
    {
        public ResourceCostingOverheadCostsForm(SAPbouiCOM.Application application) : base(application)
        {
        }

        /// <summary>
        /// Initializes the form.
        /// </summary>
        /// <param name="form">Current form.</param>
        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                form.Freeze(true);
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                // The form is shown before it is unfrozen, and both calls run even if the try
                // block threw.
                form.VisibleEx = true;
                form.Freeze(false);
            }
        }

        public override List<Control> GetScalingData()
        {
            // The capacity argument is 1, but List grows as needed, so all three entries are
            // stored.
            List<Control> result = new List<Control>(1) { new Control("1", false), new Control("2", false),
                new Control("DataMtx", true, true)
            };

            return result;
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
