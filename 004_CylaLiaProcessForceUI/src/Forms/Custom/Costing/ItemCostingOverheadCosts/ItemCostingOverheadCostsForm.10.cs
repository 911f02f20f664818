/*
 * Sets up the item costing overhead costs form and tells the resizing code how its controls should
 * scale. InitializeForm only freezes the form, then in finally shows and unfreezes it, reporting
 * any exception raised in between. GetScalingData returns a fixed set of three controls and their
 * resize settings. The nested classes declare no members.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Resizing;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using CylaLia.Core.Attributes;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Forms.Custom.Costing.ItemCostingOverheadCosts
{
    /// <summary>
    /// Ties form type DORBEFEN_ITCOverCst to its XML layout and the ITCOvrCst entry, and sets the
    /// licences the form requires.
    /// </summary>
    [LoadForm("DORBEFEN_ITCOverCst", "UI/Forms/Custom/Costing/ItemCostingOverheadCosts/DORBEFEN_ItemCostingOverheadCostsForm.xml", new string[] { "ITCOvrCst" }, RequiredLicenceType.Costing, RequiredLicenceType.Basic)]
    class ItemCostingOverheadCostsForm : AbstractFormInitializer
    {
        public ItemCostingOverheadCostsForm(Application application)
            : base(application) { }

        // PostSharp's Log aspect records each call to this method.
        [Log]
        public override void InitializeForm(Form form)
        {
            try
            {
                // Freezing is the only step in the try block; no data is loaded here.
                form.Freeze(true);
            }
            catch (Exception exc)
            {
                // The error is reported to the user and swallowed, so the finally block still runs
                // and the caller sees no exception.
                ExceptionHandler.RegisterErrorAndDisplay(exc.Message, true, exc);
            }
            finally
            {
                // VisibleEx is set before Freeze(false), and both run in finally, so the form is
                // shown and unfrozen on both success and failure.
                form.VisibleEx = true;
                form.Freeze(false);
            }
        }

        [Log]
        public override List<CylaLia.Core.UI.Resizing.Control> GetScalingData()
        {
            // A new list is built on each call. Controls "1" and "2" get one false flag, while
            // DataMtx gets two true flags, so the matrix is the only entry whose settings differ.
            return new List<CylaLia.Core.UI.Resizing.Control>() {
									  new CylaLia.Core.UI.Resizing.Control("1",false),
									  new CylaLia.Core.UI.Resizing.Control("2",false),
				                      new CylaLia.Core.UI.Resizing.Control("DataMtx",true,true)
				};
        }

        internal class DataSources
        {
            internal class UserDataSources
            {
                internal class Header { };
            }

            internal class DataTables
            {
                internal class Data
                {
                    internal class Columns { };
                };
            }
        }

        internal class Controls
        {
            internal class Data
            {
                internal class Columns { };
            };
        }
    }
}
