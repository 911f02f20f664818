/*
 * Binds the routing operation relations XML layout to its form type under the service management
 * licence, and on initialization switches one combo box to show descriptions before revealing the
 * form.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Menus;
using SAPbouiCOM;
using Application = SAPbouiCOM.Application;

namespace CylaLia.ProcessForce.UI.Forms.Custom.RoutingOperationRelations
{
    [LoadForm("UI/Forms/Custom/RoutingOperationRelations/RoutingOperationRelationsForm.xml", "DORBEFEN_MOR_OPR_REL", formLicence: RequiredLicenceType.lcServiceManagment)]
    public class RoutingOperationRelationsForm : AbstractFormInitializer
    {
        public RoutingOperationRelationsForm(SAPbouiCOM.Application application) : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(false);
                // DisplayDesc makes the relcbx combo box show each valid value's description
                // instead of its stored value.
                form.Items.Item("relcbx").DisplayDesc = true;
            }
            finally
            {
                // This runs in finally, so the form is still shown and unfrozen if looking up
                // relcbx throws.
                form.Visible = true;
                form.Freeze(false);
            }
        }

        public class Controls
        {
        }

        public class DataSources
        {
            public class Operation
            {
            }
        }
    }
}
