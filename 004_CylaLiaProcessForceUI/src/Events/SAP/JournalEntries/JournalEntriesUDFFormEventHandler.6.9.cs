/*
 * Hands form events to the cached static form object for this form type. Each handler looks up the
 * form by its UID in StaticFormsContainer and acts only if the result implements IStaticForm.
 * GridToFormFill fills data before and after updates and handles deactivation, and Ctrl+F starts
 * Find. A successful deactivation also sets the UID's entry in the shared Cache to false.
 */
using CylaLia.Core;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Cache;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.StaticForms;
using CylaLia.ProcessForce.UI.StaticForms.JournalEntries;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [EnableEvent("-392")]
    [EnableLogger(true)]
    internal class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        public override void OnFormDataUpdateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            StaticFormBase cachedForm = StaticFormsContainer.GetCachedForm(FormUID);
            // If no form is cached under this UID, or it isn't an IStaticForm, the event passes
            // without any action.
            if (cachedForm is IStaticForm form)
                GridToFormFill.FillForm(form, FormUID, ref itemEvent);
        }

        public override void OnFormDataUpdateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            StaticFormBase cachedForm = StaticFormsContainer.GetCachedForm(FormUID);

            if (cachedForm is IStaticForm form)
                GridToFormFill.FillDataBefore(form);
        }

        public override void OnFormDeactivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // A failed deactivation leaves the cached flag unchanged.
            if (itemEvent.ActionSuccess) {
                Cache[FormUID] = false;
            }
            
        }

        public override void OnFormDeactivateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            StaticFormBase cachedForm = StaticFormsContainer.GetCachedForm(FormUID);
            if (cachedForm is IStaticForm form)
                GridToFormFill.Deactivate(form);
        }

        public override void OnFormKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {
            StaticFormBase cachedForm = StaticFormsContainer.GetCachedForm(FormUID);
            // 70 is the character code of 'F'. The equality check needs Control alone, so
            // Ctrl+Shift+F does not call Find.
            if (cachedForm is IStaticForm && itemEvent.Modifiers == System.Windows.Input.ModifierKeys.Control && itemEvent.CharPressed == 70) //CTRL+F
            {
                (cachedForm as IStaticForm).Find();
            }
        }
    }
}
