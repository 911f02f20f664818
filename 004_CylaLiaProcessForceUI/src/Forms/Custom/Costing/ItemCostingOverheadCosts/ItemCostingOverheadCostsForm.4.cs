/*
 * Sets up the item costing overhead costs form. InitializeForm only freezes the form, then shows
 * and unfreezes it in its finally block. GetScalingData names three controls for the resizing
 * support. The nested classes hold only empty constructors and further nested classes, grouping
 * controls, data tables and user data sources by name.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Resizing;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Forms.Custom.Costing.ItemCostingOverheadCosts
{
    using SAPbouiCOM;

    /// <summary>
    /// Registers form type "DORBEFEN_ITCOverCst" with its layout file and the "ITCOvrCst" key,
    /// available under the Base or Professional licence types.
    /// </summary>
    [LoadForm("DORBEFEN_ITCOverCst", "UI/Forms/Custom/Costing/ItemCostingOverheadCosts/DORBEFEN_ItemCostingOverheadCostsForm.xml", new string[] { "ITCOvrCst" }, CylaLia.Core.Authorization.RequiredLicenceType.Base, CylaLia.Core.Authorization.RequiredLicenceType.Professional)]
    internal class ItemCostingOverheadCostsForm : AbstractFormInitializer
    {
        public ItemCostingOverheadCostsForm(Application application)
            : base(application)
        {
        }

        // Nothing changes between freezing and unfreezing, so the try block can fail only in the
        // Freeze call itself. Any exception goes to ExceptionHandler.RegisterErrorAndDisplay
        // instead of propagating.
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
                // Runs whether or not Freeze threw, so the form is always made visible and left
                // unfrozen.
                form.VisibleEx = true;
                form.Freeze(false);
            }
        }

        // Builds a new list on each call with controls "1", "2" and "DataMtx". Only "DataMtx" is
        // built with a third argument, set to true, and it alone has true as its second argument.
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
