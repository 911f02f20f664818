/*
 * Handles SAP Business One data events for forms of type "DORBEFEN_IdgCategory": it checks an
 * ingredient category document before add, update and delete, and refills the form after load and
 * update. Each handler builds an ingredient category object through UdoFactoryClass and fills it
 * from the form with LoadFromForm before acting on it. A failed check or a caught exception shows
 * a status-bar error, and each before-handler then calls SetBubbleEvent(false) to cancel the
 * operation. Update is split across two calls: OnFormDataUpdateBefore stores the form and document
 * in tempForm and tempUdo, and OnFormDataUpdateAfter reuses them, so it depends on the
 * before-handler having run for the same update.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    using System;

    using CylaLia.Core;
    using CylaLia.Core.Common;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.UI.Events.EventArgs;
    using CylaLia.Core.UI.Menu;
    using CylaLia.Core.UI.Tools;
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.API.Core.Factory;
    using CylaLia.ProcessForce.API.Documents.Ingredients;
    using CylaLia.ProcessForce.UI.Menu;

    using SAPbouiCOM;

    [EnableEvent("DORBEFEN_IdgCategory")]
    internal partial class IngredientCategoryDateEventHandler : ApplicationDataEvent
    {
        public IngredientCategoryDateEventHandler()
        {
        }

        /// <summary>
        ///   Funkcja która wystąpi przed dodaniem dokumentu
        /// </summary>
        /// <param name = "businessObjectInfo">Obiekt formy</param>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form is read before the try so that the finally block can always unfreeze it.
            Form Form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing suspends redraws while the document reads and writes form items; the
                // finally block releases it on success, on a failed check and on an exception.
                Form.Freeze(true);
                // The "as" casts yield null if the factory returns another type, and the next call
                // would then throw; the catch below turns that into a cancelled add.
                IIngredientCategory udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ft_IngredientCategory) as IIngredientCategory;
                (udo as UIUDOBean).LoadFromForm(Form);
                // A false result means the document rejected the add, and its ErrorDescription
                // holds the reason shown in the status bar.
                if (!(udo as UIUDOBean).LoadToFormBeforeAdd(Form))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", new object[] {
                        udo.ErrorDescription
                    });
                    // Cancelling the bubble stops the add, so nothing is written for this form.
                    this.SetBubbleEvent(false);
                }
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", new object[] {
                    e.Message
                });
                // The error is registered in addition to being shown, so both the user message and
                // the recorded error carry the exception text.
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                this.SetBubbleEvent(false);
            }
            finally
            {
                Form.Freeze(false);
            }
        }

        /// <summary>
        ///   Funkcja która wystąpi po dodaniu dokumentu
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        /// <summary>
        ///   Funkcja która wystąpi przed updatem dokumentu
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Stored in fields rather than locals so that OnFormDataUpdateAfter can refill
                // this same form from this same document once the update completes.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ft_IngredientCategory) as IIngredientCategory;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                // LoadToFormBeforeUpdate plays the same role as LoadToFormBeforeAdd in the add
                // handler; false cancels the update with the document's ErrorDescription.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", new object[] {
                        tempUdo.ErrorDescription
                    });
                    this.SetBubbleEvent(false);
                }
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", new object[] {
                    e.Message
                });
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                this.SetBubbleEvent(false);
            }
        }

        /// <summary>
        ///   Funkcja która wystąpi po updacie dokumentu
        /// </summary>
        /// <param name = "businessObjectInfo">Obiekt formy</param>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Creates a one-character user data source named "Load"; any exception from Add is
                // swallowed, so the reload below runs either way.
                tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch (Exception)
            {
            }

            // Writes the values of the document captured before the update back into the form.
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                // Freeze(false) is called on both the success and the error path, so the form is
                // never left frozen by this handler.
                tempForm.Freeze(false);
            }
            catch (Exception e)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", new object[] {
                    e.Message
                });
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
            }

            try
            {
                // Sets "Load" to "1" after the reload; a failure here is ignored and does not undo
                // the reload.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        ///   Funkcja która wystąpi przed usunięciem dokumentu
        /// </summary>
        /// <param name = "businessObjectInfo">Obiekt formy</param>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form Form = businessObjectInfo.CurrentForm;
            try
            {
                Form.Freeze(true);
                IIngredientCategory udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ft_IngredientCategory) as IIngredientCategory;
                (udo as UIUDOBean).LoadFromForm(Form);
                // Unlike add and update, delete is gated by CanDelete on the document alone; false
                // cancels the delete with the document's reason.
                if (!udo.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", new object[] {
                        udo.ErrorDescription
                    });
                    this.SetBubbleEvent(false);
                }
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", new object[] {
                    e.Message
                });
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                this.SetBubbleEvent(false);
            }
            finally
            {
                Form.Freeze(false);
            }
        }

        /// <summary>
        ///   Funkcja która wystąpi po wczytaniu (fm_Load_Mode) dokumentu
        /// </summary>
        /// <param name = "businessObjectInfo">Obiekt formy</param>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form Form = businessObjectInfo.CurrentForm;
            try
            {
                // Load follows the same pattern as add: read the document from the form, then
                // write it straight back with LoadToForm.
                Form.Freeze(true);
                IIngredientCategory udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ft_IngredientCategory) as IIngredientCategory;
                (udo as UIUDOBean).LoadFromForm(Form);
                (udo as UIUDOBean).LoadToForm(Form);
                // A form opened in view mode keeps that mode; any other mode is reset to OK mode
                // after the form is refilled.
                if (Form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    Form.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", new object[] {
                    e.Message
                });
                // No SetBubbleEvent call here, so a load failure only shows and registers the
                // error.
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                Form.Freeze(false);
            }
        }

        /// <summary>
        ///   Czy na danej formie ma się wywołać event
        /// </summary>
        /// <param name = "businessObjectInfo">Obiekt formy</param>
        /// <returns>Czy na danej formie ma się wywołać event</returns>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms of type "DORBEFEN_IdgCategory" are handled; events from every other form are
            // ignored.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_IdgCategory";
        }
    }
}
