/*
 * Prepares the inspection condition form when it opens. With redraw frozen, it fetches entries
 * through ConditionManager, loads them into the form and appends a blank row, then shows and
 * unfreezes the form whatever happened. A failing step is reported instead of thrown, so the form
 * still opens.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.Inspection.Condition
{
    [LoadForm("UI/Forms/Custom/PlantMaintenance/Inspection/Condition/ConditionForm.xml", new string[] { "DORBEFEN_InsCond" }, RequiredLicenceType.PlantMaintenance, RequiredLicenceType.ProcessForce)]
    class ConditionForm : AbstractFormInitializer
    {
        public override void InitializeForm(Form form)
        {
            try
            {
                // Freezing stops redraw while rows are filled; because it sits inside the try, the
                // finally block undoes it on every path.
                form.Freeze(true);
                var entries = ConditionManager.GetDatabaseData();
                ConditionManager.LoadData(form, entries);
                ConditionManager.AddEmptyRow(form);
            }
            catch (Exception e)
            {
                // If fetching fails, loading and the blank row are skipped, and the form opens
                // without them after the error is shown.
                ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                form.VisibleEx = true;
                form.Freeze(false);
            }
        }

        public ConditionForm(Application application) : base(application)
        {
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
