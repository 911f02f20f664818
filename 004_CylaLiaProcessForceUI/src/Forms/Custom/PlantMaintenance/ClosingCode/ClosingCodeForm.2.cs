/*
 * Builds the closing code maintenance screen. When the form opens, InitializeForm freezes it,
 * reads the entries through ClosingCodeManager, loads them into the form and appends an empty row.
 * It then sets how the Type column of the DataMtx matrix shows its values. Any failure is reported
 * through ExceptionHandler, and the form is made visible and unfrozen whatever happens.
 * InitializeTypes gets a chain of COM objects, each from the one before, and releases all of them
 * in a finally block.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.UI.Forms.Custom;
using CylaLia.ProcessForce.UI.Forms.Custom.Production.Resource;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.ClosingCode
{
    /// <summary>
    /// Ties the class to its XML layout, one form type id and the two licence types listed.
    /// </summary>
    [LoadForm("UI/Forms/Custom/PlantMaintenance/ClosingCode/ClosingCodeForm.xml", new[] { "DORBEFEN_ClCode" }, RequiredLicenceType.PlantMaintenanceCore, RequiredLicenceType.Basic)]
    internal class ClosingCodeForm : AbstractFormInitializer
    {
        #region Constructors

        public ClosingCodeForm(Application application) : base(application)
        {
        }

        #endregion

        #region Methods

        public override void InitializeForm(Form form)
        {
            try
            {
                // Freezing stops redraws while rows are loaded, and the finally block undoes it,
                // so a failed load never leaves the form frozen.
                form.Freeze(true);
                List<ClosingCodeEntry> result = ClosingCodeManager.GetDatabaseData();
                ClosingCodeManager.LoadData(form, result);
                // Called after LoadData. An exception in any earlier step skips both this call and
                // InitializeTypes.
                ClosingCodeManager.AddEmptyRow(form);
                InitializeTypes(form);
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                // Runs on success and on failure alike, so the user still sees the form after any
                // error message.
                form.VisibleEx = true;
                form.Freeze(false);
            }
        }
        private void InitializeTypes(Form form)
        {
            Items items = form.Items;
            Item item = items.Item("DataMtx");
            Matrix matrix = item.Specific as Matrix;
            Columns columns = matrix.Columns;
            Column column = columns.Item("Type");
            ValidValues vs = column.ValidValues;
            try
            {
                // The Type column then shows each valid value's description instead of its stored
                // value. No values are added here.
                column.ExpandType = BoExpandType.et_DescriptionOnly;
            }
            finally
            {
                // Releases happen in reverse order of acquisition, from the ValidValues wrapper
                // back to the Items collection.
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
