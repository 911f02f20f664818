/*
 * Sets up the inspection finding form when it opens. InitializeForm reads the finding entries once
 * through FindingManager, fills the header data and then the child data from that same list, and
 * appends a blank header row, all while the form is frozen. Exceptions are reported through
 * ExceptionHandler instead of escaping, and the finally block shows and unfreezes the form
 * whatever happened. The nested classes carry the names Header and Classes under Controls, and
 * Header, Classes, AllClasses and DeletedData under DataTables, each declaring only a
 * parameterless constructor.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.Inspection.Finding
{
    /// <summary>
    /// Registered under form type DORBEFEN_InsFind; the form opens only with one of the two listed
    /// licence types, and PostSharp logs each call.
    /// </summary>
    [Log]
    [LoadForm("DORBEFEN_InsFind", "UI/Forms/Custom/PlantMaintenance/Inspection/Finding/FindingForm.xml", new string[] { "DORBEFEN_InsFind" }, RequiredLicenceType.PFProPlus, RequiredLicenceType.ProcessForce)]
    internal class FindingForm : AbstractFormInitializer
    {
        // Keeps no state of its own; the application goes straight to AbstractFormInitializer.
        public FindingForm(Application application) : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            try
            {
                // Freezing before any data is written stops the form from redrawing after every
                // row; the finally block undoes it even when loading throws.
                form.Freeze(true);

                // One database read feeds both loads below; if it throws, no header, child or
                // blank row is written.
                List<FindingEntry> findingEntries = FindingManager.GetDatabaseData();
                FindingManager.LoadHeaderData(form, findingEntries);
                // Receives the same list as LoadHeaderData and runs after it, so header and child
                // data come from a single read and the header data is already in place.
                FindingManager.LoadAllChildData(form, findingEntries);
                // Comes last, so the blank header row is added after all loaded entries and their
                // child data.
                FindingManager.AddEmptyHeaderRow(form);
            }
            catch (Exception ex)
            {
                // Reported instead of rethrown, so control still reaches the finally block.
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                // Set in the finally block, so the form appears even when loading failed, holding
                // whatever was written before the exception.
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
