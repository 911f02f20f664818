/*
 * Sets up the resource costing overhead costs form. InitializeForm freezes the form and nothing
 * more, then its finally block shows and unfreezes it. GetScalingData lists three controls for the
 * resizing support. The nested classes hold only empty constructors and further nested classes,
 * grouping controls, data tables and user data sources by name.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Resizing;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Forms.Custom.Costing.ResourceCostingOverheadCosts
{
    using SAPbouiCOM;

    /// <summary>
    /// Registers form type "DORBEFEN_RCTOverCst" with its layout file and the "RCTOvrCst" key,
    /// available under the Base or Professional licence types.
    /// </summary>
    [LoadForm("DORBEFEN_RCTOverCst", "UI/Forms/Custom/Costing/ResourceCostingOverheadCosts/DORBEFEN_ResourceCostingOverheadCostsForm.xml", new string[] { "RCTOvrCst" }, CylaLia.Core.Authorization.RequiredLicenceType.Base, CylaLia.Core.Authorization.RequiredLicenceType.Professional)]
    internal class ResourceCostingOverheadCostsForm : AbstractFormInitializer
    {
        public ResourceCostingOverheadCostsForm(Application application)
            : base(application)
        {
        }

        // No setup happens between the two Freeze calls, so only the first Freeze can throw here.
        // Its exception is passed to ExceptionHandler.RegisterErrorAndDisplay rather than
        // rethrown.
        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);
            }
            catch (System.Exception e)
            {
                ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                // Executes after the try block or the handler alike, so the form ends visible and
                // unfrozen in every case.
                form.VisibleEx = true;
                form.Freeze(false);
            }
        }

        // Creates a fresh list on every call holding "1", "2" and "DataMtx". "DataMtx" differs
        // from the other two by true as its second argument and an added third argument, also
        // true.
        public override List<Control> GetScalingData()
        {
            return new List<Control>
            {
                new Control("1",false),
                new Control("2",false),
                new Control("DataMtx",true,true)
            };
        }

        internal class Controls
        {
            public Controls()
            {
            }

            internal class Data
            {
                public Data()
                {
                }

                internal class Columns
                {
                    public Columns()
                    {
                    }
                }
            }
        }

        internal class DataSources
        {
            public DataSources()
            {
            }

            internal class DataTables
            {
                public DataTables()
                {
                }

                internal class Data
                {
                    public Data()
                    {
                    }

                    internal class Columns
                    {
                        public Columns()
                        {
                        }
                    }
                }
            }

            internal class UserDataSources
            {
                public UserDataSources()
                {
                }

                internal class Header
                {
                    public Header()
                    {
                    }
                }
            }
        }
    }
}
