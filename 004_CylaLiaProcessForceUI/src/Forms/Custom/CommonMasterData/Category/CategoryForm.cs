/*
 * Sets up the category form: it fills the Entity combo column of the DataMtx matrix with
 * plant-maintenance entities, then loads stored entries into the form and appends an empty row.
 * All steps run while the form is frozen, and any exception is shown through ExceptionHandler
 * rather than rethrown. The finally block always makes the form visible and unfreezes it. The
 * nested Controls, DataSources, ContextMenu and ChooseFromLists classes have no members.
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
using CylaLia.ProcessForce.UI.Forms.Custom.CommonMasterData.Category;
using CylaLia.Core.UI.Attributes;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Forms.Custom.CommonMasterData.Category
{
    /// <summary>
    /// Registers this initializer for DORBEFEN_Category, requiring the ProcessForce or setup tables
    /// licence.
    /// </summary>
    [LoadForm("DORBEFEN_Category", "UI/Forms/Custom/CommonMasterData/Category/CategoryForm.xml", new string[] { "DORBEFEN_Category" }, RequiredLicenceType.ProcessForce, RequiredLicenceType.ProcessForceSetupTables)]
    class CategoryForm : AbstractFormInitializer
    {
        // Only hands the application to the base initializer and keeps no state of its own.
        public CategoryForm(SAPbouiCOM.Application application) : base(application)
        {
        }
        // The combo values are added before CategoryManager loads rows, so the Entity column
        // already has its value list when the entries are written into the matrix.
        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                // Freezing stops the form from redrawing during the bulk changes below. The
                // matching Freeze(false) is in the finally block, so the form is released even if
                // a step throws.
                form.Freeze(true); SetComboBoxes(form);
                var entries = CategoryManager.GetDatabaseData();
                CategoryManager.LoadData(form, entries);
                // Runs after LoadData, so the empty row comes after the loaded entries.
                CategoryManager.AddEmptyRow(form);
            }
            catch (Exception ex)
            {
                // A failure in any step is reported here and stops the remaining steps, but the
                // form is still shown.
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                // Runs on success and on failure alike, so a failed load still leaves a visible,
                // unfrozen form.
                form.VisibleEx = true;
                form.Freeze(false);
            }
        }

        // Walks from the form to the Entity column one COM object at a time. Each intermediate
        // object is held in its own variable so the finally block can release it.
        private void SetComboBoxes(SAPbouiCOM.Form form)
        {
            SAPbouiCOM.Items items = form.Items;
            SAPbouiCOM.Item item = items.Item("DataMtx");
            SAPbouiCOM.Matrix matrix = item.Specific as SAPbouiCOM.Matrix;
            SAPbouiCOM.Columns columns = matrix.Columns;
            SAPbouiCOM.Column column = columns.Item("Entity");
            try
            {
                // Description-only display makes each cell show the description of its stored key.
                column.ExpandType = SAPbouiCOM.BoExpandType.et_DescriptionOnly;
                foreach (KeyValuePair<string, string> entity in PlantMaintenanceTools.GetPmEntities())
                {
                    // Each entity's Key becomes the stored value and its Value becomes the text
                    // that is shown.
                    column.ValidValues.Add(entity.Key, entity.Value);
                }
            }
            finally
            {
                // Objects are released from the innermost (the column) out to the Items
                // collection, the reverse of the order they were obtained.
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
        internal class ChooseFromLists
        {
        }
    }
}
