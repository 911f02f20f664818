/*
 * Sets up the inspection aspect form when it opens. With redraw frozen, it fills the data matrix's
 * meter unit column with units of measure and switches the meter unit and time dependency columns
 * to show descriptions. AspectManager then reads the database rows, loads them into the form and
 * appends an empty row. Columns are configured before any rows are loaded. The form is made
 * visible and unfrozen even if a step throws. The nested Controls class supplies the item and
 * column UIDs that the setup methods look up.
 */
using CylaLia.Core.DI;
using CylaLia.Core.DI.SboCollections;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Integrity;
using CylaLia.Core.UI.Reports;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core.HelpClasses;
using CylaLia.ProcessForce.API.Mappers.UDT;
using CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.MaintainableItem;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.Inspection.Aspect
{
    /// <summary>
    /// Binds this initializer to its form key, XML layout and the two required licence types
    /// listed.
    /// </summary>
    [LoadForm("DORBEFEN_InsAspect", "UI/Forms/Custom/PlantMaintenance/Inspection/Aspect/AspectForm.xml", new String[] { "DORBEFEN_InsAspect" }, RequiredLicenceType.PF_Plant_Maintenance, RequiredLicenceType.PF_Base_Application)]
    class AspectForm : AbstractFormInitializer
    {
        public AspectForm(SAPbouiCOM.Application application) : base(application) { }

        [Log]
        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                // Freezing suspends redraw while columns and rows change; the finally block undoes
                // it, so an exception cannot leave the form frozen.
                form.Freeze(true);
                InitializeMeterUnits(form);
                SetComboBoxes(form);
                // Rows are read first and then passed to LoadData, which keeps the database query
                // separate from filling the form.
                var aspects = AspectManager.GetDatabaseData();
                AspectManager.LoadData(form, aspects);
                AspectManager.AddEmptyRow(form);
            }
            catch (Exception ex)
            {
                // Any failure in the steps above is reported through ExceptionHandler instead of
                // reaching the caller, and the remaining steps are skipped.
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                form.VisibleEx = true;
                form.Freeze(false);
            }
        }
        // Makes the data matrix's time dependency column display the description of each valid
        // value instead of its stored value; each UI object is disposed when its using block ends.
        private void SetComboBoxes(SAPbouiCOM.Form form)
        {
            using (Items items = form.Items)
            {
                using (Item item = items.Item(Controls.Data.Name))
                using (Matrix mtx = item.Specific as Matrix)
                using (Columns cols = mtx.Columns)
                using (CylaLia.Core.DI.Tools.Memory.ReleaseLater<SAPbouiCOM.Column> col = cols.Item(Controls.Data.Columns.TimeDependency).AsReleasable())
                {
                    col.Item.ExpandType = BoExpandType.et_DescriptionOnly;
                }
            }
        }
        // Adds one valid value per unit of measure to the meter unit column. The entry's key,
        // converted to a string, is the stored value and the entry's value is the description. The
        // column is then set to show descriptions only.
        private void InitializeMeterUnits(SAPbouiCOM.Form form)
        {
            using (Items items = form.Items)
            {
                using (Item item = items.Item(Controls.Data.Name))
                using (Matrix mtx = item.Specific as Matrix)
                using (Columns cols = mtx.Columns)
                using (CylaLia.Core.DI.Tools.Memory.ReleaseLater<SAPbouiCOM.Column> col = cols.Item(Controls.Data.Columns.MeterUnit).AsReleasable())
                using (CylaLia.Core.DI.Tools.Memory.ReleaseLater<ValidValues> validValues = col.Item.ValidValues.AsReleasable())
                {
                    foreach (var unitsOfMeasure in MaintainableItemForm.GetUnitsOfMeasure())
                    {
                        // For example, an entry with key 5 and value "Hours" is stored as "5" and
                        // shown as "Hours".
                        validValues.Item.Add(unitsOfMeasure.Key.ToString(), unitsOfMeasure.Value);
                    }
                    col.Item.ExpandType = BoExpandType.et_DescriptionOnly;
                }
            }
        }
        // Holds the item and column UIDs used to look up controls; these constants must match the
        // UIDs on the form or the items.Item lookups fail.
        internal class Controls
        {
            public Controls()
            {
            }
            internal class Data
            {
                public const string Name = "DataMtx";

                public Data()
                {
                }
                internal class Columns
                {
                    public const string TimeDependency = "TimeDep";
                    public const string MeterUnit = "MeterUnit";

                    public Columns()
                    {
                    }
                }
            }
        }
        // Groups the form's data source names by kind; none of these nested classes declares any
        // constants.
        internal class DataSources
        {
            public DataSources()
            {
            }
            internal class UserDataSources
            {
                public UserDataSources()
                {
                }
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
                internal class DeletedData
                {
                    public DeletedData()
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
        }
        internal class ChooseFromLists
        {
            public ChooseFromLists()
            {
            }
        }
        internal class ContextMenu
        {
            public ContextMenu()
            {
            }
        }
    }
}
