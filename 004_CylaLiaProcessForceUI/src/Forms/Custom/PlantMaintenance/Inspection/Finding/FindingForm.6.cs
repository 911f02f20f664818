/*
 * Sets up the inspection finding form when it opens. Entries are read through FindingManager and
 * loaded in two passes: header rows first, then the child data of every entry in one go, so no
 * database round trip is needed when moving between headers. One empty header row is appended at
 * the end. The form stays frozen during all of this and is always shown and unfrozen afterwards,
 * even after an error.
 */
using CylaLia.Core.UI.Forms;
using SAPbobsCOM;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Exceptions;

namespace CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.Inspection.Finding
{
    /// <summary>
    /// Binds this initializer to its XML layout and form type; both licence types are required.
    /// </summary>
    [LoadForm("UI/Forms/Custom/PlantMaintenance/Inspection/Finding/FindingForm.xml", new[] { "DORBEFEN_InsFind" }, RequiredLicenceType.PlantMaintenance, RequiredLicenceType.ProcessForce)]
    internal class FindingForm : AbstractFormInitializer
    {
        public FindingForm(Application application) : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            try
            {
                // Suppresses redraws while both passes fill the form; released in the finally
                // block.
                form.Freeze(true);

                List<FindingEntry> entries = FindingManager.GetDatabaseData();
                // Headers are loaded before children, and both calls take the same entries list,
                // so child data can line up with the header rows already in the form.
                FindingManager.LoadHeaderData(form, entries);
                // Loads the child data for all entries, not only for a selected header.
                FindingManager.LoadAllChildData(form, entries);
                // Appended last so the blank row for a new finding follows every loaded header.
                FindingManager.AddEmptyHeaderRow(form);
            }
            catch (Exception E1)
            {
                // Reading or loading errors are registered and displayed, not rethrown, so the
                // form still becomes visible.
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
