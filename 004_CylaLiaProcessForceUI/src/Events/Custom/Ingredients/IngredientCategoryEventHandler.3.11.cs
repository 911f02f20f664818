/*
 * Attaches to item events of one form type by overriding five "before" hooks of
 * ApplicationItemEvent with empty bodies. Each leaves the passed event unchanged and does not call
 * the base class's version.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Menu;
using CylaLia.Core.UI.Events.SubEvents;
using CylaLia.ProcessForce.UI.Tools;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Forms;
using CylaLia.Core.UI.Events.Args;
using CylaLia.Core.UI.Events.Components;
using CylaLia.Core.UI.Events.Setup;
using CylaLia.Core.DataBinding;
using CylaLia.Core.UI.Events.DotNetEvents;
using SAPbobsCOM;
using CylaLia.Core.DI.Database.Settings;
using CylaLia.ProcessForce.UI.Tools.Controls;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Themes;
using CylaLia.Core.UI.Themes.FormSettings;
using CylaLia.Core.UI.Themes.ItemSettings;
using CylaLia.Core.UI.Themes.MatrixSettings;
using CylaLia.Core.UI.Themes.TMenu.Components;
using CylaLia.Core.UI.Themes.TMenu;
using CylaLia.Core.UI.Menu.NodeActions;
using System.Windows.Forms;
using Strings = CylaLia.ProcessForce.Localization.Strings;
using CylaLia.ProcessForce.UI.Tools.Forms;
using CylaLia.ProcessForce.Localization;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    /// <summary>
    /// Subscribes this handler to item events of the form type "DORBEFEN_IdgCategory" only; other
    /// forms never reach these overrides.
    /// </summary>
    [EnableEvent("DORBEFEN_IdgCategory")]
    class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Does not call the base method, so any base handling of the matrix collapse step is
        /// skipped for this form.
        /// </summary>
        public override void OnMatrixCollapsePressedBefore(string FormUID, ref PItemEvent itemEvent)
        {

        }

        /// <summary>
        /// Leaves itemEvent unchanged and adds no checks of its own during validation.
        /// </summary>
        public override void OnValidateBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }


        /// <summary>
        /// Adds no work before the matrix loads and skips the base version.
        /// </summary>
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        /// <summary>
        /// Empty, so the data source loads with whatever the event already carries.
        /// </summary>
        public override void OnDataSourceLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        /// <summary>
        /// Does nothing before the form loads; the base hook is not called.
        /// </summary>
        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
