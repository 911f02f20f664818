/*
 * Initializes the Class form as it opens. While the form is frozen, the Entity column of the
 * DataMtx matrix is switched to show descriptions only. Stored data is then read through
 * ClassManager, loaded into the form, and followed by one empty row. Exceptions are shown through
 * ExceptionHandler, and the form is always made visible and unfrozen afterwards, even when loading
 * failed.
 */
using CylaLia.Core;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.CommonMasterData.Class
{
    /// <summary>
    /// Opens for the DORBEFEN_Class form type and needs at least a ProcessForce read-only licence.
    /// </summary>
    [LoadForm(@"UI/Forms/Custom/CommonMasterData/Class/ClassForm.xml",
        new string[] { "DORBEFEN_Class" }, RequiredLicenceType.ProcessForceReadonlyUser)]
    internal class ClassForm : AbstractFormInitializer
    {
        public ClassForm(Application application) : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            try
            {
                // Suspends redrawing so the combo box change, the data load and the new row are
                // painted together once the form is unfrozen.
                form.Freeze(true);
                SetComboBoxes(form);

                var data = ClassManager.GetDatabaseData();

                ClassManager.LoadData(form, data);

                // Skipped if reading or loading the data throws, because control jumps straight to
                // the catch block.
                ClassManager.AddEmptyRow(form);
            }
            catch (System.Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                // Runs whether or not setup succeeded, so the user still gets the form.
                form.VisibleEx = true;
                form.Freeze(false);
            }
        }

        private void SetComboBoxes(Form form)
        {
            Items items = form.Items;
            Item item = items.Item("DataMtx");
            Matrix matrix = item.Specific as Matrix;
            Columns columns = matrix.Columns;
            Column column = columns.Item("Entity");

            try
            {
                // Combo box cells in this column will show the description of a valid value, not
                // the value itself.
                column.ExpandType = BoExpandType.et_DescriptionOnly;
            }
            finally
            {
                // Every COM object obtained from the form is released here, innermost first,
                // whether or not the assignment above succeeded.
                Memory.ReleaseComObject(column);
                Memory.ReleaseComObject(columns);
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

        internal class ContextMenu
        {
        }
    }
}
