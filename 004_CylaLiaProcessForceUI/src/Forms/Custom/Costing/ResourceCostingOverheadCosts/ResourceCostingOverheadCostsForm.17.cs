/*
 * Prepares the resource costing overhead costs form in the same way as the item costing variant.
 * InitializeForm freezes the form, reports any error through the exception handler without
 * rethrowing, and always shows and unfreezes the form in finally. GetScalingData names the same
 * three controls for resizing, and only the data matrix is flagged true.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Resizing;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Forms.Custom.Costing.ResourceCostingOverheadCosts
{
    [LoadForm("DORBEFEN_RCTOverCst", "UI/Forms/Custom/Costing/ResourceCostingOverheadCosts/DORBEFEN_ResourceCostingOverheadCostsForm.xml", new string[] { "RCTOvrCst" }, RequiredLicenceType.Costing, RequiredLicenceType.Standard)]
    internal class ResourceCostingOverheadCostsForm : AbstractFormInitializer
    {
        public ResourceCostingOverheadCostsForm(SAPbouiCOM.Application application) : base(application)
        {
        }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                // The matching Freeze(false) sits in finally, so an exception here cannot leave
                // the form frozen.
                form.Freeze(true);
            }
            catch (System.Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                // The form is made visible before it is unfrozen, and both steps run whether or
                // not the try block failed.
                form.VisibleEx = true;
                form.Freeze(false);
            }
        }

        // A new list is built on each call. Controls 1 and 2 are passed false, while DataMtx takes
        // true twice.
        public override List<Control> GetScalingData()
        {
            return new List<Control>
            {
                new Control("1", false),
                new Control("2", false),
                new Control("DataMtx", true, true),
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
