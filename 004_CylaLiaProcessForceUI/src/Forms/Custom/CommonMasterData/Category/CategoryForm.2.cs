/*
 * Prepares an SAP Business One form for category master data. On initialization the form is
 * frozen, the Entity column of the DataMtx matrix gets plant-maintenance entities as its combo
 * values, stored category rows are loaded through CategoryManager, and an empty row is appended.
 * The form is then shown and unfrozen whether or not a step failed. The nested classes hold
 * nothing but constructors.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Tools;
using SAPbouiCOM;
using Application = SAPbouiCOM.Application;

namespace CylaLia.ProcessForce.UI.Forms.Custom.CommonMasterData.Category

{
    /// <summary>
    /// Binds this initializer to the form's XML layout, the listed name, and the full and standard
    /// user licence types.
    /// </summary>
    [LoadForm("UI/Forms/Custom/CommonMasterData/Category/CategoryForm.xml", new string[] { "DORBEFEN_Category" }, RequiredLicenceType.FullUser, RequiredLicenceType.StandardUser)]
    class CategoryForm : AbstractFormInitializer
    {
        public CategoryForm(Application application) : base(application)
        {
        }

        // The combo values are filled before any rows are loaded, and the empty row is added only
        // after the database items.
        public override void InitializeForm(Form form)
        {
            try
            {
                // Freezing stops redrawing while the matrix is filled; the finally block always
                // lifts it, even after an exception.
                form.Freeze(true);
                SetComboBoxes(form);
                List<CategoryEntry> items = CategoryManager.GetDatabaseData();
                CategoryManager.LoadData(form, items);
                CategoryManager.AddEmptyRow(form);

            }
            catch (Exception e)
            {
                // The error is registered and displayed instead of rethrown, so the form still
                // opens, possibly with only part of its data.
                ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                form.VisibleEx = true;
                form.Freeze(false);
            }
        }
        
        private void SetComboBoxes(Form form)
        {
            // Each COM object along the path to the column is kept in its own variable so that the
            // finally block can release it.
            Items items = form.Items;
            Item item = items.Item("DataMtx");
            Matrix matrix = item.Specific as Matrix;
            Columns columns = matrix.Columns;
            Column column = columns.Item("Entity");
            try
            {
                // The combo shows each value's description rather than its key.
                column.ExpandType = BoExpandType.et_DescriptionOnly;
                
                // Each entity becomes one combo entry, using its Key as the value and its Value as
                // the description.
                foreach (var entity in PlantMaintenanceTools.GetPmEntities())
                {
                    column.ValidValues.Add(entity.Key, entity.Value);
                }
            }
            finally
            {
                // The objects are released in the reverse order from how they were obtained,
                // starting with the column.
                Memory.ReleaseComObject(column);
                Memory.ReleaseComObject(columns);
                Memory.ReleaseComObject(matrix);
                Memory.ReleaseComObject(item);
                Memory.ReleaseComObject(items);
            }
        }
        
        internal class Controls
        {
            public Controls()
            {
            }

            internal class Data
            {
                public Data()
                {
                }

                internal class Columns
                {
                    public Columns()
                    {
                    }
                }
            }
        }

        internal class DataSources
        {
            public DataSources()
            {
            }

            internal class UserDataSources
            {
                public UserDataSources()
                {
                }
            }

            internal class DataTables
            {
                public DataTables()
                {
                }

                internal class Data
                {
                    public Data()
                    {
                    }

                    internal class Columns
                    {
                        public Columns()
                        {
                        }
                    }
                }

                internal class DeletedData
                {
                    public DeletedData()
                    {
                    }

                    internal class Columns
                    {
                        public Columns()
                        {
                        }
                    }
                }
            }
        }

        internal class ContextMenu
        {
            public ContextMenu()
            {
            }
        }

        internal class ChooseFromLists
        {
            public ChooseFromLists()
            {
            }
        }
    }
}
