/*
 * Sets up the inspection point-type form when it opens. InitializeForm freezes the form and
 * fetches data once through PointTypeManager. It loads that data into the form, then appends a
 * blank row. Whatever happens, finally makes the form visible and unfreezes it. Exceptions from
 * the load are caught and displayed, not thrown on. The nested classes are empty holders naming
 * the form's areas: controls, user data sources, current and deleted data tables, choose-from
 * lists and context menu.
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

namespace CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.Inspection.PointType
{
    /// <summary>
    /// PostSharp's Log aspect adds logging to the class. LoadForm names the form type, the XML
    /// layout path and the Standard and Project licence types.
    /// </summary>
    [Log]
    [LoadForm("DORBEFEN_InsPntType", "UI/Forms/Custom/PlantMaintenance/Inspection/PointType/PointTypeForm.xml", new[] { "DORBEFEN_InsPntType" }, RequiredLicenceType.Standard, RequiredLicenceType.Project)]
    class PointTypeForm : AbstractFormInitializer
    {
        // Forwards the application object to the base initializer and sets nothing else.
        public PointTypeForm(SAPbouiCOM.Application application) : base(application) { }

        public override void InitializeForm(Form form)
        {
            try
            {
                // Redraw is held off while rows are written; finally reverses it on every path.
                form.Freeze(true);
                // Fetched once; this object is the sole input to LoadData.
                var data = PointTypeManager.GetDatabaseData();
                PointTypeManager.LoadData(form, data);
                // Runs only after LoadData succeeds, so the blank row follows the loaded rows. A
                // throw in either earlier call skips it.
                PointTypeManager.AddEmptyRow(form);
            }
            catch (System.Exception ex)
            {
                // Failures from any of the three calls end here. The message is shown, the
                // exception is registered, and the method returns without rethrowing.
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                // Made visible before Freeze(false), and inside finally, so even a failed load
                // leaves the form on screen.
                form.VisibleEx = true;
                form.Freeze(false);
            }
        }

        // These nested classes hold no members. They give the form a fixed naming tree, and each
        // suppresses the analyzer rule it would trip.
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
