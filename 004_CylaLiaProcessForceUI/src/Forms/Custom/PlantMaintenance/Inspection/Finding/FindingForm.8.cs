/*
 * Registers the finding form's XML layout, form type and licence types, and fills the form when it
 * opens. InitializeForm reads one data set through FindingManager. It passes that same object
 * first to the header load and then to the child load, and finally appends a blank header row. The
 * nested classes group names for the Header and Classes controls and for the Header, Classes,
 * AllClasses and DeletedData tables, but none holds members here.
 */
using System;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using SAPbouiCOM;


namespace CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.Inspection.Finding
{
    [LoadForm("UI/Forms/Custom/PlantMaintenance/Inspection/Finding/FindingForm.xml", new[] { "DORBEFEN_InsFind" }, RequiredLicenceType.PlantMaintenance, RequiredLicenceType.Standard)]
    internal class FindingForm : AbstractFormInitializer
    {
        public FindingForm(SAPbouiCOM.Application application) : base(application) { }
        public override void InitializeForm(Form form)
        {
            try
            {
                // Keeps the form from repainting until the header rows, child rows and blank row
                // are all in place.
                form.Freeze(true);

                var data = FindingManager.GetDatabaseData();
                FindingManager.LoadHeaderData(form, data);
                // Runs after the header load and reads the same data object, so both levels come
                // from one database read.
                FindingManager.LoadAllChildData(form, data);
                FindingManager.AddEmptyHeaderRow(form);
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                // Runs even after an error has been displayed, so the form is always shown and
                // unfrozen. VisibleEx is set before the form is thawed.
                form.VisibleEx = true;
                form.Freeze(false);
            }
        }

        internal class Controls
        {
            internal class Header
            {
                internal class Columns
                {
                }
            }

            internal class Classes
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
                internal class Header
                {
                    internal class Columns
                    {
                    }
                }

                internal class Classes
                {
                    internal class Columns
                    {
                    }
                }

                internal class AllClasses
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
