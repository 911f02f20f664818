/*
 * Sets up the resource costing overhead costs form and has the same structure as the item costing
 * form. The LoadForm attribute gives its identifier, XML layout, object identifier and required
 * API licence. InitializeForm freezes the form, reports rather than throws any error, and always
 * shows and unfreezes it. GetScalingData returns the same three control entries, and the nested
 * classes hold only empty constructors.
 */
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Attributes;
using System.Collections.Generic;
using CylaLia.Core.UI.Resizing;
using CylaLia.Core.UI.Menus;
using CylaLia.Core.UI.Menus.Collections;
using SAPbouiCOM;
using CylaLia.Core.Mtx.Helpers;
using CylaLia.ProcessForce.UI.Mtx.Resizing;

namespace CylaLia.ProcessForce.UI.Forms.Custom.Costing.ResourceCostingOverheadCosts
{
    /// <summary>
    /// Only the form identifier, layout path and identifier array differ from the item costing
    /// form, and the licence type is the same.
    /// </summary>
    [LoadForm("DORBEFEN_RCTOverCst",
        "UI/Forms/Custom/Costing/ResourceCostingOverheadCosts/DORBEFEN_ResourceCostingOverheadCostsForm.xml", 
        new string[] { "RCTOvrCst" },
        RequiredLicenceType.API)]
    [PostSharp.Patterns.Diagnostics.Log]
    class ResourceCostingOverheadCostsForm : AbstractFormInitializer
    {
        public ResourceCostingOverheadCostsForm(Application application) : base(application)
        {
        }

        // The work sits between Freeze(true) and the finally block, so any change to the form
        // should stay inside the try block.
        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);
            }
            catch (System.Exception ex)
            {
                // The exception's message and the exception itself both go to the handler,
                // together with a true flag.
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }

            finally
            {
                // Makes the form visible before unfreezing it, and does this even when the try
                // block threw.
                form.VisibleEx = true;
                form.Freeze(false);
            }
        }

        // The list has three entries even though its starting capacity is 1, so the capacity does
        // not limit the count.
        public override List<Control> GetScalingData()
        {
            return new List<Control>(1){
                new Control("1", false),
                new Control("2", false),
                new Control("DataMtx", true, true)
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
