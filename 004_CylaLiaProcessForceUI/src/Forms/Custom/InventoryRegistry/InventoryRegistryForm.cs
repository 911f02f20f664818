/*
 * Initializes the inventory registry form by creating an Inventory_Register document through the
 * UDO factory and having it load its state from the form. The form stays frozen during the load.
 * Any exception is shown on the status bar and registered with the exception handler rather than
 * rethrown. The finally block always shows and then unfreezes the form. The nested Controls,
 * DataSources, ChooseFromLists and ContextMenuItems classes are empty.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.InventoryRegister;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.InventoryRegistry
{
    [LoadForm(InventoryRegistryForm.uid, "UI/Forms/Custom/InventoryRegistry/DORBEFEN_InventoryRegistryForm.xml", new string[] { "DORBEFEN_OIRG" })]
    internal class InventoryRegistryForm : AbstractFormInitializer
    {
        public const string uid = "DORBEFEN_InvReg";

        public InventoryRegistryForm(Application application) : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            try
            {
                // The factory result is cast through IInventoryRegister to UIUDOBean with "as", so
                // a mismatch gives null and the LoadFromForm call throws into the catch below.
                form.Freeze(true);
                (CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Inventory_Register) as IInventoryRegister as UIUDOBean).LoadFromForm(form);
            }
            catch (System.Exception e)
            {
                // Shows the localized init-error message with the exception text, then records the
                // same error with the central handler.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", e.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                // Made visible before unfreezing, so the form appears once with its loaded content
                // drawn in a single redraw.
                form.Visible = true;
                form.Freeze(false);
            }
        }

        public class Controls
        {

        };

        public class DataSources
        {
            public class DataTables
            {
            };
            public class DbDataSources
            {
            };
            public class UserDataSources
            {
            };
        };

        public class ChooseFromLists
        {
        };

        public class ContextMenuItems
        {
        };
    };
}
