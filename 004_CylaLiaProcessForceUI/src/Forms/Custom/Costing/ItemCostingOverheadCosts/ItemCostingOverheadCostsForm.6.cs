/*
 * Opens the item costing overhead costs screen and tells the resizing layer how its controls
 * scale. InitializeForm only freezes the form inside its try block. The finally block then makes
 * the form visible and unfreezes it, and any exception is passed to ExceptionHandler and not
 * rethrown. GetScalingData builds a fresh list of three controls each time it is called: ids "1"
 * and "2" with one false flag each, and "DataMtx", the only one given two true flags. The nested
 * Controls and DataSources classes each hold only an empty constructor.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Resizing;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Forms.Custom.Costing.ItemCostingOverheadCosts
{
    /// <summary>
    /// Registers this screen under form type "DORBEFEN_ITCOverCst", built from the given XML layout
    /// and tied to "ITCOvrCst", available with a Standard or Basic licence.
    /// </summary>
    [LoadForm("DORBEFEN_ITCOverCst", "UI/Forms/Custom/Costing/ItemCostingOverheadCosts/DORBEFEN_ItemCostingOverheadCostsForm.xml", new string[] { "ITCOvrCst" }, RequiredLicenceType.Standard, RequiredLicenceType.Basic)]
    class ItemCostingOverheadCostsForm : AbstractFormInitializer
    {
        public ItemCostingOverheadCostsForm(SAPbouiCOM.Application application) : base(application)
        {
        }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                // This is the only step in the try block. If Freeze throws, the error goes to the
                // handler below and the finally block still shows the form.
                form.Freeze(true);
            }
            catch (System.Exception e)
            {
                ExceptionHandler.RegisterErrorAndDisplay(e.Message, doCatch: true, ex: e);
            }
            finally
            {
                // Reached on success and failure alike, so the form always ends up shown and left
                // unfrozen.
                form.VisibleEx = true;
                form.Freeze(false);
            }
        }

        // A new list is returned per call, so a caller that edits it does not change what later
        // calls get.
        public override List<Control> GetScalingData()
        {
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
