/*
 * Opens the routing operation relations form, sets its relation combo box to show descriptions,
 * then makes the form visible; the nested Controls and DataSources classes are empty.
 */
namespace CylaLia.ProcessForce.UI.Forms.Custom.RoutingOperationRelations
{
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Forms;
    using SAPbouiCOM;

    [LoadForm("DORBEFEN_RtgOprRel", "UI/Forms/Custom/RoutingOperationRelations/RoutingOperationRelationsForm.xml", new string[]
    { Resources.Util.Constants.PERMISSION_PREFIX + "MOR_OPR_REL"}, RequiredLicenceType.ProcessPF, RequiredLicenceType.CorePF)]
    public class RoutingOperationRelationsForm : AbstractFormInitializer
    {
        public RoutingOperationRelationsForm(Application application) : base(application)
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
                // Placed in finally so the form is still shown and unfrozen if the item lookup or
                // the setting throws.
                form.Visible = true;
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Form's controls
        /// </summary>
        public class Controls
        {
        }

        /// <summary>
        /// Form's data sources
        /// </summary>
        public class DataSources
        {
            /// <summary>
            /// Datasource for Operation
            /// </summary>
            public class Operation
            {
            }
        }
    }
}
