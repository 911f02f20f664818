/*
 * Prepares the class form: it adds the plant-maintenance entities to the Entity column of the
 * DataMtx matrix, loads the saved entries through ClassManager, and adds an empty row at the end.
 * The form stays frozen while this runs. Errors go to ExceptionHandler, and the finally block
 * always shows and unfreezes the form. The nested holder classes are empty.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.DataBinding;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Messaging;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Exceptions;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.Database.Tools;
using CylaLia.ProcessForce.UI.Forms.Custom.CommonMasterData.Class;
using CylaLia.Core.UI.Attributes;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Forms.Custom.CommonMasterData.Class
{
    /// <summary>
    /// Registers this initializer for DORBEFEN_Class, requiring the ProcessForce or setup tables
    /// licence.
    /// </summary>
    [LoadForm("DORBEFEN_Class", "UI/Forms/Custom/CommonMasterData/Class/ClassForm.xml", new string[] { "DORBEFEN_Class" }, RequiredLicenceType.ProcessForce, RequiredLicenceType.ProcessForceSetupTables)]
    class ClassForm : AbstractFormInitializer
    {
        // Passes the application to AbstractFormInitializer and adds no logic.
        public ClassForm(SAPbouiCOM.Application application) : base(application)
        {
        }
        // The order matters: the Entity value list is filled first, then ClassManager reads the
        // database data, writes it into the form and appends the empty row.
        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                // Freeze(true) here is always undone by Freeze(false) in the finally block.
                form.Freeze(true); SetComboBoxes(form);
                var entries = ClassManager.GetDatabaseData();
                ClassManager.LoadData(form, entries);
                // Because this comes last, the empty row follows the loaded entries.
                ClassManager.AddEmptyRow(form);
            }
            catch (Exception ex)
            {
                // The exception message is shown with the exception attached. Nothing is rethrown,
                // so whatever was already loaded stays on the form.
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                // Showing the form in finally makes it appear even when loading failed.
                form.VisibleEx = true;
                form.Freeze(false);
            }
        }

        // Gets the Entity column through Items, Item, Matrix and Columns, and keeps every COM
        // reference so it can be released afterwards.
        private void SetComboBoxes(SAPbouiCOM.Form form)
        {
            SAPbouiCOM.Items items = form.Items;
            SAPbouiCOM.Item item = items.Item("DataMtx");
            SAPbouiCOM.Matrix matrix = item.Specific as SAPbouiCOM.Matrix;
            SAPbouiCOM.Columns columns = matrix.Columns;
            SAPbouiCOM.Column column = columns.Item("Entity");
            try
            {
                // Cells show only the description of the selected value, not its key.
                column.ExpandType = SAPbouiCOM.BoExpandType.et_DescriptionOnly;
                foreach (KeyValuePair<string, string> entity in PlantMaintenanceTools.GetPmEntities())
                {
                    // The key is stored in the cell and the value is the description shown for it.
                    column.ValidValues.Add(entity.Key, entity.Value);
                }
            }
            finally
            {
                // The release order runs from the column back to the Items collection.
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
