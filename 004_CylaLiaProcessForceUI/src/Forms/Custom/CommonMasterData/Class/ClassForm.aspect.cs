/*
 * Sets up a list form whose matrix rows are kept by ClassManager. While the form is frozen, it
 * fills the Entity column's combo with plant-maintenance entities, reads the stored data, loads it
 * into the form and then calls AddEmptyRow. Any exception is registered and shown to the user. The
 * finally block still makes the form visible and unfreezes it, so the form opens even when loading
 * fails.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using RequiredLicenceType = CylaLia.Core.UI.Attributes.RequiredLicenceType;

namespace CylaLia.ProcessForce.UI.Forms.Custom.CommonMasterData.Class
{
    [LoadForm("DORBEFEN_Class", "UI/Forms/Custom/CommonMasterData/Class/ClassForm.xml", new string[] { "DORBEFEN_Class" }, RequiredLicenceType.CommonMasterData, RequiredLicenceType.Base)]
    internal class ClassForm : AbstractFormInitializer
    {
        public ClassForm(SAPbouiCOM.Application application) : base(application)
        {
        }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                // Freezing stops the form from redrawing while combo values and rows are added;
                // the finally block is what unfreezes it.
                form.Freeze(true);
                SetComboBoxes(form);
                // The data is read first and then handed to LoadData, and AddEmptyRow runs only
                // after the form has been filled.
                var data = ClassManager.GetDatabaseData();
                ClassManager.LoadData(form, data);
                ClassManager.AddEmptyRow(form);
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                // Because this is in finally, the form is shown and unfrozen on success and on
                // error alike; a form left frozen would not redraw.
                form.VisibleEx = true;
                form.Freeze(false);
            }
        }

        // Gets the Entity column of the DataMtx matrix and adds one valid value per entity, using
        // the entity's Key as the value and its Value as the description.
        private void SetComboBoxes(SAPbouiCOM.Form form)
        {
            SAPbouiCOM.Items items = form.Items;
            SAPbouiCOM.Item item = items.Item("DataMtx");
            SAPbouiCOM.Matrix mtx = item.Specific as SAPbouiCOM.Matrix;
            SAPbouiCOM.Columns cols = mtx.Columns;
            SAPbouiCOM.Column col = cols.Item("Entity");
            try
            {
                // With description-only display the user sees the entity text, while the key is
                // what the column stores.
                col.ExpandType = SAPbouiCOM.BoExpandType.et_DescriptionOnly;
                foreach (KeyValuePair<string, string> entiry in CylaLia.ProcessForce.API.Tools.PlantMaintenanceTools.GetPmEntities())
                {
                    col.ValidValues.Add(entiry.Key, entiry.Value);
                }
            }
            finally
            {
                // The COM wrappers are released in the reverse order they were taken, from column
                // back to the Items collection, so they are freed even if adding a value throws.
                Memory.ReleaseComObject(col);
                Memory.ReleaseComObject(cols);
                Memory.ReleaseComObject(mtx);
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
