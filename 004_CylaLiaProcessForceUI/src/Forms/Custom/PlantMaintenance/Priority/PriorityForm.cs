/*
 * Prepares the plant-maintenance priority form when it opens. InitializeForm reads entries through
 * PriorityManager, loads them into the form and appends one blank row. It then sets the matrix
 * "IsDefault" column to show descriptions. Drawing stays frozen during setup, and the finally
 * block makes the form visible and unfreezes it even after an error.
 */
using SAPbouiCOM;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using PostSharp.Patterns.Diagnostics;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.Priority
{
    /// <summary>
    /// Binds this initializer to form type "DORBEFEN_Priority" and its XML layout, and requires the
    /// PlantMaintenance licence type.
    /// </summary>
    [LoadForm(
		"DORBEFEN_Priority", 
		"UI/Forms/Custom/PlantMaintenance/Priority/PriorityForm.xml", 
		new string[1] { "DORBEFEN_Priority" },
		RequiredLicenceType.PlantMaintenance
	)]
    class PriorityForm : AbstractFormInitializer
    {
        public PriorityForm(Application application) : base(application) { }

        public override void InitializeForm(Form form)
        {
            try
            {
                // Freezing first means the rows and column change appear together; the
                // Freeze(false) in finally always undoes it.
                form.Freeze(true);

                List<PriorityEntry> pEntries = PriorityManager.GetDatabaseData();
                PriorityManager.LoadData(form, pEntries);
                PriorityManager.AddEmptyRow(form);
                InitializeTypes(form);
            }
            catch (System.Exception exception)
            {
                // A failure in any step is reported here instead of propagating, so the form still
                // opens.
                ExceptionHandler.RegisterErrorAndDisplay(exception.Message, true, exception);
            }
            finally
            {
                form.VisibleEx = true;
                form.Freeze(false);
            }
        }

        // Only changes how "IsDefault" is displayed. It adds no valid values, so the descriptions
        // shown are whichever valid values the column already holds.
        private void InitializeTypes(Form form)
        {
            Items Items = form.Items;
            Item item = Items.Item("DataMtx");
            Matrix matrix = item.Specific as Matrix;
            Columns Columns = matrix.Columns;
            Column column = Columns.Item("IsDefault");
            ValidValues validValues = column.ValidValues;
            try
            {
                column.ExpandType = BoExpandType.et_DescriptionOnly;
            }
            finally
            {
                // Releases the COM objects in reverse order of retrieval, whether or not setting
                // the expand type succeeded.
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
