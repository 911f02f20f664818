/*
 * Declares a form with its id, XML layout, one listed name and two licence types. Initialization
 * makes one item show descriptions, then shows and unfreezes the form.
 */
namespace CylaLia.ProcessForce.UI.Forms.Custom.RoutingOperationRelations
{
    using CylaLia.Core.Attributes;
    using CylaLia.Core.ChooseFromList;
    using CylaLia.Core.UI;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Forms;
    using SAPbouiCOM;

    /// <summary>
    /// XML -> UI\Forms\Custom\RoutingOperationRelations\RoutingOperationRelationsForm.xml
    /// </summary>
    [LoadForm("DORBEFEN_RtgOprRel", "UI/Forms/Custom/RoutingOperationRelations/RoutingOperationRelationsForm.xml", new string[] { "DORBEFEN_MOR_OPR_REL" }, RequiredLicenceType.ProcessForceStandard, RequiredLicenceType.ProcessForceBase)]
    public class RoutingOperationRelationsForm : AbstractFormInitializer
    {
        public class Controls
        {
        }

        public class DataSources
        {
            public class Operation
            {
            }
        }

        public RoutingOperationRelationsForm(Application application)
            : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(false);
                // The relcbx item shows each value's description rather than its raw value.
                form.Items.Item("relcbx").DisplayDesc = true;
            }
            finally
            {
                // Because this runs in finally, the form is shown and unfrozen even if the relcbx
                // lookup throws, though that exception still leaves the method.
                form.Visible = true;
                form.Freeze(false);
            }
        }
    }
}
