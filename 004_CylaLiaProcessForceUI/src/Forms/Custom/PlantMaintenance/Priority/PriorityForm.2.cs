/*
 * Builds the priority maintenance screen. InitializeForm freezes the form, reads priorities
 * through PriorityManager, loads them and appends an empty row. It then sets the IsDefault column
 * of the DataMtx matrix to show descriptions. Errors are shown through ExceptionHandler, and the
 * finally block always makes the form visible and unfrozen. InitializeTypes fetches a chain of COM
 * objects and releases all six in a finally block.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Core;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.Priority
{
    /// <summary>
    /// Ties the class to its XML layout, a form type id and the two licence types listed.
    /// </summary>
    [LoadForm("UI/Forms/Custom/PlantMaintenance/Priority/PriorityForm.xml", new[] { "DORBEFEN_Priority" }, RequiredLicenceType.PlantMaintenanceCore, RequiredLicenceType.Basic)]
    internal class PriorityForm : AbstractFormInitializer
    {
        #region Constructors

        public PriorityForm(Application application) : base(application)
        {
        }

        #endregion

        #region Methods

        public override void InitializeForm(Form form)
        {
            try
            {
                // Freezing stops redraws during loading. If any step throws, the remaining steps
                // are skipped, but the finally block still unfreezes the form.
                form.Freeze(true);
                List<PriorityEntry> result = PriorityManager.GetDatabaseData();
                PriorityManager.LoadData(form, result);
                PriorityManager.AddEmptyRow(form);
                InitializeTypes(form);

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
        private void InitializeTypes(Form form)
        {
            Items items = form.Items;
            Item item = items.Item("DataMtx");
            // Specific is cast with as, so if DataMtx is not a Matrix, matrix is null and the next
            // line throws. InitializeForm catches that exception.
            Matrix matrix = item.Specific as Matrix;
            Columns columns = matrix.Columns;
            Column column = columns.Item("IsDefault");
            ValidValues vs = column.ValidValues;
            try
            {
                // The cells show each IsDefault choice's description rather than its stored value.
                // The choices themselves are not set here.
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
