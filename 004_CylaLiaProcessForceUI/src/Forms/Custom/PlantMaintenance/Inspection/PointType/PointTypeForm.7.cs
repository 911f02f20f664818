/*
 * Prepares the inspection point type form when it opens. PointTypeManager fetches entries, which
 * are loaded into the frozen form before a blank row is appended. Any exception from these steps
 * is reported and swallowed, and the form is shown and unfrozen afterwards in every case.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.Inspection.PointType
{
    /// <summary>
    /// The attribute names the XML layout, one form identifier, and the PlantMaintenance and
    /// ProcessForce licence types for this class.
    /// </summary>
    [LoadForm("UI/Forms/Custom/PlantMaintenance/Inspection/PointType/PointTypeForm.xml", new string[] { "DORBEFEN_InsPntType" }, RequiredLicenceType.PlantMaintenance, RequiredLicenceType.ProcessForce)]
    class PointTypeForm : AbstractFormInitializer
    {
        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);
                var entries = PointTypeManager.GetDatabaseData();
                PointTypeManager.LoadData(form, entries);
                PointTypeManager.AddEmptyRow(form);
            }
            catch (Exception e)
            {
                // After an error the form still opens, holding whatever the steps before the
                // failure put into it.
                ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                form.VisibleEx = true;
                // Unfreezing last, after visibility is set, resumes redraw once the form is shown.
                form.Freeze(false);
            }
        }

        public PointTypeForm(Application application) : base(application)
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
