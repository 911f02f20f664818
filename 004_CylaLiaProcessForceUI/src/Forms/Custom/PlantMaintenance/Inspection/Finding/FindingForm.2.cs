/*
 * Loads and shows the DORBEFEN_InsFind form, filling a header level and a child level from a
 * single data set. InitializeForm freezes the form and takes the list from
 * FindingManager.GetDatabaseData. It passes that list first to LoadHeaderData and then to
 * LoadAllChildData, and finally calls AddEmptyHeaderRow. Failures go to ExceptionHandler instead
 * of propagating, and the finally block makes the form visible and unfrozen. Under Controls sit
 * Header and Classes; under DataSources.DataTables sit Header, Classes, AllClasses and
 * DeletedData.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.Inspection.Finding
{
    /// <summary>
    /// Opens the form with the unique ID DORBEFEN_InsFind from its XML layout, and only when one of
    /// the two listed licence types is held.
    /// </summary>
    [LoadForm("DORBEFEN_InsFind", "UI/Forms/Custom/PlantMaintenance/Inspection/Finding/FindingForm.xml", new string[] { "DORBEFEN_InsFind" }, RequiredLicenceType.Professional, RequiredLicenceType.FactoryCoordinator)]
    class FindingForm : AbstractFormInitializer
    {
        // The Application is handed to AbstractFormInitializer unchanged; no fields are set here.
        public FindingForm(Application application) : base(application)
        {
        }

        // The PostSharp LogMethod aspect logs calls to this method; since the catch below swallows
        // exceptions, a failed load still looks like a normal return to the aspect.
        [LogMethod]
        public override void InitializeForm(Form form)
        {
            try
            {
                // Freezing holds back redrawing while both levels are filled; the finally block
                // issues the matching Freeze(false) whether or not loading succeeds.
                form.Freeze(true);
                var list = FindingManager.GetDatabaseData();
                // The same list feeds both loaders, so header and child data come from one
                // GetDatabaseData call; header data is loaded before child data.
                FindingManager.LoadHeaderData(form, list);
                FindingManager.LoadAllChildData(form, list);
                // Only the header level gets an empty row; this call runs after both loaders and
                // is skipped if any earlier step throws.
                FindingManager.AddEmptyHeaderRow(form);
            }
            catch (System.Exception ex)
            {
                // Passes the message and the exception object with logException set; the exception
                // is not rethrown, so InitializeForm returns normally to its caller.
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, logException: true, ex: ex);
            }
            finally
            {
                // Runs after success or failure, so the form is shown with whatever was loaded
                // before an error; it is made visible while still frozen and unfrozen on the next
                // line.
                form.VisibleEx = true;
                form.Freeze(false);
            }
        }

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

                /// <summary>
                /// AllClasses stands beside Classes under DataTables, with its own Columns class,
                /// while Controls has no AllClasses entry.
                /// </summary>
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
