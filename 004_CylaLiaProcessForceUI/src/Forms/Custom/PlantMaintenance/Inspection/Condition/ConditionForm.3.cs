/*
 * Sets up the inspection condition form when it opens. InitializeForm freezes the form, reads the
 * data once through ConditionManager, loads it into the form and appends an empty row. It then
 * shows and unfreezes the form whether or not those steps succeeded. Errors are caught and
 * reported instead of being thrown to the caller, so a failed load still leaves a visible form.
 * The nested classes are empty holders that group names by form area: controls, user data sources,
 * data tables for current and deleted rows, choose-from lists and context menu.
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

namespace CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.Inspection.Condition
{
    [Log]
    [LoadForm("DORBEFEN_InsCond", "UI/Forms/Custom/PlantMaintenance/Inspection/Condition/ConditionForm.xml", new[] { "DORBEFEN_InsCond" }, RequiredLicenceType.Standard, RequiredLicenceType.Project)]
    partial class ConditionForm : AbstractFormInitializer
    {
        // Hands the application object to the base initializer; no other state is set here.
        public ConditionForm(SAPbouiCOM.Application application) : base(application) { }

        public override void InitializeForm(Form form)
        {
            try
            {
                // Freezing first suspends redraw while rows are written. The matching
                // Freeze(false) sits in finally, so the form is not left frozen when loading
                // throws.
                form.Freeze(true);
                // Data is read once and the same object goes to LoadData, so the form reflects a
                // single read.
                var data = ConditionManager.GetDatabaseData();
                ConditionManager.LoadData(form, data);
                // Runs after LoadData, so the empty row is added to a form that already holds the
                // loaded rows. If either earlier call throws, this step is skipped.
                ConditionManager.AddEmptyRow(form);
            }
            catch (System.Exception ex)
            {
                // Any exception from the three calls lands here. Its message is displayed, the
                // exception object is passed along for registration, and the method then returns
                // normally.
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                // Set in finally before unfreezing, so the form becomes visible on both the
                // success and the failure path.
                form.VisibleEx = true;
                form.Freeze(false);
            }
        }

        // These nested classes are empty and form a fixed naming tree for the form's areas; each
        // one suppresses the analyzer rule it would trip.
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
