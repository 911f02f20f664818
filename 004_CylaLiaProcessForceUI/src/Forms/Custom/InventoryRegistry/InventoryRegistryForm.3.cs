/*
 * Initializes the inventory registry form by creating an InventoryRegister document through the
 * UDO factory and loading it into the form, with the form frozen while it loads. Any error is
 * reported in the status bar and registered instead of being rethrown. The form is then always
 * shown and unfrozen.
 */
using System;
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Resizing;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Utills;

namespace CylaLia.ProcessForce.UI.Forms.Custom.InventoryRegistry
{
    [LoadForm("UI/Forms/Custom/InventoryRegistry/DORBEFEN_InventoryRegistryForm.xml", new string[] { "DORBEFEN_OIRG" })]
    class InventoryRegistryForm : AbstractFormInitializer
    {
        public InventoryRegistryForm(Application application) : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            try
            {
                // Freezing the form stops it from redrawing on each change while the document
                // loads into it.
                form.Freeze(true);
                (API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.InventoryRegister) as API.Documents.InventoryRegister.IInventoryRegister as API.Core.UIUDOBean).LoadFromForm(form);
            }
            catch (Exception exp)
            {
                // The exception is handled here and not rethrown, so the caller never sees a
                // failed initialization. The user only sees the status-bar message.
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", exp.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(exp.Message, true, exp);
            }
            finally
            {
                // This runs on success and on error alike, so the form always ends up visible and
                // unfrozen.
                form.Visible = true;
                form.Freeze(false);
            }
        }
       

        public class Controls
        {
        }
        
        public class DataSources
        {
            public class DataTables
            {
            }
            public class DbDataSources
            {
            }
            public class UserDataSources
            {
            }
        }
        public class ChooseFromLists
        {
        }
        public class ContextMenuItems
        {
        }
    }
}
