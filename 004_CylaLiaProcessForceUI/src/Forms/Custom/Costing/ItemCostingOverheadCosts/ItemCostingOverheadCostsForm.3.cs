/*
 * Opens the item costing overhead costs form, whose form id, XML layout and licence requirements
 * are given as LoadForm attribute arguments. InitializeForm freezes the form and then, in finally,
 * makes it visible and unfreezes it. Errors are reported instead of rethrown. GetScalingData
 * returns the resizing entries for three controls: the ids "1" and "2" and the matrix "DataMtx".
 * The nested classes are empty containers.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Resizing;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Forms.Custom.Costing.ItemCostingOverheadCosts
{
    [LoadForm("DORBEFEN_ITCOverCst", "UI/Forms/Custom/Costing/ItemCostingOverheadCosts/DORBEFEN_ItemCostingOverheadCostsForm.xml", new[] { "ITCOvrCst" }, RequiredLicenceType.Costing, RequiredLicenceType.Standard)]
    internal class ItemCostingOverheadCostsForm : AbstractFormInitializer
    {
        public ItemCostingOverheadCostsForm(SAPbouiCOM.Application application) : base(application)
        {
        }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                // Freezing is the only step inside the try block. The finally block always undoes
                // it and shows the form, even if Freeze throws.
                form.Freeze(true);
            }
            catch (Exception ex)
            {
                Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                form.VisibleEx = true;
                form.Freeze(false);
            }
        }

        // Supplies the resizing setup for this form. The two ids "1" and "2" get a single false
        // flag, while "DataMtx" is given two true flags.
        public override List<Control> GetScalingData()
        {
            // The capacity of 1 is only a starting size, and the list grows to hold all three
            // entries.
            var controls = new List<Control>(1)
            {
                new Control("1", false),
                new Control("2", false),
                new Control("DataMtx",true,true)
            };
            return controls;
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
                    internal class Columns { }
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
