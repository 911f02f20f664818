/*
 * Sets up the inspection method form when it opens: it freezes the form, fetches method rows
 * through MethodManager, loads them into the form and adds one empty row. All three MethodManager
 * calls share one try block, so an exception in one skips the rest and is handed to the shared
 * error handler rather than rethrown. The finally block makes the form visible and lifts the
 * freeze on every path. The nested classes give a tree of controls, data sources,
 * choose-from-lists and context menu, each holding only a parameterless constructor.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Menu;
using CylaLia.ProcessForce.UI.Handlers;
using CylaLia.ProcessForce.UI.Menu;
using NLog;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.Inspection.Method
{
    /// <summary>
    /// Registers this form under the DORBEFEN_InsMethod type with its XML layout, and makes both the
    /// Enterprise and ProcessForce licence types required before it loads.
    /// </summary>
    [LoadForm("DORBEFEN_InsMethod", "UI/Forms/Custom/PlantMaintenance/Inspection/Method/MethodForm.xml", new string[] { "DORBEFEN_InsMethod" }, RequiredLicenceType.Enterprise, RequiredLicenceType.ProcessForce)]
    class MethodForm : CylaLia.Core.UI.Forms.AbstractFormInitializer
    {
        public MethodForm(SAPbouiCOM.Application application) : base(application)
        {
        }

        // The empty row is added only once LoadData has finished without throwing.
        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                form.Freeze(true);
                // Passed unchecked to LoadData, so how an empty or null result behaves depends on
                // LoadData.
                var methods = MethodManager.GetDatabaseData();
                MethodManager.LoadData(form, methods);
                MethodManager.AddEmptyRow(form);
            }
            catch (Exception ex)
            {
                // The flag true and the exception itself go along with the message; nothing is
                // rethrown, so the caller sees a normal return.
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                // In finally, so the form is shown even if fetching or loading failed.
                form.VisibleEx = true;
                // Matches Freeze(true) above; an exception during loading cannot leave the form
                // frozen.
                form.Freeze(false);
            }
        }

        // Controls contains Data, which contains Columns; each declares only an empty constructor.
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

            /// <summary>
            /// Two tables, Data and DeletedData, each with a Columns class of its own.
            /// </summary>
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

        // Like ContextMenu below, it declares only an empty constructor.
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
