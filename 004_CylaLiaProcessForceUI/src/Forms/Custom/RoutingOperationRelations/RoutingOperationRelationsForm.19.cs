/*
 * Registers the routing operation relations form, which is loaded from XML through its menu entry.
 * On initialization it sets the relation combo box to show descriptions, then makes the form
 * visible.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Users;
using CylaLia.ProcessForce.UI.Common;

namespace CylaLia.ProcessForce.UI.Forms.Custom.RoutingOperationRelations
{
    using SAPbouiCOM;

    [LoadForm(FormUID: "DORBEFEN_RtgOprRel", FormFileName: "UI/Forms/Custom/RoutingOperationRelations/RoutingOperationRelationsForm.xml", ProcessOnlyOnce: false, MenuUIDs: "DORBEFEN_MOR_OPR_REL", UsedLicences: new[] { RequiredLicenceType.ProductionDivison })]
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
                // DisplayDesc makes the combo box show each valid value's description instead of
                // its stored value.
                form.Items.Item("relcbx").DisplayDesc = true;
            }
            finally
            {
                // This sits in finally so the form is still shown and unfrozen if the item lookup
                // throws, for example when the XML has no "relcbx" item.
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
