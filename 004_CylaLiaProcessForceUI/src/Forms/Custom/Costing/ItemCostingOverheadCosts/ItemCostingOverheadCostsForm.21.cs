/*
 * Sets up an item-costing overhead-costs form from its XML layout and supplies its scaling data.
 * InitializeForm only freezes the form. Its finally block then shows and unfreezes it, so a form
 * still appears after the exception handler reports an error. GetScalingData builds a new list of
 * three control entries each time it is called.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Resizing;
using RequiredLicenceType = CylaLia.Core.UI.Attributes.LicenceType;

namespace CylaLia.ProcessForce.UI.Forms.Custom.Costing.ItemCostingOverheadCosts
{
    /// <summary>
    /// The attribute names the XML layout, one string identifier and two licence types for this
    /// form.
    /// </summary>
    [LoadForm("UI/Forms/Custom/Costing/ItemCostingOverheadCosts/DORBEFEN_ItemCostingOverheadCostsForm.xml", new string[] { "ITCOvrCst" }, RequiredLicenceType.Manufacturing, RequiredLicenceType.Developer)]
    internal class ItemCostingOverheadCostsForm : AbstractFormInitializer
    {
        public ItemCostingOverheadCostsForm(SAPbouiCOM.Application application) : base(application)
        {
        }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                // Freeze(true) suspends redraws and is undone only in the finally block, which
                // runs on every path.
                form.Freeze(true);
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                form.VisibleEx = true;
                form.Freeze(false);
            }
        }

        // Each entry pairs a control id with constructor flags. "1" and "2" pass a single false,
        // and "DataMtx" passes true twice. A fresh list is returned per call, so a caller can
        // change it without affecting later calls.
        public override List<Control> GetScalingData()
        {
            return new List<Control>
                {
                    new Control("1", false),
                    new Control("2", false),
                    new Control("DataMtx", true, true),
                };
        }

        // These nested classes group names for controls, data tables and user data sources, and
        // none of them declares members.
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
