/*
 * Sets up the routing operation relations form. It switches the relcbx combo box to show
 * descriptions and then shows the form.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;

namespace CylaLia.ProcessForce.UI.Forms.Custom.RoutingOperationRelations
{
    [LoadForm("DORBEFEN_RtgOprRel", "UI/Forms/Custom/RoutingOperationRelations/RoutingOperationRelationsForm.xml", new[] { "DORBEFEN_MOR_OPR_REL" }, RequiredLicenceType.Scrap, RequiredLicenceType.CoProducts)]
    public class RoutingOperationRelationsForm : AbstractFormInitializer
    {
        public RoutingOperationRelationsForm(SAPbouiCOM.Application application) : base(application)
        {

        }

        public override void InitializeForm(SAPbouiCOM.Form form)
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
                // These steps sit in finally, so the form is shown and unfrozen even if setting
                // the combo box property throws.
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
