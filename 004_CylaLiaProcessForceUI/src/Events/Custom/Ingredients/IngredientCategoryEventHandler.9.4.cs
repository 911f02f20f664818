/*
 * Handles item events for the forms enabled by the DORBEFEN_IdgCategory attribute, and only the
 * validate-after handler does any work. When a listed control's value has changed, it builds an
 * ingredient category document from the form's current values and writes it straight back, so the
 * form refreshes while frozen. The other overrides have empty bodies.
 */
using System;
using CylaLia.ProcessForce.API;
using CylaLia.Core.UI;
using SAPbouiCOM;

using CylaLia.Core.Helpers;
using CylaLia.Core.Attributes;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Matrix;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Model;
using CylaLia.Core.UI.IoC;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.Data;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Formulas;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.UI.Presentation.Formulas;
using CylaLia.ProcessForce.API.Core.Collections;
using SAPbobsCOM;
using SBODocumentLines = SAPbobsCOM.DocumentLines;
using CylaLia.ProcessForce.Forms;
using CylaLia.Core.UI.Menu;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    [EnableEvent("DORBEFEN_IdgCategory")]
    class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Empty override, so a double click triggers no action here.
        /// </summary>
        public override void OnDoubleClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnMatrixLinkPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
        public override void OnMatrixCollapsePressedAfter(string FormUID, ref PItemEvent itemEvent)
        {

        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;

 // Only validations that changed a value on a control in validatingControls cause a refresh;
 // unchanged or unlisted items are skipped.
 if (itemEvent.ItemChanged && validatingControls.Contains(itemEvent.ItemUID))
            {
                // A new document with an empty key is created for each qualifying validation, so
                // nothing is kept between events.
                var ingredientCategory = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientCategory) as IIngredientCategory;
                try
                {
                    // Freezing covers both the read and the write-back, so the form is not redrawn
                    // between the two.
                    form.Freeze(true);
                    ((UIUDOBean)ingredientCategory).LoadFromForm(form);
                    ((UIUDOBean)ingredientCategory).LoadToForm(form);
             }
                catch (Exception ex)
                {
                    // The error is shown on the status bar and logged, and it is not rethrown.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, writeInLog: true, ex: ex);
                }
                finally
                {
                    // This runs even after an error, so the form never stays frozen.
                    form.Freeze(false);

                }

            }
        }

        public override void OnMatrixLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            
        }
    }
}
