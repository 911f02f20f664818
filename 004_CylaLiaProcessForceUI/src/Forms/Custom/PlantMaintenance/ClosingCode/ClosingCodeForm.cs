/*
 * Prepares the plant-maintenance closing-code form when it opens. InitializeForm reads entries
 * through ClosingCodeManager, loads them into the form and appends one blank row. It then sets the
 * matrix "Type" column to show descriptions. Drawing stays frozen throughout, and the finally
 * block makes the form visible and unfreezes it even when a step throws.
 */
using SAPbouiCOM;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using PostSharp.Patterns.Diagnostics;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.ClosingCode
{
    /// <summary>
    /// Binds this initializer to form type "DORBEFEN_CloseCode" and its XML layout, and requires
    /// the PlantMaintenance licence type.
    /// </summary>
    [LoadForm(
        "DORBEFEN_CloseCode",
        "UI/Forms/Custom/PlantMaintenance/ClosingCode/ClosingCodeForm.xml",
        new string[1] { "DORBEFEN_ClCode" },
        RequiredLicenceType.PlantMaintenance
    )]
    class ClosingCodeForm : AbstractFormInitializer
    {
        public ClosingCodeForm(Application application) : base(application) { }

        public override void InitializeForm(Form form)
        {
            try
            {
                // Freezing first means the rows and column changes appear together rather than one
                // by one; the Freeze(false) in finally always undoes it.
                form.Freeze(true);

                List<ClosingCodeEntry> hrDelays = ClosingCodeManager.GetDatabaseData();
                ClosingCodeManager.LoadData(form, hrDelays);
                ClosingCodeManager.AddEmptyRow(form);
                InitializeTypes(form);
            }
            catch (System.Exception exception)
            {
                // A failure in any load step is reported here instead of propagating, so the form
                // still opens with whatever was loaded before the error.
                ExceptionHandler.RegisterErrorAndDisplay(exception.Message, true, exception);
            }
            finally
            {
                form.VisibleEx = true;
                form.Freeze(false);
            }
        }

        // Each COM object on the chain Items → item → matrix → Columns → column → ValidValues is
        // held in a local so the finally block can release every one, innermost first, even if
        // setting the expand type fails.
        private void InitializeTypes(Form form)
        {
            Items Items = form.Items;
            Item item = Items.Item("DataMtx");
            Matrix matrix = item.Specific as Matrix;
            Columns Columns = matrix.Columns;
            Column column = Columns.Item("Type");
            ValidValues validValues = column.ValidValues;
            try
            {
                // With et_DescriptionOnly, the cell shows each valid value's description rather
                // than its stored value.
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
