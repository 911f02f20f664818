/*
 * Prepares the resource costing overhead costs form and states how its controls scale on resize.
 * InitializeForm only freezes the form. Its finally block then shows and unfreezes the form, so
 * the form is displayed even if an error occurs. Any exception is reported to the user.
 * GetScalingData gives the resizing logic the list of items it handles. The nested classes have no
 * members.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Forms.Custom.Costing.ResourceCostingOverheadCosts;

[LoadForm("DORBEFEN_RCTOverCst", "UI/Forms/Custom/Costing/ResourceCostingOverheadCosts/DORBEFEN_ResourceCostingOverheadCostsForm.xml", ["RCTOvrCst"])]
internal class ResourceCostingOverheadCostsForm(SAPbouiCOM.Application application) : AbstractFormInitializer(application)
{
    public override void InitializeForm(SAPbouiCOM.Form form)
    {
        try
        {
            form.Freeze(true);
        }
        catch (Exception ex)
        {
            // The error is shown to the user and not rethrown, so the finally block still displays
            // the form.
            CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
        }
        finally
        {
            form.VisibleEx = true;
            form.Freeze(false);
        }
    }

    /// <summary>
    /// Returns three entries keyed by item id: items "1" and "2" with the flag false, and "DataMtx"
    /// with both flags true.
    /// </summary>
    public override List<CylaLia.Core.UI.Resizing.Control> GetScalingData()
    {
        return
        [
            new CylaLia.Core.UI.Resizing.Control("1", false),
            new CylaLia.Core.UI.Resizing.Control("2", false),
            new CylaLia.Core.UI.Resizing.Control("DataMtx", true, true)
        ];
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
