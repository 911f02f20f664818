/*
 * Handles item events for the allergen form, taking only events whose form type matches exactly.
 * Loading the form builds a RectangleResizer from a default height and width read from the form's
 * XML definition, falling back to 230 by 560. While the form's "Load" user data source holds a
 * positive count, each matrix-load event is cancelled and the count drops by one. A change to a
 * control listed in validatingControls makes a fresh allergen document read the form and write its
 * values back, with the form frozen meanwhile.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using CylaLia.ProcessForce.UI.Events.Helpers;
using NLog;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.IO;

namespace CylaLia.ProcessForce.UI.Events.Custom.Allergen
{
    [EnableEvent("DORBEFEN_Allergen")]
    class AllergenEventHandler : ApplicationItemEvent
    {
        public AllergenEventHandler()
        {
            isInitResizing = true;
            validatingControls = new List<string>();          
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            try
            {
                // A non-numeric value or a missing "Load" source throws here; the exception is
                // ignored and the event proceeds. Example: "2" cancels two matrix loads, leaving
                // "0", so the third goes through.
                var load = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                if (load > 0)
                {
                    SetBubbleEvent(false);
                    form.DataSources.UserDataSources.Item("Load").Value = (load - 1).ToString();
                }
            }
            catch (Exception ex)
            {
            }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            if (itemEvent.ItemChanged && validatingControls.Contains(itemEvent.ItemUID))
            {
                // An empty allergen document reads the form's current values and writes them back
                // to the form. Any failure is shown on the status bar and registered.
                var allergen = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.udoAllergen) as IAllergen;
                try
                {
                    form.Freeze(true);
                    (allergen as UIUDOBean).LoadFromForm(form);
                    (allergen as UIUDOBean).LoadToForm(form);
                }
                catch (Exception e)
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", e.Message);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                }
                finally
                {
                    // Unfreezing in finally keeps the form redrawing even after a failed refresh.
                    form.Freeze(false);
                }
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var defaultHeight = Helpers.RectangleResizer.GetDefaultHeight(Path.Combine(Environment.CurrentDirectory, "UI/Forms/Custom/Allergen/DORBEFEN_AllergenForm.xml"), "DORBEFEN_AllergenForm_");
                var defaultWidth = Helpers.RectangleResizer.GetDefaultWidth(Path.Combine(Environment.CurrentDirectory, "UI/Forms/Custom/Allergen/DORBEFEN_AllergenForm.xml"), "DORBEFEN_AllergenForm_");
                // A zero from either reader, like an exception below, falls back to 230 high by
                // 560 wide.
                if (defaultHeight == 0 || defaultWidth == 0)
                {
                    resizer = new RectangleResizer(230, 560);
                }
                else
                {
                    resizer = new RectangleResizer(defaultHeight, defaultWidth);
                }
            }
            catch (Exception ex)
            {
                resizer = new RectangleResizer(230, 560);
            }
            isInitResizing = true;
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Only forms of type DORBEFEN_Allergen are handled here.
            var result = itemEvent.FormTypeEx == "DORBEFEN_Allergen";
            return result;
        }
    }
}
