/*
 * Handles SAPbouiCOM item events for the form type named in its attribute by deriving from
 * ApplicationItemEvent. The constructor sets two inherited fields. The drag, item-pressed,
 * key-down and got-focus hooks are overridden with empty bodies, so none of them run any handling
 * or call the base method.
 */
using System.Collections.Generic;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.ItemEventTranslation.Abstractions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events.EventArgs.BusinessObject;
using CylaLia.Core.UI.Events.EventArgs.DataEvent;
using CylaLia.ProcessForce.Core.DI;
using CylaLia.ProcessForce.Models;
using CylaLia.ProcessForce.UI.FormsManagement.Business.Production;
using CylaLia.ProcessForce.UI.FormsManagement.Business.Production.Controls;
using CylaLia.ProcessForce.UI.FormsManagement.Interfaces;
using SAPbouiCOM;
using CylaLia.Core.UI.Events.SBOCOMWrappers;
using CylaLia.ProcessForce.Infrastructure.DependencyInjection;
using SAPbobsCOM;
using CylaLia.ProcessForce.API;
using static CylaLia.ProcessForce.UI.Events.Stage;
using CylaLia.Core.UI.ItemEventTranslation;
using CylaLia.Core.UI.Events.EventArgs;
using CylaLia.Core.UI.BusinessObjects.MD;
using CylaLia.Core.UI.BusinessObjects;
using CylaLia.ProcessForce.UI.FormsManagement;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    /// <summary>
    /// Binds this handler to the form type "DORBEFEN_IdgCategory"; item events for other forms do not
    /// reach it.
    /// </summary>
    [EnableEvent("DORBEFEN_IdgCategory")]
    class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        public IngredientCategoryEventHandler()
        {
            // Sets the inherited resizing flag to true; the base class decides what it does.
            isInitResizing = true;

            // Starts as an empty list, so this handler registers no control names for validation.
            validatingControls = new List<string>();
        }

        /// <summary>
        /// An empty override does not call the base method, so nothing handles the before-drag
        /// event for this form.
        /// </summary>
        public override void OnDragBefore(string FormUID, ref PItemEvent itemEvent)
        {

        }

        public override void OnDragAfter(string FormUID, ref PItemEvent itemEvent)
        {

        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {

        }

        public override void OnKeyDownBefore(string FormUID, ref PItemEvent itemEvent)
        {

        }

        public override void OnGotFocusBefore(string FormUID, ref PItemEvent itemEvent)
        {

        }
    }
}
