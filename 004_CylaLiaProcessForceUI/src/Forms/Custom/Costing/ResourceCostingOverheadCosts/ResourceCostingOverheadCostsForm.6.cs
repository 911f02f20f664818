/*
 * Opens the resource costing overhead costs screen and supplies its resizing data, in the same
 * shape as the item costing overhead screen. InitializeForm freezes the form inside a try block
 * and reports any exception through ExceptionHandler without rethrowing it. Its finally block
 * always makes the form visible and then unfreezes it. GetScalingData returns three controls: "1"
 * and "2" with a single false flag each, and "DataMtx" with two true flags. The nested Controls
 * and DataSources classes carry nothing beyond empty constructors.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Resizing;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Forms.Custom.Costing.ResourceCostingOverheadCosts
{
    /// <summary>
    /// Registers this screen under form type "DORBEFEN_RCTOverCst", built from the given XML layout
    /// and tied to "RCTOvrCst", available with a Standard or Basic licence.
    /// </summary>
    [LoadForm("DORBEFEN_RCTOverCst", "UI/Forms/Custom/Costing/ResourceCostingOverheadCosts/DORBEFEN_ResourceCostingOverheadCostsForm.xml", new string[] { "RCTOvrCst" }, RequiredLicenceType.Standard, RequiredLicenceType.Basic)]
    class ResourceCostingOverheadCostsForm : AbstractFormInitializer
    {
        public ResourceCostingOverheadCostsForm(SAPbouiCOM.Application application) : base(application)
        {
        }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                // Freezing is the whole of the setup here, and a failure in it is still followed
                // by the finally block.
                form.Freeze(true);
            }
            catch (System.Exception e)
            {
                ExceptionHandler.RegisterErrorAndDisplay(e.Message, doCatch: true, ex: e);
            }
            finally
            {
                // Setting VisibleEx before Freeze(false) means the form is unfrozen only after it
                // is shown, on both the success and error paths.
                form.VisibleEx = true;
                form.Freeze(false);
            }
        }

        public override List<Control> GetScalingData()
        {
            // Each call allocates a new list, so changes made by the resizing code to one result
            // never carry into the next.
            return new List<Control>()
                        {
                            new Control("1", false),
                            new Control("2", false),
                            new Control("DataMtx", true, true)
                        };
        }

        internal class Controls
        {
            public Controls() { }
            internal class Data
            {
                public Data() { }
                internal class Columns
                {
                    public Columns() { }
                }
            }
        }
        internal class DataSources
        {
            public DataSources() { }
            internal class DataTables
            {
                public DataTables() { }
                internal class Data
                {
                    public Data() { }
                    internal class Columns
                    {
                        public Columns() { }
                    }
                }
            }
            internal class UserDataSources
            {
                public UserDataSources() { }
                internal class Header
                {
                    public Header() { }
                }
            }
        }
    }
}
