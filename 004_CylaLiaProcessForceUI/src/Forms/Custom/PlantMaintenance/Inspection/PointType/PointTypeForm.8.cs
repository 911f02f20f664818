/*
 * Registers the point type form's XML layout, form type and licence types, and fills the form when
 * it opens. InitializeForm gets the rows from PointTypeManager, loads them into the form and
 * appends one blank row while repainting is suspended. The grouping classes for controls, data
 * sources, choose-from-lists and context menu carry no members here.
 */
using System;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using SAPbouiCOM;


namespace CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.Inspection.PointType
{
    [LoadForm("UI/Forms/Custom/PlantMaintenance/Inspection/PointType/PointTypeForm.xml", new[] { "DORBEFEN_InsPntType" }, RequiredLicenceType.PlantMaintenance, RequiredLicenceType.Standard)]
    internal class PointTypeForm : AbstractFormInitializer
    {
        public PointTypeForm(SAPbouiCOM.Application application) : base(application) { }
        public override void InitializeForm(Form form)
        {
            try
            {
                // Suspends repainting so that the form is redrawn only once, after the rows and
                // the blank row are added.
                form.Freeze(true);

                var data = PointTypeManager.GetDatabaseData();
                PointTypeManager.LoadData(form, data);
                PointTypeManager.AddEmptyRow(form);
            }
            catch (Exception ex)
            {
                // An error is shown to the user and not passed on, so the steps after the failing
                // one are skipped but the form still opens.
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                // Executes whether or not loading failed. It makes the form visible first and then
                // resumes repainting.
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
