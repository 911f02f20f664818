/*
 * Builds the effective meter type maintenance screen. InitializeForm freezes the form, loads
 * entries from EffectiveMeterTypeManager into it and appends an empty row. It then fills the
 * MeterUnit and EntryType columns of the DataMtx matrix with their choices. Both column helpers
 * walk Items, Item, Matrix, Columns, Column and ValidValues, and release each of these COM objects
 * in a finally block in reverse order. Any exception, including one thrown from a helper, goes to
 * ExceptionHandler, and the form is still shown and unfrozen.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.MaintainableItem;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.EffectiveMeterType
{
    /// <summary>
    /// Ties the class to its XML layout, one form type id and the two licence types listed.
    /// </summary>
    [LoadForm("UI/Forms/Custom/PlantMaintenance/EffectiveMeterType/EffectiveMeterTypeForm.xml", new[] { "DORBEFEN_EMType" }, RequiredLicenceType.PlantMaintenanceCore, RequiredLicenceType.Basic)]
    internal class EffectiveMeterTypeForm : AbstractFormInitializer
    {
        #region Constructors

        public EffectiveMeterTypeForm(Application application) : base(application)
        {
        }

        #endregion

        #region Methods

        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);
                List<EffectiveMeterTypeEntry> result = EffectiveMeterTypeManager.GetDatabaseData();
                EffectiveMeterTypeManager.LoadData(form, result);
                EffectiveMeterTypeManager.AddEmptyRow(form);
                InitializeMeterUnits(form);
                // Runs only if InitializeMeterUnits returned normally. A failure there leaves
                // EntryType without its choices.
                InitializeEntryTypes(form);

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

        private void InitializeMeterUnits(Form form)
        {
            Items items = form.Items;
            Item item = items.Item("DataMtx");
            Matrix matrix = item.Specific as Matrix;
            Columns columns = matrix.Columns;
            Column column = columns.Item("MeterUnit");
            ValidValues vs = column.ValidValues;
            try
            {
                // Each unit pair from MaintainableItemForm becomes one choice. The key, converted
                // with ToString, is the stored value, and the pair's value is the text shown, so a
                // key of 3 is stored as "3".
                foreach (var fld in MaintainableItemForm.GetUnitsOfMeasure())
                {
                    vs.Add(fld.Key.ToString(), fld.Value);
                }
                // Set after the values are added, so the cell shows the unit's text rather than
                // its key.
                column.ExpandType = BoExpandType.et_DescriptionOnly;
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(vs);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(column);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(columns);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(matrix);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(item);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(items);
            }
        }

        private void InitializeEntryTypes(Form form)
        {
            Items items = form.Items;
            Item item = items.Item("DataMtx");
            Matrix matrix = item.Specific as Matrix;
            Columns columns = matrix.Columns;
            Column column = columns.Item("EntryType");
            ValidValues vs = column.ValidValues;
            try
            {
                // Each row stores a one-letter code, R or D, while the column shows Reading or
                // Difference.
                vs.Add("R", "Reading");
                vs.Add("D", "Difference");
                column.ExpandType = BoExpandType.et_DescriptionOnly;

            }
            finally
            {
                // Release still runs if an Add fails, before the exception reaches the catch in
                // InitializeForm.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(vs);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(column);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(columns);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(matrix);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(item);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(items);
            }
        }

        #endregion

        #region Nested types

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

        internal class ContextMenu
        {
        }

        #endregion
    }
}
