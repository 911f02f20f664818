/*
 * Prepares the class master-data form when it opens. Under a freeze, the Entity column of matrix
 * DataMtx first gets its combo values from PlantMaintenanceTools.GetPmEntities. Rows from
 * ClassManager.GetDatabaseData are then loaded into the form, and ClassManager.AddEmptyRow appends
 * a blank row after them. Any exception goes to ExceptionHandler for registering and display. The
 * finally block shows and unfreezes the form whether or not loading succeeded.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Menu;
using CylaLia.ProcessForce.API.Tools;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using Application = SAPbouiCOM.Application;

namespace CylaLia.ProcessForce.UI.Forms.Custom.CommonMasterData.Class
{
    /// <summary>
    /// Registered for DORBEFEN_Class and gated on the CommonMasterData licence.
    /// </summary>
    [LoadForm(@"UI/Forms/Custom/CommonMasterData/Class/ClassForm.xml", new[] { "DORBEFEN_Class" }, RequiredLicenceType.CommonMasterData, RequiredLicenceType.None)]
    internal class ClassForm : AbstractFormInitializer
    {
        public ClassForm(Application application)
            : base(application)
        {
        }

        // The combo values are set before LoadData, so the Entity column already holds them when
        // rows are filled. The blank row is added last and therefore follows the loaded rows.
        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                form.Freeze(true);
                SetComboBoxes(form);
                List<ClassEntry> data = ClassManager.GetDatabaseData();

                ClassManager.LoadData(form, data);
                ClassManager.AddEmptyRow(form);
            }
            catch (Exception e)
            {
                // A failure at any step skips all later steps. The form can then open without
                // combo values, without rows or without the blank row, depending on where the
                // error occurred.
                ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                form.VisibleEx = true;
                // The form is shown before it is unfrozen, in the finally block, so it opens even
                // after an error.
                form.Freeze(false);
            }
        }

        private void SetComboBoxes(SAPbouiCOM.Form form)
        {
            SAPbouiCOM.Items items = form.Items;

            SAPbouiCOM.Item item = items.Item("DataMtx");
            SAPbouiCOM.Matrix matrix = item.Specific as SAPbouiCOM.Matrix;

            SAPbouiCOM.Columns columns = matrix.Columns;
            SAPbouiCOM.Column entityColumn = columns.Item("Entity");
            // The COM wrappers are fetched from the form down to the column before the try block.
            // The finally block passes them to Memory.ReleaseComObject from the innermost to the
            // outermost, also when adding a value throws.
            try
            {
                entityColumn.ExpandType = global::SAPbouiCOM.BoExpandType.et_DescriptionOnly;

                // Each key/value pair from GetPmEntities becomes one valid value, in the order
                // enumerated: the key is the stored value and the value is its description. Under
                // et_DescriptionOnly, cells display the description.
                foreach (var pmEntity in PlantMaintenanceTools.GetPmEntities())
                {
                    entityColumn.ValidValues.Add(pmEntity.Key, pmEntity.Value);
                }
            }
            finally
            {
                global::CylaLia.Core.DI.Tools.Memory.ReleaseComObject(entityColumn);
                global::CylaLia.Core.DI.Tools.Memory.ReleaseComObject(columns);
                global::CylaLia.Core.DI.Tools.Memory.ReleaseComObject(matrix);
                global::CylaLia.Core.DI.Tools.Memory.ReleaseComObject(item);
                global::CylaLia.Core.DI.Tools.Memory.ReleaseComObject(items);

            }
        }

        // Controls, DataSources and ContextMenu, with their nested classes, hold no members and
        // take no part in initialization.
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
