/*
 * Declares the routing operation relations form through LoadForm; initialization sets the relation
 * combo box to show descriptions, then makes the form visible.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.RoutingOperationRelations
{
    [LoadForm("DORBEFEN_RtgOprRel", "UI/Forms/Custom/RoutingOperationRelations/RoutingOperationRelationsForm.xml", new[] { "DORBEFEN_MOR_OPR_REL" }, RequiredLicenceType.BasicPlus, RequiredLicenceType.Basic)]
    public class RoutingOperationRelationsForm : AbstractFormInitializer
    {
        public RoutingOperationRelationsForm(Application application) : base(application) { }

        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(false);
                // DisplayDesc makes the combo box show each valid value's description instead of
                // its stored value.
                form.Items.Item("relcbx").DisplayDesc = true;
            }
            finally
            {
                // In finally, so the form is still shown and unfrozen if the item lookup throws.
                form.Visible = true;
                form.Freeze(false);
            }
        }
        public class DataSources
        {
            public DataSources() { }
            public class Operation { public Operation() { } }
        }
        public class Controls
        {
            public Controls() { }
        }
    }
}
