namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.UI.Forms.Serialization;
    using CylaLia.Core.UI.Matrix;
    using CylaLia.ProcessForce.License;
    using SAPbouiCOM;

    /// <summary>
    /// Binds this handler to forms of type DORBEFEN_IdgCategory; the string must match the form type
    /// exactly or none of these overrides will run.
    /// </summary>
    [EnableEvent("DORBEFEN_IdgCategory")]
    internal class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Every "Before" override is empty, so each event passes on unchanged and nothing here
        /// blocks it.
        /// </summary>
        public override void OnLostFocusBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnComboSelectBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnDoubleClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
