/*
 * Registers the routing operation relations form through LoadForm. On initialization it sets the
 * relcbx item to show descriptions, then makes the form visible and unfrozen. The nested Controls
 * and DataSources classes have no members.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Services;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.RoutingOperationRelations
{
    [
        LoadForm("DORBEFEN_RtgOprRel", "UI/Forms/Custom/RoutingOperationRelations/RoutingOperationRelationsForm.xml", new[] { "DORBEFEN_MOR_OPR_REL" }, RequiredLicenceType.Advanced, RequiredLicenceType.Standard)
    ]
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
                // DisplayDesc makes the combo box show the description of the selected valid value
                // instead of its stored value.
                form.Items.Item("relcbx").DisplayDesc = true;

            }
            finally
            {
                // Runs even when the item lookup throws, so the form is still shown and unfrozen
                // before the exception propagates.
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
