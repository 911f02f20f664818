/*
 * Handles UI events for forms of type "DORBEFEN_Allergen". Matrix loads are cancelled while a
 * "Load" counter on the form is above zero. When a listed control changes, the form is passed
 * through an allergen document and back. After the form loads, a resizer is built from the default
 * size in the form's XML. The handler shares the validatingControls, isInitResizing and resizer
 * fields with its base class.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.EventHandlers;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Documents.Routings;
using CylaLia.ProcessForce.API.Documents.WorkInstructions;
using CylaLia.ProcessForce.API.Items;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.API.Core.Factory;

using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using IO = System.IO;

namespace CylaLia.ProcessForce.UI.Events.Custom.Allergen
{
    [EnableEvent("DORBEFEN_Allergen")]
    internal class AllergenEventHandler : ApplicationItemEvent
    {
        public AllergenEventHandler()
        {
            // The control list starts empty, so OnValidateAfter refreshes the form only for item
            // IDs added to this list.
            isInitResizing = true;
            validatingControls = new List<string>();
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form form = itemEvent.CurrentForm;
            int load;
            try
            {
                // "Load" works as a countdown: a value of 2 cancels this load and stores 1, and
                // the next load is cancelled and stores 0. Any exception, such as a non-numeric
                // value, lets the load go ahead unchanged.
                load = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);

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
            SAPbouiCOM.Form form = itemEvent.CurrentForm;

            if (itemEvent.ItemChanged && validatingControls.Contains(itemEvent.ItemUID))
            {
                // A blank document takes in the form's current values and writes them back in one
                // pass.
                var allergen = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_OAL) as IAllergen;
                try
                {
                    // Freezing stops the form redrawing during the round trip, and finally
                    // unfreezes it even if loading fails.
                    form.Freeze(true);
                    (allergen as API.Core.UIUDOBean).LoadFromForm(form);
                    (allergen as API.Core.UIUDOBean).LoadToForm(form);
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", ex.Message);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, showToUser: true, ex: ex);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                int defHeight = RectangleResizer.GetDefaultHeight(IO.Path.Combine(Environment.CurrentDirectory, "UI/Forms/Custom/Allergen/DORBEFEN_AllergenForm.xml"), "DORBEFEN_AllergenForm_");
                int defWidth = RectangleResizer.GetDefaultWidth(IO.Path.Combine(Environment.CurrentDirectory, "UI/Forms/Custom/Allergen/DORBEFEN_AllergenForm.xml"), "DORBEFEN_AllergenForm_");
                // A zero for either dimension, or any exception while reading the XML, falls back
                // to 230 by 560.
                if (defHeight == 0 || defWidth == 0)
                    resizer = new RectangleResizer(230, 560);
                else
                    resizer = new RectangleResizer(defHeight, defWidth);
            }
            catch (Exception ex)
            {
                resizer = new RectangleResizer(230, 560);
            }
            isInitResizing = true;
        }
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // This string matches the EnableEvent attribute, so only that form type is handled.
            return itemEvent.FormTypeEx == "DORBEFEN_Allergen";
        }

    }
}
