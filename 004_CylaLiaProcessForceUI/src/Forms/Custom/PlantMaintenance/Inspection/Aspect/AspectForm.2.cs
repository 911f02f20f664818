/*
 * Prepares the inspection aspect form as it opens. With the form frozen, it fills the MeterUnit
 * column of the DataMtx matrix with units of measure from MaintainableItemForm.GetUnitsOfMeasure
 * and makes the TimeDep column show descriptions. It then has AspectManager fetch database data,
 * load it into the form and append an empty row. Both column helpers walk the same chain of COM
 * objects from the form's items down to one column, and release every object they took in a
 * finally block. A failure at any step is registered and displayed instead of thrown, and the form
 * is shown and unfrozen in every case.
 */
namespace CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.Inspection.Aspect
{
    using System;
    using CylaLia.Core.DI.Database;
    using CylaLia.Core.DI.Tools;
    using CylaLia.Core.Exceptions;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Forms;
    using CylaLia.ProcessForce.API.Core.Records.PLanMaintenance.Inspection;
    using CylaLia.ProcessForce.Models;
    using CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.MaintainableItem;
    using SAPbobsCOM;
    using SAPbouiCOM;

    /// <summary>
    /// Loaded for the DORBEFEN_InsAspect object and only when both ProcessForce and PlantMaintenance
    /// licences are present.
    /// </summary>
    [LoadForm("UI/Forms/Custom/PlantMaintenance/Inspection/Aspect/AspectForm.xml", new string[] { "DORBEFEN_InsAspect" }, RequiredLicenceType.ProcessForce, RequiredLicenceType.PlantMaintenance)]
    class AspectForm : AbstractFormInitializer
    {
        public AspectForm(Application application)
            : base(application)
        { }

        public override void InitializeForm(Form form)
        {
            try
            {
                // Freezing stops the form redrawing during the column and row changes; the finally
                // block always lifts it again.
                form.Freeze(true);
                InitializeMeterUnits(form);
                SetComboBoxes(form);
                var data = AspectManager.GetDatabaseData();
                AspectManager.LoadData(form, data);
                AspectManager.AddEmptyRow(form);
            }
            catch (Exception e)
            {
                // Steps after the failing one are skipped, so a failure in GetDatabaseData leaves
                // the matrix with its column setup but no loaded rows and no empty row.
                ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                form.VisibleEx = true;
                form.Freeze(false);
            }
        }

        private void SetComboBoxes(Form form)
        {
            var items = form.Items;
            var item = items.Item("DataMtx");
            // The as cast gives null if DataMtx is not a Matrix; reading Columns then throws
            // NullReferenceException, which InitializeForm catches.
            var matrix = item.Specific as Matrix;
            var cols = matrix.Columns;

            var col = cols.Item("TimeDep");

            try
            {
                // With et_DescriptionOnly the combo cell shows the description of its valid value
                // rather than the stored value.
                col.ExpandType = BoExpandType.et_DescriptionOnly;
            }
            finally
            {
                // Released innermost first, the reverse of the order in which they were fetched.
                Memory.ReleaseComObject(col);
                Memory.ReleaseComObject(cols);
                Memory.ReleaseComObject(matrix);
                Memory.ReleaseComObject(item);
                Memory.ReleaseComObject(items);

            }
        }

        private void InitializeMeterUnits(Form form)
        {
            var items = form.Items;
            var item = items.Item("DataMtx");
            var matrix = item.Specific as Matrix;
            var cols = matrix.Columns;

            var col = cols.Item("MeterUnit");
            var validValues = col.ValidValues;

            try
            {
                foreach (var unitOfMeasure in MaintainableItemForm.GetUnitsOfMeasure())
                {
                    // Key is stored as the cell value and Value is shown as its text; a pair (3,
                    // "X") adds value "3" with description "X".
                    validValues.Add(unitOfMeasure.Key.ToString(), unitOfMeasure.Value);
                }

                col.ExpandType = BoExpandType.et_DescriptionOnly;
            }
            finally
            {
                // validValues is released as well, since it is one more COM object fetched from
                // col.
                Memory.ReleaseComObject(validValues);
                Memory.ReleaseComObject(col);
                Memory.ReleaseComObject(cols);
                Memory.ReleaseComObject(matrix);
                Memory.ReleaseComObject(item);
                Memory.ReleaseComObject(items);

            }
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

            internal class UserDataSources
            {
            }

            internal class DataTables
            {

                internal class Data
                {

                    internal class Columns
                    {
                    }
                }

                internal class DeletedData
                {

                    internal class Columns
                    {
                    }
                }
            }
        }

        internal class ChooseFromLists
        {
        }

        internal class ContextMenu
        {
        }
    }
}
