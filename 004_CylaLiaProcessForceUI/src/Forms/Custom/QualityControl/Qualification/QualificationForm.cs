/*
 * Sets up a form registered through the LoadForm attribute. On initialization it fetches data
 * through QualificationManager, loads it into the form and appends an empty row, all while the
 * form is frozen. Errors are reported rather than thrown, and the form is always shown and
 * unfrozen afterwards.
 */
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.Qualification
{
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Forms;
    using CylaLia.ProcessForce.UI.Forms.General;
    using System;
    using SAPbouiCOM;
    using CylaLia.Core.Exceptions;

    [LoadForm("DORBEFEN_QCQual",
        "UI/Forms/Custom/QualityControl/Qualification/QualificationForm.xml",
        new[]
        {
            "DORBEFEN_OQCQ",
        },
        RequiredLicenceType.QualityControl,
        RequiredLicenceType.Process
    )]
    class QualificationForm : AbstractFormInitializer
    {
        public QualificationForm(SAPbouiCOM.Application application) : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            try
            {
                // Freezing defers redraws while rows are loaded; the finally block undoes it.
                form.Freeze(true);
                var resultList = QualificationManager.GetDatabaseData();
                QualificationManager.LoadData(form, resultList);
                // Added after LoadData, so the empty row follows the loaded rows.
                QualificationManager.AddEmptyRow(form);
            }
            catch (Exception exception)
            {
                // The exception is not rethrown, so callers see initialization as finished and the
                // form still opens.
                ExceptionHandler.RegisterErrorAndDisplay(exception.Message, true, exception);
            }
            finally
            {
                // Runs on success and failure alike; skipping Freeze(false) would leave the form
                // unable to redraw.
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
