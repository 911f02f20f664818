/*
 * Declares the routing operation relations form with its XML layout and the Manufacturing and
 * Basic licence types. Initialization switches the "relcbx" combo box to display descriptions,
 * then shows and unfreezes the form.
 */
using CylaLia.Core;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using SAPbouiCOM;
namespace CylaLia.ProcessForce.UI.Forms.Custom.RoutingOperationRelations
{
    [LoadForm("DORBEFEN_RtgOprRel", @"UI/Forms/Custom/RoutingOperationRelations/RoutingOperationRelationsForm.xml", new string[]
    {
        "DORBEFEN_MOR_OPR_REL"
    }, RequiredLicenceType.Manufacturing, RequiredLicenceType.Basic)]
    public class RoutingOperationRelationsForm : AbstractFormInitializer
    {
        public RoutingOperationRelationsForm(Application application) : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(false);
                // DisplayDesc makes the combo box show each valid value's description rather than
                // its stored value.
                form.Items.Item("relcbx").DisplayDesc = true;
            }
            finally
            {
                // Placed in finally so the form is shown and unfrozen even if looking up "relcbx"
                // throws.
                form.Visible = true;
                form.Freeze(false);
            }
        }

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

            public class Operation
            {
                public Operation()
                {
                }
            }
        }
    }
}
