/*
 * Handles item events on the ingredient category form. When a validated control's value changes,
 * it reads the form into an ingredient category document and writes that document back to the
 * form, with the form frozen while this happens. Link-pressed and collapse-pressed events go to
 * the double-click handler, and matrix load does nothing.
 */
using System;
using System.Linq;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Database.Settings;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Common;
using CylaLia.ProcessForce.Infrastructure.Database;
using CylaLia.ProcessForce.DataAccess.DataConnector;
using CylaLia.ProcessForce.DataAccess.UDOProperties.Dependencies;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Core.Extensions;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI;
using PostSharp.Patterns.Diagnostics;
using SAPbobsCOM;
using CylaLia.ProcessForce.API.Exceptions;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Messanger;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using Items = CylaLia.Core.UI.Items;
using CylaLia.ProcessForce.Shared.Database;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    [EnableEvent("DORBEFEN_IdgCategory")]
    class IngredientCategoryEventHandler : ApplicationItemEvent
    {

        [PostSharp.Patterns.Diagnostics.Extreeme]
        public override void OnDoubleClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        [Extreeme]
        public override void OnMatrixLinkPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Matrix link and collapse presses both call the double-click handler, so changing
            // that handler changes all three events.
            OnDoubleClickAfter(FormUID, ref itemEvent);
        }
        [Extreeme]
        public override void OnMatrixCollapsePressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            OnDoubleClickAfter(FormUID, ref itemEvent);
        }

        [Extreeme]
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var Form = itemEvent.CurrentForm;
                // The refresh runs only when the item's value actually changed and the item is in
                // validatingControls. Any other validate event leaves the form as it is.
                if (itemEvent.ItemChanged && validatingControls.Contains(itemEvent.ItemUID))
                {
                    // The casts below assume the factory returns a UIUDOBean. If it does not, the
                    // null from the as cast throws inside the try and is reported like any other
                    // refresh error.
                    var dataProvider = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientCategory) as IIngredientCategory;
                    try
                    {
                        // Freezing stops redraws during the round trip. LoadFromForm must run
                        // before LoadToForm so the form is rewritten from its current entries.
                        Form.Freeze(true);
                        (dataProvider as UIUDOBean).LoadFromForm(Form);
                        (dataProvider as UIUDOBean).LoadToForm(Form);
                    }
                    catch (Exception ex)
                    {
                        // A refresh failure is shown on the status bar and registered rather than
                        // thrown, so validation still finishes.
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", ex.Message);
                        ExceptionHandler.RegisterError(ex.Message, true, ex);
                    }
                    finally
                    {
                        // Unfreezing in finally keeps a failed refresh from leaving the form
                        // frozen.
                        Form.Freeze(false);
                    }
                }
            }
            catch (System.Exception)
            {
                //Rethrow exception
                throw;
            }
        }

        /// <summary>
        /// Matrix load events get no handling here.
        /// </summary>
        [Extreeme]
        public override void OnMatrixLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

    }
}
