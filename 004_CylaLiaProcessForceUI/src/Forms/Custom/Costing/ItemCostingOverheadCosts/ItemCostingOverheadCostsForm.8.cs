/*
 * Prepares the item costing overhead costs form when it loads and tells the resizing support which
 * controls to scale. The LoadForm attribute ties the form identifier to its XML layout, one object
 * type and two licence types. InitializeForm does no setup of its own: it freezes the form, then
 * shows and unfreezes it in finally, reporting any error through ExceptionHandler. GetScalingData
 * returns the three controls the resizing support handles.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Resizing;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.Costing.ItemCostingOverheadCosts
{
    [LoadForm(
        "DORBEFEN_ITCOverCst",
        "UI/Forms/Custom/Costing/ItemCostingOverheadCosts/DORBEFEN_ItemCostingOverheadCostsForm.xml",
        new[] { "ITCOvrCst" },
        RequiredLicenceType.Enterprise,
        RequiredLicenceType.Standard)]
    internal class ItemCostingOverheadCostsForm : AbstractFormInitializer
    {
        #region Constructors

        public ItemCostingOverheadCostsForm(Application application) : base(application)
        {
        }

        #endregion

        public override void InitializeForm(Form form)
        {
            try
            {
                // Freeze is the only step in the try block, so the finally block unfreezes the
                // form right after making it visible.
                form.Freeze(true);
            }
            catch (Exception e)
            {
                ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                form.VisibleEx = true;
                form.Freeze(false);
            }
        }

        // This returns three entries: "1" and "2" each get false, while "DataMtx" gets true and is
        // the only entry given a third argument, also true.
        public override List<Control> GetScalingData()
        {
            var scalingData = new List<Control>(1)
            {
                new Control("1", false),
                new Control("2", false),
                new Control("DataMtx", true, true)
            };
            return scalingData;
        }

        #region UIControlHelperClasses

internal class Controls{
public Controls(){}
internal class Data{
public Data(){}
internal class Columns{
public Columns(){}}}
}

internal class DataSources{
public DataSources(){}
internal  class DataTables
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
        #endregion
    }
}
