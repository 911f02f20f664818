/*
 * Registers the item-costing overhead-costs screen with the form loader and supplies its resize
 * layout. InitializeForm does no setup between freezing and unfreezing the form, so its only
 * lasting effect is to make the form visible. GetScalingData hands the resizing framework three
 * controls by UID. The data matrix gets different flags from the other two controls.
 */
namespace CylaLia.ProcessForce.UI.Forms.Custom.Costing.ItemCostingOverheadCosts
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
    /// Binds this class to form type "DORBEFEN_ITCOverCst" and its XML layout, and requires the
    /// ProductionAndCosting licence with the Automotive add-on before the form is loaded.
    /// </summary>
    [LoadForm("DORBEFEN_ITCOverCst", "UI/Forms/Custom/Costing/ItemCostingOverheadCosts/DORBEFEN_ItemCostingOverheadCostsForm.xml", new string[] {
        "ITCOvrCst" }, eAccessLevel: RequiredLicenceType.ProductionAndCosting, AddOn: RequiredLicenceType.Automotive)]
    internal class ItemCostingOverheadCostsForm : AbstractFormInitializer
    {

        public ItemCostingOverheadCostsForm(Application application)
          : base(application)
        {
        }

        // Controls, DataSources and all their nested classes declare nothing here but public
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
                // Only the freeze runs inside try, so an exception thrown by this call is the one
                // case the catch can handle.
                form.Freeze(true);
            }
            catch (Exception exception)
            {
                // The error is logged and displayed, not rethrown, so the form still opens.
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(exception.Message, true, exception);
            }
            finally
            {
                // These lines always run, so the form becomes visible and is unfrozen even if
                // Freeze(true) threw. Unfreezing last leaves redraw held back until the form is
                // visible.
                form.VisibleEx = true;
                form.Freeze(false);
            }
        }

        // Each call builds a new list, so a caller that changes it does not alter later results.
        // UIDs 1 and 2 are passed false. DataMtx is passed true for both of its flags, so it is
        // the one control treated differently.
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
