/*
 * Registers the resource-costing overhead-costs screen with the form loader and gives its resize
 * layout. The code matches the item-costing screen except for the form type, layout file and
 * object code. InitializeForm only freezes the form and then, in finally, shows and unfreezes it.
 * GetScalingData lists three controls by UID and flags the data matrix apart from the two others.
 */
namespace CylaLia.ProcessForce.UI.Forms.Custom.Costing.ResourceCostingOverheadCosts
{
    using System;
    using System.Collections.Generic;

    using CylaLia.Core.Exceptions;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Forms;
    using CylaLia.Core.UI.Resizing;

    using RequiredLicenceType = CylaLia.Core.UI.Attributes.RequiredLicenceType;

    using SAPbouiCOM;

    /// <summary>
    /// Binds this class to form type "DORBEFEN_RCTOverCst" and its XML layout, and requires the
    /// ProductionAndCosting licence with the Automotive add-on, as the item-costing screen does.
    /// </summary>
    [LoadForm("DORBEFEN_RCTOverCst", "UI/Forms/Custom/Costing/ResourceCostingOverheadCosts/DORBEFEN_ResourceCostingOverheadCostsForm.xml", new string[] {
        "RCTOvrCst" }, eAccessLevel: RequiredLicenceType.ProductionAndCosting, AddOn: RequiredLicenceType.Automotive)]
    internal class ResourceCostingOverheadCostsForm : AbstractFormInitializer
    {

        public ResourceCostingOverheadCostsForm(Application application)
          : base(application)
        {
        }

        // These nested classes, and those under DataSources, hold nothing here but public
        // parameterless constructors.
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

        public override void InitializeForm(Form form)
        {
            try
            {
                // No setup follows the freeze inside try, so this call is the only source of an
                // exception for the catch below.
                form.Freeze(true);
            }
            catch (Exception exception)
            {
                // The failure is registered and shown to the user instead of being rethrown.
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(exception.Message, true, exception);
            }
            finally
            {
                // The finally block runs in every case, so the form is made visible and its redraw
                // is released even after an error.
                form.VisibleEx = true;
                form.Freeze(false);
            }
        }

        // A fresh list is returned on every call. UIDs 1 and 2 each take a single false flag,
        // while DataMtx takes true for both of its flags, the only entry with a second flag.
        public override List<Core.UI.Resizing.Control> GetScalingData()
        {
            return new List<Core.UI.Resizing.Control>()
      {
        new CylaLia.Core.UI.Resizing.Control("1",false),
        new CylaLia.Core.UI.Resizing.Control("2",false),
        new CylaLia.Core.UI.Resizing.Control("DataMtx",true,true)
      };
        }
    }
}
