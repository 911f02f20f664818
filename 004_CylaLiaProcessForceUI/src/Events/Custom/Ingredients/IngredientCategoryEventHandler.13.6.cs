/*
 * Handles item events for the form named in the attribute below, overriding five after-event
 * callbacks of ApplicationItemEvent with empty bodies that do not call the base implementation.
 */
using CylaLia.ProcessForce.UI.Forms;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Common;
using UIEnums = CylaLia.Core.UI.Native.Win32.Enums;
using CylaLia.ProcessForce.Database;
using SAPbobsCOM;
using CylaLia.Core.DataBinding;
using CylaLia.Core.Database;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    /// <summary>
    /// The string given here is the only tie in this class to the form it handles.
    /// </summary>
    [EnableEvent("DORBEFEN_IdgCategory")]
    class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Because base is not called, whatever ApplicationItemEvent does here is skipped for this
        /// form; the same holds for the four overrides below.
        /// </summary>
        public override void OnFormDataAddAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormDataUpdateAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
           public override void OnFormDataDeleteAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
          public override void OnFormDataLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
         public override void OnPickerClickedAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
