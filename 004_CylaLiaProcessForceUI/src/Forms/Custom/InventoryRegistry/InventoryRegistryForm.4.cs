/*
 * Initializes the inventory registry form on load. It creates an inventory register document
 * through the UDO factory and lets that document fill the form through LoadFromForm. The form is
 * frozen while loading and, whatever happens, made visible and unfrozen afterwards. A load failure
 * is shown on the status bar and recorded rather than rethrown, so the form still opens.
 */
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Processes;

using System;
using CylaLia.ProcessForce.API.Documents.InventoryRegister;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Diagnostics.Log;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Tools;

namespace CylaLia.ProcessForce.UI.Forms.Custom.InventoryRegistry
{

    /// <summary>
    /// Registered for the form type "DORBEFEN_OIRG" and loaded only when both the Manufacturing and
    /// Basic licence types are present.
    /// </summary>
    [LoadForm("UI/Forms/Custom/InventoryRegistry/DORBEFEN_InventoryRegistryForm.xml", new string[] { "DORBEFEN_OIRG" }, RequiredLicenceType.Manufacturing, RequiredLicenceType.Basic)]
    class InventoryRegistryForm : AbstractFormInitializer
    {
        public InventoryRegistryForm(SAPbouiCOM.Application application)
            : base(application)
        {
        }
        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                // Paired with Freeze(false) in finally, so the form is unfrozen on both success
                // and failure.
                form.Freeze(true);
                // The "as" cast yields null if the created object is not an IInventoryRegister.
                // The following call then throws a NullReferenceException, which the catch handles
                // like any other error.
                var manager = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.InventoryRegister) as IInventoryRegister;
                manager.LoadFromForm(form);
            }
            catch (Exception ex)
            {
                // Shows the message keyed "DORBEFEN_ProcessForceForm_FormInitError", passing the
                // exception text as its only format argument.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", new object[] { ex.Message });
                // Also records the error along with the exception object. The exception is not
                // rethrown, so InitializeForm returns normally.
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // Reached after success or failure, so the form is always shown and then released
                // from the freeze set at the start.
                form.Visible = true;
                form.Freeze(false);
            }
        }

        // Controls, DataSources with its nested DataTables, DbDataSources and UserDataSources,
        // ChooseFromLists and ContextMenuItems each declare only an empty public constructor and
        // define no identifiers.
        public class Controls
        {
            public Controls()
            {
            }
        }

        public class DataSources
        {
            public DataSources()
            {
            }

            public class DataTables
            {
                public DataTables()
                {
                }
            }

            public class DbDataSources
            {
                public DbDataSources()
                {
                }
            }

            public class UserDataSources
            {
                public UserDataSources()
                {
                }
            }
        }

        public class ChooseFromLists
        {
            public ChooseFromLists()
            {
            }
        }

        public class ContextMenuItems
        {
            public ContextMenuItems()
            {
            }
        }
    }
}
