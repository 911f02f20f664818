/*
 * Prepares the effective-meter-type form when it opens. InitializeForm reads entries through
 * EffectiveMeterTypeManager, loads them, appends a blank row, and then fills two combo columns of
 * the "DataMtx" matrix. The "MeterUnit" column takes its choices from MaintainableItemForm's units
 * of measure, and "EntryType" gets two fixed choices. Drawing is frozen during setup, errors are
 * reported rather than thrown, and the form is always made visible and unfrozen at the end.
 */
using CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.MaintainableItem;
using SAPbouiCOM;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using PostSharp.Patterns.Diagnostics;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.EffectiveMeterType
{
    /// <summary>
    /// Binds this initializer to form type "DORBEFEN_EMType" and its XML layout, and requires the
    /// PlantMaintenance licence type.
    /// </summary>
    [LoadForm(
		"DORBEFEN_EMType", 
		"UI/Forms/Custom/PlantMaintenance/EffectiveMeterType/EffectiveMeterTypeForm.xml", 
		new string[1] { "DORBEFEN_EMType" },
		RequiredLicenceType.PlantMaintenance
	)]
    class EffectiveMeterTypeForm : AbstractFormInitializer
    {
        public EffectiveMeterTypeForm(Application application) : base(application) { }

        public override void InitializeForm(Form form)
        {
            try
            {
                // Freezing first means the loaded rows and combo lists appear together; the
                // Freeze(false) in finally always undoes it.
                form.Freeze(true);

                // The data rows are loaded before the blank row is appended, so the empty row
                // comes last; the two column setups that follow only change combo choices and
                // display mode.
                List<EffectiveMeterTypeEntry> eMTypes = EffectiveMeterTypeManager.GetDatabaseData();
                EffectiveMeterTypeManager.LoadData(form, eMTypes);
                EffectiveMeterTypeManager.AddEmptyRow(form);
                InitializeMeterUnits(form);
                InitializeEntryTypes(form);
            }
            catch (System.Exception exception)
            {
                // A failure in any step is reported here instead of propagating, so any step after
                // the failing one is skipped, but the form is still shown.
                ExceptionHandler.RegisterErrorAndDisplay(exception.Message, true, exception);
            }
            finally
            {
                form.VisibleEx = true;
                form.Freeze(false);
            }
        }

        // Gets the unit list from MaintainableItemForm.GetUnitsOfMeasure. Each pair's key,
        // converted with ToString, becomes the stored value, and the pair's Value becomes the text
        // shown. For example, a pair with key 3 is stored in the cell as "3".
        private void InitializeMeterUnits(Form form)
        {
            Items Items = form.Items;
            Item item = Items.Item("DataMtx");
            Matrix matrix = item.Specific as Matrix;
            Columns Columns = matrix.Columns;
            Column column = Columns.Item("MeterUnit");
            ValidValues validValues = column.ValidValues;
            try
            {
                foreach (var entry in CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.MaintainableItem.MaintainableItemForm.GetUnitsOfMeasure())
                {
                    validValues.Add(entry.Key.ToString(), entry.Value);
                }
                // Set after the list is filled so the column shows unit descriptions, not the
                // stored key strings.
                column.ExpandType = BoExpandType.et_DescriptionOnly;
            }
            finally
            {
                // Releases every COM object taken on the way to the column, innermost first, even
                // when adding a valid value throws.
                Memory.ReleaseComObject(validValues);
                Memory.ReleaseComObject(column);
                Memory.ReleaseComObject(Columns);
                Memory.ReleaseComObject(matrix);
                Memory.ReleaseComObject(item);
                Memory.ReleaseComObject(Items);
            }
        }

        // Gives "EntryType" exactly two choices: cells store "R" or "D" and, because of
        // et_DescriptionOnly, show "Reading" or "Difference".
        private void InitializeEntryTypes(Form form)
        {
            Items Items = form.Items;
            Item item = Items.Item("DataMtx");
            Matrix matrix = item.Specific as Matrix;
            Columns Columns = matrix.Columns;
            Column column = Columns.Item("EntryType");
            ValidValues validValues = column.ValidValues;
            try
            {
                validValues.Add("R", "Reading");
                validValues.Add("D", "Difference");
                column.ExpandType = BoExpandType.et_DescriptionOnly;
            }
            finally
            {
                Memory.ReleaseComObject(validValues);
                Memory.ReleaseComObject(column);
                Memory.ReleaseComObject(Columns);
                Memory.ReleaseComObject(matrix);
                Memory.ReleaseComObject(item);
                Memory.ReleaseComObject(Items);
            }
        }

        #region Nested Classes
        internal class Controls
        {
            internal class Data
            {
                internal class Columns { }
            }
        }
        internal class DataSources
        {
            internal class UserDataSources { }
            internal class DataTables
            {
                internal class Data
                {
                    internal class Columns { }
                }
                internal class DeletedData
                {
                    internal class Columns { }
                }
            }
        }
        internal class ContextMenu { }
        #endregion
    }
}
