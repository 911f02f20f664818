/*
 * Handles item events for the allergen form type. When the form loads, it builds a resizer from
 * the default size in the form's XML. It cancels as many matrix loads as the "Load" user data
 * source counts. After a listed control's value changes, it reloads the form through an allergen
 * document bean.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.IO;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Exceptions;

using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Ingredients;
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
                // "Load" is a countdown. For example, a value of 2 cancels the next two matrix
                // loads and lets the third through. A missing data source or a non-numeric value
                // is caught, and the load proceeds.
                int k = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                if (k > 0)
                {
                    this.SetBubbleEvent(false);
                    form.DataSources.UserDataSources.Item("Load").Value = (k - 1).ToString();
                }
            }
            catch (Exception)
            {

            }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            if(itemEvent.ItemChanged && validatingControls.Contains(itemEvent.ItemUID))
            {
                // The document is created with an empty key. Its values are read from the form and
                // written straight back, so the form shows what the bean makes of them.
                var aller = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.Allergen) as IAllergen;
                try
                {
                    // Freezing hides repainting during the round trip. The finally block unfreezes
                    // the form even when loading throws.
                    form.Freeze(true);
                    (aller as UIUDOBean).LoadFromForm(form);
                    (aller as UIUDOBean).LoadToForm(form);
                }
                catch (Exception e)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", e.Message);
                    ExceptionHandler.RegisterError(e.Message, true, e);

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
                // The XML's height and width are passed in that order. If either is zero or
                // reading throws, the size falls back to 230 by 560.
                var hx = RectangleResizer.GetDefaultHeight(Path.Combine(Environment.CurrentDirectory, "UI/Forms/Custom/Allergen/DORBEFEN_AllergenForm.xml"), "DORBEFEN_AllergenForm_");
                var hy = RectangleResizer.GetDefaultWidth(Path.Combine(Environment.CurrentDirectory, "UI/Forms/Custom/Allergen/DORBEFEN_AllergenForm.xml"), "DORBEFEN_AllergenForm_");
                if (hx == 0 || hy == 0)
                    resizer = new RectangleResizer(230, 560);
                else
                    resizer = new RectangleResizer(hx, hy);

            }
            catch (Exception)
            {
                resizer = new RectangleResizer(230, 560);
            }

            this.isInitResizing = true;
        }


        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // This claims only events whose form type matches the one named in the class
            // attribute.
            return itemEvent.FormTypeEx == "DORBEFEN_Allergen";
        }
    }
}
