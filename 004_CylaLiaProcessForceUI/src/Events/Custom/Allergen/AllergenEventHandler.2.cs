/*
 * Handles UI events for forms of type "DORBEFEN_Allergen", which HandleEvent checks for.
 * OnFormLoadAfter builds a resizer from sizes read from the form's XML definition.
 * OnMatrixLoadBefore cancels matrix loads while the form's "Load" counter is positive.
 * OnValidateAfter refreshes the form through an allergen document when a control listed in
 * validatingControls changes. That list starts empty in the constructor.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.UI.Events.Helpers;
using System;
using System.Collections.Generic;
using PostSharp.Patterns.Diagnostics;
using System.IO;

namespace CylaLia.ProcessForce.UI.Events.Custom.Allergen
{
    [EnableEvent("DORBEFEN_Allergen")]
    class AllergenEventHandler : ApplicationItemEvent
    {
        public AllergenEventHandler()
        {
            this.isInitResizing = true;
            validatingControls = new List<string>();
        }
        [LogDebug]
        [LogWarning]
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var Form = itemEvent.CurrentForm;
            try
            {
                // If the "Load" value is missing or not numeric, the exception is swallowed by the
                // empty catch and the matrix load goes ahead.
                int loadCount = Convert.ToInt32(Form.DataSources.UserDataSources.Item("Load").Value);

                if (loadCount > 0)
                {
                    // Each positive count cancels one load and lowers the counter by one; with
                    // "2", the next two loads are cancelled and the third proceeds.
                    this.SetBubbleEvent(false);

                    Form.DataSources.UserDataSources.Item("Load").Value = (loadCount - 1).ToString();
                }

            }
            catch (Exception)
            { }
        }

        [LogDebug]
        [LogWarning]
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var Form = itemEvent.CurrentForm;
            IAllergen uiDocument;
            // The refresh runs only when the item really changed and its UID is in
            // validatingControls.
            if (itemEvent.ItemChanged && validatingControls.Contains(itemEvent.ItemUID))
            {
                uiDocument = UdoFactoryClass.CreateDocument("", ProcessForce.API.Core.ObjectTypes.Allergens) as IAllergen;
                try
                {
                    // LoadFromForm reads the form values into the new document, and LoadToForm
                    // writes them back. The form stays frozen during this round trip, and the
                    // finally block unfreezes it even if either step throws.
                    Form.Freeze(true);
                    (uiDocument as ProcessForce.API.Core.UIUDOBean).LoadFromForm(Form);
                    (uiDocument as ProcessForce.API.Core.UIUDOBean).LoadToForm(Form);
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    Form.Freeze(false);
                }
            }
        }

        [LogDebug]
        [LogWarning]
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            int height, width;

            try
            {
                height = RectangleResizer.GetDefaultHeight(Path.Combine(Environment.CurrentDirectory, "UI/Forms/Custom/Allergen/DORBEFEN_AllergenForm.xml"), "DORBEFEN_AllergenForm_");
                width = RectangleResizer.GetDefaultWidth(Path.Combine(Environment.CurrentDirectory, "UI/Forms/Custom/Allergen/DORBEFEN_AllergenForm.xml"), "DORBEFEN_AllergenForm_");
                // A zero from either lookup falls back to 230 by 560, the same size used when
                // reading the XML throws.
                if (height == 0 || width == 0)
                {
                    resizer = new RectangleResizer(230, 560);
                }
                else
                {
                    resizer = new RectangleResizer(height, width);
                }
            }
            catch (Exception)
            {
                resizer = new RectangleResizer(230, 560);
            }

            this.isInitResizing = true;
        }

        [LogDebug]
        [LogWarning]
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return (itemEvent.FormTypeEx == "DORBEFEN_Allergen");
        }
    }
}
