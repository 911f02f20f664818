/*
 * Sets up the routing operation relations form loaded from the XML layout named in its LoadForm
 * attribute. Initialization switches the relation combo box to show descriptions, then makes the
 * form visible.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using SAPbouiCOM;
using Column = SAPbouiCOM.Column;
using ComboBox = SAPbouiCOM.ComboBox;
using DataTable = SAPbouiCOM.DataTable;
using Form = SAPbouiCOM.Form;
using Item = SAPbouiCOM.Item;

namespace CylaLia.ProcessForce.UI.Forms.Custom.RoutingOperationRelations
{
    [LoadForm("DORBEFEN_RtgOprRel",
            "UI/Forms/Custom/RoutingOperationRelations/RoutingOperationRelationsForm.xml",
            new string[] { "DORBEFEN_MOR_OPR_REL" },
            RequiredLicenceType.PSbaseSine, RequiredLicenceType.PF)]
    public class RoutingOperationRelationsForm : AbstractFormInitializer
    {
        public RoutingOperationRelationsForm(Application application) : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            try {
                form.Freeze(false);
                // DisplayDesc makes the combo box show each valid value's description instead of
                // its stored value.
                form.Items.Item("relcbx").DisplayDesc = true;
            }
            finally {
                // Running in finally means the form is shown and unfrozen even when the item
                // lookup throws, for example when the layout has no item named relcbx.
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
