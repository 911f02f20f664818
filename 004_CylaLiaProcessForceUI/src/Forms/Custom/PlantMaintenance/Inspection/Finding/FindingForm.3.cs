/*
 * Sets up the inspection finding form, which holds header rows plus child class data.
 * InitializeForm freezes the form and reads the data once through FindingManager. It passes that
 * same object first to the header loader and then to the child loader, then appends an empty
 * header row. Any exception in those steps is caught and displayed, and finally always shows and
 * unfreezes the form. The nested classes are empty holders naming the form's areas: header and
 * class controls, and data tables for header, class, all-class and deleted rows.
 */
using CylaLia.ProcessForce.API.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using RequiredLicenceType = CylaLia.ProcessForce.API.Licencing.RequiredLicenceType;
using SAPbouiCOM;
using static PostSharp.Patterns.Diagnostics.LoggingExpressions;
using CylaLia.Core.UI.Forms.Events;
using CylaLia.Core.UI.Utility;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.Inspection.Finding
{
    /// <summary>
    /// Log is PostSharp's logging aspect applied to the class. LoadForm names the form type, its
    /// XML layout path and the Standard and Project licence types.
    /// </summary>
    [Log]
    [LoadForm("DORBEFEN_InsFind", "UI/Forms/Custom/PlantMaintenance/Inspection/Finding/FindingForm.xml", new[] { "DORBEFEN_InsFind" }, RequiredLicenceType.Standard, RequiredLicenceType.Project)]
    class FindingForm : AbstractFormInitializer
    {
        // Passes the application object to the base initializer and keeps nothing else.
        public FindingForm(SAPbouiCOM.Application application) : base(application) { }

        public override void InitializeForm(Form form)
        {
            try
            {
                // Redraw is suspended until the finally block calls Freeze(false), which runs on
                // success and on failure alike.
                form.Freeze(true);
                // One read feeds both loaders, so header and child data come from the same
                // snapshot.
                var data = FindingManager.GetDatabaseData();
                FindingManager.LoadHeaderData(form, data);
                // Called after the header load with the same data object. If LoadHeaderData
                // throws, child data is never loaded.
                FindingManager.LoadAllChildData(form, data);
                // Only the header grid gets a blank row, and only after both loads have finished.
                // Any earlier exception skips it.
                FindingManager.AddEmptyHeaderRow(form);
            }
            catch (System.Exception ex)
            {
                // Catches failures from any of the four calls. The message is displayed and the
                // exception is registered, and the method returns without rethrowing.
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                // Showing the form in finally means a partly loaded form is still displayed after
                // an error. It is made visible before redraw resumes.
                form.VisibleEx = true;
                form.Freeze(false);
            }
        }

        // Empty grouping classes for the header and class grids' controls; the analyzer warnings
        // on them are suppressed one by one.
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Minor Bug", "S3903:Types should be defined in named namespaces", Justification = "<Padinys>")]
        internal class Controls
        {
            [System.Diagnostics.CodeAnalysis.SuppressMessage("Major Bug", "S2094:Classes should not be empty", Justification = "<Padinys>")]
            internal class Header
            {
                [System.Diagnostics.CodeAnalysis.SuppressMessage("Major Bug", "S2094:Classes should not be empty", Justification = "<Padinys>")]
                internal class Columns
                {
                }
            }

            [System.Diagnostics.CodeAnalysis.SuppressMessage("Major Bug", "S2094:Classes should not be empty", Justification = "<Padinys>")]
            internal class Classes
            {
                [System.Diagnostics.CodeAnalysis.SuppressMessage("Major Bug", "S2094:Classes should not be empty", Justification = "<Padinys>")]
                internal class Columns
                {
                }
            }
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Minor Bug", "S3903:Types should be defined in named namespaces", Justification = "<Padinys>")]
        internal class DataSources
        {
            [System.Diagnostics.CodeAnalysis.SuppressMessage("Major Bug", "S2094:Classes should not be empty", Justification = "<Padinys>")]
            internal class UserDataSources
            {
            }

            /// <summary>
            /// Four table groups sit here: header, classes, all classes and deleted data. Each has
            /// an empty Columns holder.
            /// </summary>
            [System.Diagnostics.CodeAnalysis.SuppressMessage("Minor Bug", "S3903:Types should be defined in named namespaces", Justification = "<Padinys>")]
            internal class DataTables
            {
                [System.Diagnostics.CodeAnalysis.SuppressMessage("Major Bug", "S2094:Classes should not be empty", Justification = "<Padinys>")]
                internal class Header
                {
                    [System.Diagnostics.CodeAnalysis.SuppressMessage("Major Bug", "S2094:Classes should not be empty", Justification = "<Padinys>")]
                    internal class Columns
                    {
                    }
                }

                [System.Diagnostics.CodeAnalysis.SuppressMessage("Major Bug", "S2094:Classes should not be empty", Justification = "<Padinys>")]
                internal class Classes
                {
                    [System.Diagnostics.CodeAnalysis.SuppressMessage("Major Bug", "S2094:Classes should not be empty", Justification = "<Padinys>")]
                    internal class Columns
                    {
                    }
                }

                [System.Diagnostics.CodeAnalysis.SuppressMessage("Major Bug", "S2094:Classes should not be empty", Justification = "<Padinys>")]
                internal class AllClasses
                {
                    [System.Diagnostics.CodeAnalysis.SuppressMessage("Major Bug", "S2094:Classes should not be empty", Justification = "<Padinys>")]
                    internal class Columns
                    {
                    }
                }

                [System.Diagnostics.CodeAnalysis.SuppressMessage("Major Bug", "S2094:Classes should not be empty", Justification = "<Padinys>")]
                internal class DeletedData
                {
                    [System.Diagnostics.CodeAnalysis.SuppressMessage("Major Bug", "S2094:Classes should not be empty", Justification = "<Padinys>")]
                    internal class Columns
                    {
                    }
                }
            }
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Minor Bug", "S3903:Types should be defined in named namespaces", Justification = "<Padinys>")]
        internal class ChooseFromLists
        {
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Minor Bug", "S3903:Types should be defined in named namespaces", Justification = "<Padinys>")]
        internal class ContextMenu
        {
        }
    }
}
