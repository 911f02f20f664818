/*
 * Sets up the inspection method form when it opens. InitializeForm freezes the form, reads the
 * data once through MethodManager, loads it into the form and adds an empty row. In finally it
 * shows and unfreezes the form on every path. Exceptions are caught and reported, not rethrown, so
 * a failed load still shows a form. The nested classes are empty holders that group names by form
 * area: controls, user data sources, current and deleted data tables, choose-from lists and
 * context menu.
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

namespace CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.Inspection.Method
{
    /// <summary>
    /// Log applies PostSharp logging to the class. LoadForm names this form's type, its XML layout
    /// path and the Standard and Project licence types.
    /// </summary>
    [Log]
    [LoadForm("DORBEFEN_InsMethod", "UI/Forms/Custom/PlantMaintenance/Inspection/Method/MethodForm.xml", new[] { "DORBEFEN_InsMethod" }, RequiredLicenceType.Standard, RequiredLicenceType.Project)]
    class MethodForm : AbstractFormInitializer
    {
        // Only forwards the application object to the base initializer.
        public MethodForm(SAPbouiCOM.Application application) : base(application) { }

        public override void InitializeForm(Form form)
        {
            try
            {
                // Freeze stays on until finally resets it, which also happens when loading throws.
                form.Freeze(true);
                // The single data read is the only input LoadData receives.
                var data = MethodManager.GetDatabaseData();
                MethodManager.LoadData(form, data);
                // Comes after LoadData, so the blank row joins rows already on the form. An
                // exception in either earlier call skips it.
                MethodManager.AddEmptyRow(form);
            }
            catch (System.Exception ex)
            {
                // Handles any failure of the three calls by displaying its message and registering
                // the exception, then returns normally.
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                // Visibility is set in finally before unfreezing, so the form appears even when
                // loading failed.
                form.VisibleEx = true;
                form.Freeze(false);
            }
        }

        // Empty nested classes that give the form a fixed naming layout; each suppresses the
        // analyzer rule it would otherwise trip.
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Minor Bug", "S3903:Types should be defined in named namespaces", Justification = "<Padinys>")]
        internal class Controls
        {
            [System.Diagnostics.CodeAnalysis.SuppressMessage("Major Bug", "S2094:Classes should not be empty", Justification = "<Padinys>")]
            internal class Data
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

            [System.Diagnostics.CodeAnalysis.SuppressMessage("Minor Bug", "S3903:Types should be defined in named namespaces", Justification = "<Padinys>")]
            internal class DataTables
            {
                [System.Diagnostics.CodeAnalysis.SuppressMessage("Major Bug", "S2094:Classes should not be empty", Justification = "<Padinys>")]
                internal class Data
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
