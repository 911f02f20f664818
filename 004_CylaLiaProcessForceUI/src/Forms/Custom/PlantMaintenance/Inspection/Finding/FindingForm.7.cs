/*
 * Prepares the inspection finding form when it opens. With redraw frozen, it fetches entries once
 * through FindingManager, fills the header data and then the child data from that same result, and
 * appends a blank header row. Whatever happens, the form is then shown and unfrozen, and a failing
 * step is reported rather than thrown.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.Inspection.Finding
{
    /// <summary>
    /// The attribute ties the class to its XML layout, one form identifier, and both the
    /// PlantMaintenance and ProcessForce licence types.
    /// </summary>
    [LoadForm("UI/Forms/Custom/PlantMaintenance/Inspection/Finding/FindingForm.xml", new string[] { "DORBEFEN_InsFind" }, RequiredLicenceType.PlantMaintenance, RequiredLicenceType.ProcessForce)]
    class FindingForm : AbstractFormInitializer
    {
        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);
                var entries = FindingManager.GetDatabaseData();
                // Header and child data are both filled from the one fetched result, so only a
                // single fetch is made here.
                FindingManager.LoadHeaderData(form, entries);
                FindingManager.LoadAllChildData(form, entries);
                // Only the header gets a blank row, and it is added after both loads.
                FindingManager.AddEmptyHeaderRow(form);
            }
            catch (Exception e)
            {
                ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                // Showing happens before the unfreeze, and both run even after an error.
                form.VisibleEx = true;
                form.Freeze(false);
            }
        }

        public FindingForm(Application application) : base(application)
        {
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
