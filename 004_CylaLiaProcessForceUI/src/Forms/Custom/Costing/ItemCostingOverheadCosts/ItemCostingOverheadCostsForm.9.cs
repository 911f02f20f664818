/*
 * Prepares the item costing overhead costs form and supplies its scaling data. InitializeForm only
 * freezes the form, then shows and unfreezes it in finally. If Freeze throws, the error is shown
 * through ExceptionHandler and not rethrown, so opening still ends with a visible form.
 * GetScalingData returns three control entries, for ids 1, 2 and DataMtx.
 */
using System;
namespace CylaLia.ProcessForce.UI.Forms.Custom.Costing.ItemCostingOverheadCosts
{
    using System.Collections.Generic;
    using CylaLia.Core.Exceptions;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Forms;
    using CylaLia.Core.UI.Resizing;
    using CylaLia.Core.Helpers.Messages;
    using SAPbouiCOM;
    using PostSharp.Patterns.Diagnostics;


    
    /// <summary>
    /// The attribute arguments give the form id, its XML layout path, one object type and two
    /// licence types.
    /// </summary>
    [LoadForm("DORBEFEN_ITCOverCst", "UI/Forms/Custom/Costing/ItemCostingOverheadCosts/DORBEFEN_ItemCostingOverheadCostsForm.xml", new[] { "ITCOvrCst" }, RequiredLicenceType.Costing, RequiredLicenceType.History)]
    internal class ItemCostingOverheadCostsForm : AbstractFormInitializer
    {
        public ItemCostingOverheadCostsForm(SAPbouiCOM.Application application) : base(application)
        {
        }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                form.Freeze(true);
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, isForeignLanguage: true, ex: ex);
            }

            finally
            {
                // Showing and unfreezing sit in finally so they still happen when Freeze throws.
                form.VisibleEx = true;
                
                form.Freeze(false);
                
            }
        }
        
        public override List<Control> GetScalingData()
        {
            // A new list is built on each call, so a caller that changes it does not affect later
            // calls. Ids 1 and 2 get false, and DataMtx gets true twice.
            List<Control> controls = new List<Control>(1)
            {
                new Control("1", false),
                new Control("2", false),
                new Control("DataMtx", true, true)
            };

            return controls;

        }

        internal new class Controls
        {
            internal class Data
            {
            internal class Columns
                {
                }
            }
        }

        internal new class DataSources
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
