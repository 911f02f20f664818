/*
 * Sets up the inspection method form when it opens. MethodManager reads the stored entries and
 * loads them into the form, and then a blank row is added. The whole load runs with the form
 * frozen. The form is made visible and unfrozen in a finally block, so an exception during loading
 * never leaves it hidden or stuck.
 */
using CylaLia.Core.UI.Forms;
using SAPbobsCOM;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Exceptions;

namespace CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.Inspection.Method
{
    /// <summary>
    /// Ties this initializer to its XML layout and form type and requires both licence types.
    /// </summary>
    [LoadForm("UI/Forms/Custom/PlantMaintenance/Inspection/Method/MethodForm.xml", new[] { "DORBEFEN_InsMethod" }, RequiredLicenceType.PlantMaintenance, RequiredLicenceType.ProcessForce)]
    internal class MethodForm : AbstractFormInitializer
    {
        public MethodForm(Application application) : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            try
            {
                // Keeps the form from redrawing while rows are inserted; undone in the finally
                // block.
                form.Freeze(true);

                List<MethodEntry> entries = MethodManager.GetDatabaseData();
                MethodManager.LoadData(form, entries);
                // Runs after LoadData so the blank row for new input comes after all stored rows.
                MethodManager.AddEmptyRow(form);
            }
            catch (Exception E1)
            {
                // Errors are shown to the user here instead of propagating, so showing the form in
                // the finally block still happens.
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(E1.Message, true, E1);
            }
            finally
            {
                form.VisibleEx = true;
                form.Freeze(false);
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

        internal class ChooseFromLists
        {
        }

        internal class ContextMenu
        {
        }
    }
}
