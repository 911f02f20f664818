/*
 * Sets up the inspection finding form when it opens: the form is frozen, one result is fetched
 * through FindingManager, and that same result feeds both the header load and the load of all
 * child data before an empty header row is added. The order matters because each call runs only if
 * the ones before it returned without throwing, since all four share one try block. Any exception
 * goes to the shared error handler and is not rethrown, and the finally block always shows the
 * form and lifts the freeze. The nested classes lay out controls for a header and classes grid,
 * and data tables for header, classes, all classes and deleted data.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.UI.Handlers;
using CylaLia.ProcessForce.UI.Menu;

namespace CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.Inspection.Finding
{
    /// <summary>
    /// Registers this form under the DORBEFEN_InsFind type with its XML layout, and makes both the
    /// Enterprise and ProcessForce licence types required before it loads.
    /// </summary>
    [LoadForm("DORBEFEN_InsFind", "UI/Forms/Custom/PlantMaintenance/Inspection/Finding/FindingForm.xml", new string[] { "DORBEFEN_InsFind" }, RequiredLicenceType.Enterprise, RequiredLicenceType.ProcessForce)]
    class FindingForm : CylaLia.Core.UI.Forms.AbstractFormInitializer
    {
        public FindingForm(SAPbouiCOM.Application application) : base(application)
        {
        }

        // Header rows and child rows come from one GetDatabaseData call, so both loaders work from
        // the same snapshot instead of fetching twice.
        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                form.Freeze(true);
                var data = FindingManager.GetDatabaseData();
                FindingManager.LoadHeaderData(form, data);
                // Gets the same data object as LoadHeaderData, after it; if the header load
                // throws, no child data is loaded.
                FindingManager.LoadAllChildData(form, data);
                // The empty row is added to the header only; this method adds no empty row for
                // child data.
                FindingManager.AddEmptyHeaderRow(form);
            }
            catch (Exception ex)
            {
                // Only this handler sees the error; the caller gets a normal return.
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                // Set in finally so the form appears even when loading stopped partway.
                form.VisibleEx = true;
                // Lifting the freeze last keeps it in force while every step above runs, and in
                // finally it cannot be skipped.
                form.Freeze(false);
            }
        }

        // Controls has two branches, Header and Classes, each with a Columns class; all declare
        // only empty constructors.
        internal class Controls
        {
            public Controls()
            {
            }

            internal class Header
            {
                public Header()
                {
                }

                internal class Columns
                {
                    public Columns()
                    {
                    }
                }
            }

            internal class Classes
            {
                public Classes()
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

            /// <summary>
            /// The data tables are Header, Classes, AllClasses and DeletedData, one more than the
            /// controls, since AllClasses has no matching control class here.
            /// </summary>
            internal class DataTables
            {
                public DataTables()
                {
                }

                internal class Header
                {
                    public Header()
                    {
                    }

                    internal class Columns
                    {
                        public Columns()
                        {
                        }
                    }
                }

                internal class Classes
                {
                    public Classes()
                    {
                    }

                    internal class Columns
                    {
                        public Columns()
                        {
                        }
                    }
                }

                internal class AllClasses
                {
                    public AllClasses()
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

        // ChooseFromLists and ContextMenu below hold nothing but an empty constructor.
        internal class ChooseFromLists
        {
            public ChooseFromLists()
            {
            }
        }

        internal class ContextMenu
        {
            public ContextMenu()
            {
            }
        }
    }
}
