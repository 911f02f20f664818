/*
 * Sets up the inspection condition form when it opens. InitializeForm asks ConditionManager for
 * the stored entries, writes them into the form and appends a blank row for new input, all while
 * the form is frozen. Any exception during loading is reported through ExceptionHandler instead of
 * escaping, and the form is made visible and unfrozen in every case. The nested classes each
 * declare only a parameterless constructor.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.Inspection.Condition
{
    /// <summary>
    /// Registered under form type DORBEFEN_InsCond; the form opens only with one of the two listed
    /// licence types, and PostSharp logs each call.
    /// </summary>
    [Log]
    [LoadForm("DORBEFEN_InsCond", "UI/Forms/Custom/PlantMaintenance/Inspection/Condition/ConditionForm.xml", new string[] { "DORBEFEN_InsCond" }, RequiredLicenceType.PFProPlus, RequiredLicenceType.ProcessForce)]
    internal class ConditionForm : AbstractFormInitializer
    {
        // Adds no state of its own; the application is simply handed to AbstractFormInitializer.
        public ConditionForm(Application application) : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            try
            {
                // Freezing first keeps the form from redrawing for each row written below; the
                // matching Freeze(false) sits in the finally block so a failure cannot leave it
                // frozen.
                form.Freeze(true);

                // This list is the only input to LoadData; if the read throws, neither LoadData
                // nor AddEmptyRow runs and the form opens without loaded rows or the blank row.
                List<ConditionEntry> conditionEntries = ConditionManager.GetDatabaseData();
                ConditionManager.LoadData(form, conditionEntries);
                // Runs after LoadData, so the blank row is added to a form that already holds the
                // loaded entries.
                ConditionManager.AddEmptyRow(form);
            }
            catch (Exception ex)
            {
                // The error is shown to the user rather than rethrown, so the finally block below
                // still displays the form.
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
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
