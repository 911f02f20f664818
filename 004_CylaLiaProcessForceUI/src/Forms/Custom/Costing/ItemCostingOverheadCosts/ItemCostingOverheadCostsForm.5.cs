/*
 * Prepares the item costing overhead costs form. The attribute links its identifier to an XML
 * layout, a one-entry string array and two licence types. InitializeForm only freezes the form,
 * then makes it visible and unfreezes it in a finally block. GetScalingData lists the controls
 * handed to the resizing support. The nested classes are empty.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Resizing;
using SAPbouiCOM;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Forms.Custom.Costing.ItemCostingOverheadCosts
{
    [LoadForm("DORBEFEN_ITCOverCst", "UI/Forms/Custom/Costing/ItemCostingOverheadCosts/DORBEFEN_ItemCostingOverheadCostsForm.xml", new string[] { "ITCOvrCst" }, RequiredLicenceType.Any, RequiredLicenceType.Costs)]
    internal class ItemCostingOverheadCostsForm : AbstractFormInitializer
    {
        public ItemCostingOverheadCostsForm(Application application)
           : base(application)
        {
        }

        // No fields or data are loaded here. The try block holds only the freeze, so the catch
        // reports nothing but a failure of Freeze itself.
        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);
            }
            catch (Exception e)
            {
                ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                // Showing before unfreezing lets the form appear with its layout complete. Running
                // this in finally keeps the form from staying frozen after an error.
                form.VisibleEx = true;
                form.Freeze(false);
            }
        }

        public override List<Control> GetScalingData()
        {
            // The capacity of 1 is only an initial size; the list grows to hold all three entries.
            // Controls 1 and 2 use the name-only constructor, while DataMtx passes two extra true
            // flags.
            var toreturn = new List<Control>(1) { new Control("1"), new Control("2"), new Control("DataMtx", true, true), };
            return toreturn;
        }

        // Empty nested classes; no constants are declared for the Data matrix or its columns.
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
