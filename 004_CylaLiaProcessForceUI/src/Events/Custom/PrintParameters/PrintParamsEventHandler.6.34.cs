/*
 * Opens the print parameters form when its menu entry is clicked. One model builder is shared by
 * two data-source queries and the form controller. Each query gets an item controller bound to the
 * new form, both lists are filled, and then the controller loads the form. The four form data
 * overrides only pass the event on to the base handler.
 */
using CylaLia.ProcessForce.DB.Queries.PrintParameters;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    using CylaLia.Core.UI.Events;
    using Events;
    using Menu;
    using PostSharp.Patterns.Contracts;
    using PostSharp.Patterns.Diagnostics;
    using SAPbouiCOM.Framework;
    using UI.FormsViews.PrintParameters;
    using UI.FormsViews.PrintParameters.Contracts;

    internal class PrintParamsEventHandler : ApplicationItemEvent
    {
        public override void OnMenuClickBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            // Only the print parameters menu UID triggers this setup. Any other menu click does
            // nothing here, and the base handler is not called.
            if (itemEvent.MenuUID == MenuUIDs.PrintParameters)
            {
                // This one builder instance is handed to both queries and later to the form
                // controller, so all three work on the same model.
                PrintParametersModelBuilder modelBuilder = new PrintParametersModelBuilder();
                ConstructionTypeDataSourceQuery constructionTypeDataQuery = new ConstructionTypeDataSourceQuery(modelBuilder);
                DistributionRuleDataSourceQuery distributionRuleDataQuery = new DistributionRuleDataSourceQuery(modelBuilder);
                base.OnMenuClickBefore(FormUID, ref itemEvent);
                var form = CreateFormObject<IPrintParametersForm>();
                PrintParametersViewModelBuilder viewModelBuilder = new PrintParametersViewModelBuilder();
                PrintParametersFormController controller = new PrintParametersFormController(viewModelBuilder, modelBuilder, form);

                IConstructionTypeItemController constructionTypeItemController = new ConstructionTypeItemController( constructionTypeDataQuery, form);
                // Both item controllers configure their queries before either list is populated,
                // and the form controller's Load runs only after both lists are filled.
                constructionTypeItemController.ConfigureQuery();

                IDistributionRuleItemController distributionRuleItemController = new
                DistributionRuleItemController( distributionRuleDataQuery ,form);
                distributionRuleItemController.ConfigureQuery();

                constructionTypeItemController.Populate();
                distributionRuleItemController.Populate();

                controller.Load( );
            }
        }

        /// <summary>
        /// This override and the three below it simply forward the event to the base class.
        /// </summary>
        public override void OnFormDataAddBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormDataAddBefore(FormUID, ref itemEvent);
        }

        public override void OnFormDataUpdateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormDataUpdateBefore(FormUID, ref itemEvent);
        }

        public override void OnFormDataDeleteBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormDataDeleteBefore(FormUID, ref itemEvent);
        }

        public override void OnFormDataLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormDataLoadBefore(FormUID, ref itemEvent);
        }
    }
}
