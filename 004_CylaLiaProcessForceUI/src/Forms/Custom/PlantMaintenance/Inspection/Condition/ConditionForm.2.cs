/*
 * Loads and shows the DORBEFEN_InsCond form when it is initialized. InitializeForm freezes the
 * form and takes the list returned by ConditionManager.GetDatabaseData. It hands that list to
 * ConditionManager.LoadData and then calls ConditionManager.AddEmptyRow. Any exception from these
 * steps goes to ExceptionHandler instead of propagating, and the finally block makes the form
 * visible and unfrozen. The nested classes form a tree that mirrors the form's controls and data
 * tables.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.Inspection.Condition
{
    /// <summary>
    /// Opens the form with the unique ID DORBEFEN_InsCond from its XML layout, and only when one of
    /// the two listed licence types is held.
    /// </summary>
    [LoadForm("DORBEFEN_InsCond", "UI/Forms/Custom/PlantMaintenance/Inspection/Condition/ConditionForm.xml", new string[] { "DORBEFEN_InsCond" }, RequiredLicenceType.Professional, RequiredLicenceType.FactoryCoordinator)]
    class ConditionForm : AbstractFormInitializer
    {
        // The Application is passed straight to AbstractFormInitializer; this constructor keeps no
        // state of its own.
        public ConditionForm(Application application) : base(application)
        {
        }

        // LogMethod is the PostSharp diagnostics aspect that logs calls to this method; because
        // the catch below swallows failures, the aspect sees a normal return even when loading
        // fails.
        [LogMethod]
        public override void InitializeForm(Form form)
        {
            try
            {
                // Freezing stops the form redrawing while rows are loaded; the finally block
                // issues the matching Freeze(false) on both the success and the failure path.
                form.Freeze(true);
                var list = ConditionManager.GetDatabaseData();
                ConditionManager.LoadData(form, list);
                // Runs last, after LoadData; if GetDatabaseData or LoadData throws, control jumps
                // to the catch and this call is skipped.
                ConditionManager.AddEmptyRow(form);
            }
            catch (System.Exception ex)
            {
                // Passes both the message and the exception object with logException set; the
                // original exception is not rethrown, so InitializeForm returns to its caller.
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, logException: true, ex: ex);
            }
            finally
            {
                // Runs even after a failure, so the form still appears with whatever was loaded
                // before the error; visibility is set while the form is still frozen, and drawing
                // resumes on the next line.
                form.VisibleEx = true;
                form.Freeze(false);
            }
        }

        internal class Controls
        {
            public Controls()
            {
            }

            internal class Data
            {
                public Data()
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

                internal class Data
                {
                    public Data()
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
                /// DeletedData sits beside Data under DataTables with its own Columns class; like
                /// every nested class here, it has only a constructor.
                /// </summary>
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
