/*
 * Handles data events for the wordbook form. Before an add, update or delete, it copies the form's
 * current values into a new wordbook document object and runs that object's check. If the check
 * fails or anything throws, it shows a status-bar error and cancels the operation. After a record
 * loads, and after an update, the document object writes its values back into the form. The update
 * pair shares the form and the object through tempForm and tempUdo, so the after-update step
 * relies on the before-update step having run first. HandleEvent limits all of this to forms whose
 * FormTypeEx is "DORBEFEN_Wordbook".
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.Wordbook
{
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.API.Core.Factory;
    using CylaLia.ProcessForce.API.Documents.Wordbook;
    using SAPbouiCOM;
    using PostSharp.Patterns.Diagnostics;
    using PostSharp.Patterns.Model;
    using CylaLia.Core.UI.Tools;

    // Event handler for data events on the wordbook form. The string in EnableEvent is the same
    // one HandleEvent compares FormTypeEx against, so keep the two equal if the form type ever
    // changes. Each IgnoreHandleEvent entry carries one CallerOverride string naming a method by
    // its full type name and its tilde-separated parameter types.
    [EnableEvent("DORBEFEN_Wordbook")]
	[Log(AttributeTargetTypes = "CylaLia.ProcessForce.UI.Events.Custom.Wordbook.WordbookDataEventHandler")]
	[IgnoreHandleEvent(CallerOverride = "CylaLia.Licensing.EventHandling.ValidateEventHandlerId.EventCall~Int32")]
	[IgnoreHandleEvent(CallerOverride = "CylaLia.Licensing.EventHandling.ValidateEventHandlerId.DoesHandlerHasId~Type~Int32")]
	[IgnoreHandleEvent(CallerOverride = "CylaLia.Licensing.EventHandling.ValidateEventHandlerId.DoesTypeHasEventHandlerAttribute~Type")]
	[IgnoreHandleEvent(CallerOverride = "CylaLia.Licensing.EventHandling.ValidateEventHandlerId.DoesTypeHasIgnoreAttribute~Type")]
	[IgnoreHandleEvent(CallerOverride = "CylaLia.Licensing.EventHandling.ValidateEventHandlerId.DoesTypeHasMethodInAttribute~Type")]
	[IgnoreHandleEvent(CallerOverride = "CylaLia.Licensing.EventHandling.ValidateEventHandlerId.GetByID~CylaLia.Core.UI.Events.BusinessEvents~Int32~SAPbouiCOM.BoEventTypes~SAPbouiCOM.BoFormTypeEventTypes")]
	[IgnoreHandleEvent(CallerOverride = "CylaLia.Licensing.EventHandling.ValidateEventHandlerId.GetByID~CylaLia.Core.UI.Events.MenuEvents~Int32~SAPbouiCOM.BoEventTypes")]
	[IgnoreHandleEvent(CallerOverride = "CylaLia.Licensing.EventHandling.ValidateEventHandlerId.GetByID~CylaLia.Core.UI.Events.ApplicationEvents~Int32~SAPbouiCOM.BoAppEventTypes~SAPbouiCOM.BoEventTypes")]
	[IgnoreHandleEvent(CallerOverride = "CylaLia.Licensing.EventHandling.ValidateEventHandlerId.getRandomIndex~Int32~Int32~Int32~Int32~Int32")]
	[IgnoreHandleEvent(CallerOverride = "CylaLia.Licensing.EventHandling.ValidateEventHandlerId.StartCountThread")]
	[IgnoreHandleEvent(CallerOverride = "CylaLia.Licensing.EventHandling.ValidateEventHandlerId.StartDecreaseThread")]
	[IgnoreHandleEvent(CallerOverride = "CylaLia.Licensing.EventHandling.ValidateEventHandlerId.StartTime~Int32~Int32~Int32~Int32~Int32")]
	[IgnoreHandleEvent(CallerOverride = "CylaLia.Licensing.EventHandling.ValidateEventHandlerId.generateTimeForHandle~Int32~Int32~Int32~Int32~Int32")]
	[IgnoreHandleEvent(CallerOverride = "CylaLia.Licensing.EventHandling.ValidateEventHandlerId.Delay~Int32~Int32~Int32~Int32~Int32")]
	[IgnoreHandleEvent(CallerOverride = "CylaLia.Licensing.EventHandling.ValidateEventHandlerId.InitId~System.String~System.String")]
	[IgnoreHandleEvent(CallerOverride = "CylaLia.Licensing.EventHandling.ValidateEventHandlerId.InitId~System.String~System.String~System.String~System.String~System.String")]
	[IgnoreHandleEvent(CallerOverride = "CylaLia.Licensing.EventHandling.ValidateEventHandlerId.ExecIntervalPresseCheck~T~T~T~T~T~T")]
	[IgnoreHandleEvent(CallerOverride = "CylaLia.Licensing.EventHandling.ValidateEventHandlerId.GetInitHandlerId~Type~Int32")]
	[IgnoreHandleEvent(CallerOverride = "CylaLia.Licensing.EventHandling.ValidateEventHandlerId.SetThreadLicense~Type~Int32~CylaLia.Licensing.License.tRole")]
	[IgnoreHandleEvent(CallerOverride = "CylaLia.Licensing.EventHandling.ValidateEventHandlerId.GetIdsInOrder~UInt32~UInt32~UInt32~UInt32~UInt32~UInt32")]
	[IgnoreHandleEvent(CallerOverride = "CylaLia.Licensing.EventHandling.ValidateEventHandlerId.DecreaseHandlers")]
	[IgnoreHandleEvent(CallerOverride = "CylaLia.Licensing.EventHandling.ValidateEventHandlerId.DecreaseEventHandlersThread")]
	[IgnoreHandleEvent(CallerOverride = "CylaLia.Licensing.EventHandling.ValidateEventHandlerId.DecreasePeriodicUserHandlersThread")]
	[IgnoreHandleEvent(CallerOverride = "CylaLia.Licensing.EventHandling.ValidateEventHandlerId.DelayAndDecrease")]
	[IgnoreHandleEvent(CallerOverride = "CylaLia.Licensing.EventHandling.ValidateEventHandlerId.DelayAndDecreasePeriodicUser")]
	[IgnoreHandleEvent(CallerOverride = "CylaLia.Licensing.EventHandling.LicenseEventCore.EndEventCall~CylaLia.Core.UI.Events.EventTypes")]
	[IgnoreHandleEvent(CallerOverride = "CylaLia.Licensing.EventHandling.LicenseEventCore.ConnectionPing~CylaLia.Core.UI.Events.BusinessEvents~System.Int32~SAPbouiCOM.SBOItemEventArg~System.Boolean")]
	[IgnoreHandleEvent(CallerOverride = "CylaLia.Licensing.EventHandling.LicenseEventCore.ConnectionPing~CylaLia.Core.UI.Events.MenuEvents~System.Int32~SAPbouiCOM.MenuEvent~System.Boolean")]
	[IgnoreHandleEvent(CallerOverride = "CylaLia.Licensing.EventHandling.LicenseEventCore.ConnectionPing~CylaLia.Core.UI.Events.ApplicationEvents~System.Int32~SAPbouiCOM.SBOApplicationEventArg~System.Boolean")]
	[IgnoreHandleEvent(CallerOverride = "CylaLia.Licensing.EventHandling.LicenseEventCore.ConnectionPing~System.Object~SAPbouiCOM.BoEventTypes~System.Boolean~System.Boolean")]
	[IgnoreHandleEvent(CallerOverride = "CylaLia.Licensing.EventHandling.LicenseEventCore.ConnectionPing~CylaLia.Core.UI.Events.RightClickEvents~System.Int32~SAPbouiCOM.ContextMenuInfo~System.Boolean")]
	[IgnoreHandleEvent(CallerOverride = "CylaLia.Licensing.EventHandling.LicenseEventCore.StartCountThread")]
	[IgnoreHandleEvent(CallerOverride = "CylaLia.Licensing.EventHandling.LicenseEventCore.IncreaseCounter~SAPbouiCOM.BoEventTypes")]
	[IgnoreHandleEvent(CallerOverride = "CylaLia.Licensing.EventHandling.LicenseEventCore+<>c.<.cctor>b__29_0~SAPbouiCOM.BoEventTypes")]
	[IgnoreHandleEvent(CallerOverride = "CylaLia.Licensing.EventHandling.LicenseEventCore+<>c.<.cctor>b__34_0~SAPbouiCOM.BoEventTypes")]
	[IgnoreHandleEvent(CallerOverride = "CylaLia.Licensing.EventHandling.LicenseEventCore+<>c.<.cctor>b__35_0~CylaLia.Core.UI.Events.BusinessEvents~System.Int32~SAPbouiCOM.SBOItemEventArg~System.Boolean")]
	[IgnoreHandleEvent(CallerOverride = "CylaLia.Licensing.EventHandling.LicenseEventCore+<>c.<.cctor>b__37_0~CylaLia.Core.UI.Events.MenuEvents~System.Int32~SAPbouiCOM.MenuEvent~System.Boolean")]
	[IgnoreHandleEvent(CallerOverride = "CylaLia.Licensing.EventHandling.LicenseEventCore+<>c.<.cctor>b__39_0~CylaLia.Core.UI.Events.ApplicationEvents~System.Int32~SAPbouiCOM.SBOApplicationEventArg~System.Boolean")]
	[IgnoreHandleEvent(CallerOverride = "CylaLia.Licensing.EventHandling.LicenseEventCore+<>c.<.cctor>b__41_0~System.Object~SAPbouiCOM.BoEventTypes~System.Boolean~System.Boolean")]
	[IgnoreHandleEvent(CallerOverride = "CylaLia.Licensing.EventHandling.LicenseEventCore+<>c.<.cctor>b__43_0~CylaLia.Core.UI.Events.RightClickEvents~System.Int32~SAPbouiCOM.ContextMenuInfo~System.Boolean")]
	[IgnoreHandleEvent(CallerOverride = "CylaLia.Licensing.EventHandling.LicenseEventCore.GetIdsFromModel~CylaLia.Core.UI.Attributes.EnableEvent")]
	[IgnoreHandleEvent(CallerOverride = "CylaLia.Licensing.EventHandling.LicenseEventCore.GetIdsFromEventArgs~SAPbouiCOM.ItemEvent")]
	[IgnoreHandleEvent(CallerOverride = "CylaLia.Licensing.EventHandling.LicenseEventCore.GetIdsFromEventArgs~SAPbouiCOM.MenuEvent")]
	[IgnoreHandleEvent(CallerOverride = "CylaLia.Licensing.EventHandling.LicenseEventCore.GetIdsFromEventArgs~SAPbouiCOM.FormDataEvent")]
	[IgnoreHandleEvent(CallerOverride = "CylaLia.Licensing.EventHandling.LicenseEventCore.GetIdsFromEventArgs~SAPbouiCOM.ContextMenuInfo")]
	[IgnoreHandleEvent(CallerOverride = "CylaLia.Licensing.EventHandling.LicenseEventCore.GetIdsFromEventArgs~SAPbouiCOM.SBOApplicationEventArg")]
	[IgnoreHandleEvent(CallerOverride = "CylaLia.Licensing.EventHandling.LicenseEventCore.GetIdsFromEventArgs~CylaLia.Core.UI.Events.ApplicationEvent")]
	[IgnoreHandleEvent(CallerOverride = "CylaLia.Licensing.EventHandling.LicenseEventCore.DecreaseHandlers")]
	[IgnoreHandleEvent(CallerOverride = "CylaLia.Licensing.EventHandling.LicenseEventCore.DecreaseEventHandlersThread")]
	[IgnoreHandleEvent(CallerOverride = "CylaLia.Licensing.EventHandling.LicenseEventCore.DecreasePeriodicUserHandlersThread")]
	[IgnoreHandleEvent(CallerOverride = "CylaLia.Licensing.EventHandling.LicenseEventCore.DelayAndDecrease")]
	[IgnoreHandleEvent(CallerOverride = "CylaLia.Licensing.EventHandling.LicenseEventCore.DelayAndDecrease~System.Nullable`1[CylaLia.Core.UI.Events.EventTypes]")]
	[IgnoreHandleEvent(CallerOverride = "CylaLia.Licensing.EventHandling.LicenseEventCore.DelayAndDecreasePeriodicUser")]
	[IgnoreHandleEvent(CallerOverride = "CylaLia.Licensing.EventHandling.LicenseEventCore.<GetIdsFromEventArgs>g__AddIfNotExists|43_0~System.Collections.Generic.List`1[CylaLia.Core.UI.Events.BusinessEvents]~CylaLia.Core.UI.Events.BusinessEvents~System.Boolean~System.Boolean")]
	[IgnoreHandleEvent(CallerOverride = "CylaLia.Licensing.EventHandling.LicenseEventCore.<GetIdsFromEventArgs>g__AddIfNotExists|43_0~System.Collections.Generic.List`1[CylaLia.Core.UI.Events.MenuEvents]~CylaLia.Core.UI.Events.MenuEvents~System.Boolean~System.Boolean")]
	[IgnoreHandleEvent(CallerOverride = "CylaLia.Licensing.EventHandling.LicenseEventCore.<GetIdsFromEventArgs>g__AddIfNotExists|43_0~System.Collections.Generic.List`1[CylaLia.Core.UI.Events.FormDataEvents]~CylaLia.Core.UI.Events.FormDataEvents~System.Boolean~System.Boolean")]
	[IgnoreHandleEvent(CallerOverride = "CylaLia.Licensing.EventHandling.LicenseEventCore.<GetIdsFromEventArgs>g__AddIfNotExists|43_0~System.Collections.Generic.List`1[CylaLia.Core.UI.Events.RightClickEvents]~CylaLia.Core.UI.Events.RightClickEvents~System.Boolean~System.Boolean")]
	[IgnoreHandleEvent(CallerOverride = "CylaLia.Licensing.EventHandling.LicenseEventCore.<GetIdsFromEventArgs>g__AddIfNotExists|43_0~System.Collections.Generic.List`1[CylaLia.Core.UI.Events.ApplicationEvents]~CylaLia.Core.UI.Events.ApplicationEvents~System.Boolean~System.Boolean")]
	[IgnoreHandleEvent(CallerOverride = "CylaLia.Licensing.EventHandling.LicenseEventCore.<>c.<.cctor>b__19_0~System.Object~System.Object~System.Boolean")]
	[IgnoreHandleEvent(CallerOverride = "CylaLia.Licensing.EventHandling.LicenseHandler.ValidateSystemDate")]
	[IgnoreHandleEvent(CallerOverride = "CylaLia.Licensing.EventHandling.LicenseHandler.DecreaseCount")]
	[IgnoreHandleEvent(CallerOverride = "CylaLia.Licensing.EventHandling.LicenseHandler.HandleEvent~CylaLia.Core.UI.Events.PBusinessObjectInfo~CylaLia.Core.UI.Attributes.EnableEventAttribute")]
	[IgnoreHandleEvent(CallerOverride = "CylaLia.Licensing.EventHandling.LicenseHandler.HandleEvent~CylaLia.Core.UI.Events.PItemEventArg~CylaLia.Core.UI.Attributes.EnableEventAttribute")]
	[IgnoreHandleEvent(CallerOverride = "CylaLia.Licensing.EventHandling.LicenseHandler.HandleEvent~CylaLia.Core.UI.Events.PMenuEventArg~CylaLia.Core.UI.Attributes.EnableEventAttribute")]
	[IgnoreHandleEvent(CallerOverride = "CylaLia.Licensing.EventHandling.LicenseHandler.HandleEvent~CylaLia.Core.UI.Events.PMenuEventArg~CylaLia.Core.UI.Attributes.EnableMenuEventAttribute")]
	[IgnoreHandleEvent(CallerOverride = "CylaLia.Licensing.EventHandling.LicenseHandler.HandleEvent~CylaLia.Core.UI.Events.PContextMenuInfo~CylaLia.Core.UI.Attributes.EnableEventAttribute")]
	[IgnoreHandleEvent(CallerOverride = "CylaLia.Licensing.EventHandling.LicenseHandler.HandleEvent~SAPbouiCOM.ItemEvent~CylaLia.Core.UI.Attributes.EnableEventAttribute")]
	[IgnoreHandleEvent(CallerOverride = "CylaLia.Licensing.EventHandling.LicenseHandler.HandleEvent~SAPbouiCOM.MenuEvent~CylaLia.Core.UI.Attributes.EnableEventAttribute")]
	[IgnoreHandleEvent(CallerOverride = "CylaLia.Licensing.EventHandling.LicenseHandler.HandleEvent~SAPbouiCOM.MenuEvent~CylaLia.Core.UI.Attributes.EnableMenuEventAttribute")]
	[IgnoreHandleEvent(CallerOverride = "CylaLia.Licensing.EventHandling.LicenseHandler.HandleEvent~SAPbouiCOM.FormDataEvent~CylaLia.Core.UI.Attributes.EnableEventAttribute")]
	[IgnoreHandleEvent(CallerOverride = "CylaLia.Licensing.EventHandling.LicenseHandler.HandleEvent~SAPbouiCOM.ContextMenuInfo~CylaLia.Core.UI.Attributes.EnableEventAttribute")]
	[IgnoreHandleEvent(CallerOverride = "CylaLia.Licensing.EventHandling.LicenseHandler.HandleEvent~CylaLia.Core.UI.Events.SBOApplicationEventArg~CylaLia.Core.UI.Attributes.EnableEventAttribute")]
	[IgnoreHandleEvent(CallerOverride = "CylaLia.Licensing.EventHandling.LicenseHandler.HandleEvent~CylaLia.Core.UI.Events.ApplicationEvent~CylaLia.Core.UI.Attributes.EnableEventAttribute")]
	[IgnoreHandleEvent(CallerOverride = "CylaLia.Licensing.EventHandling.LicenseHandlerP.ValidateSystemDate")]
	[IgnoreHandleEvent(CallerOverride = "CylaLia.Licensing.EventHandling.LicenseHandlerP.DecreaseCount")]
	[IgnoreHandleEvent(CallerOverride = "CylaLia.Licensing.EventHandling.LicenseHandlerP.HandleEvent~CylaLia.Core.UI.Events.PBusinessObjectInfo~CylaLia.Core.UI.Attributes.EnableEventAttribute")]
	[IgnoreHandleEvent(CallerOverride = "CylaLia.Licensing.EventHandling.LicenseHandlerP.HandleEvent~CylaLia.Core.UI.Events.PItemEventArg~CylaLia.Core.UI.Attributes.EnableEventAttribute")]
	[IgnoreHandleEvent(CallerOverride = "CylaLia.Licensing.EventHandling.LicenseHandlerP.HandleEvent~CylaLia.Core.UI.Events.PMenuEventArg~CylaLia.Core.UI.Attributes.EnableEventAttribute")]
	[IgnoreHandleEvent(CallerOverride = "CylaLia.Licensing.EventHandling.LicenseHandlerP.HandleEvent~CylaLia.Core.UI.Events.PMenuEventArg~CylaLia.Core.UI.Attributes.EnableMenuEventAttribute")]
	[IgnoreHandleEvent(CallerOverride = "CylaLia.Licensing.EventHandling.LicenseHandlerP.HandleEvent~CylaLia.Core.UI.Events.PContextMenuInfo~CylaLia.Core.UI.Attributes.EnableEventAttribute")]
	[IgnoreHandleEvent(CallerOverride = "CylaLia.Licensing.EventHandling.LicenseHandlerP.HandleEvent~SAPbouiCOM.ItemEvent~CylaLia.Core.UI.Attributes.EnableEventAttribute")]
	[IgnoreHandleEvent(CallerOverride = "CylaLia.Licensing.EventHandling.LicenseHandlerP.HandleEvent~SAPbouiCOM.MenuEvent~CylaLia.Core.UI.Attributes.EnableEventAttribute")]
	[IgnoreHandleEvent(CallerOverride = "CylaLia.Licensing.EventHandling.LicenseHandlerP.HandleEvent~SAPbouiCOM.MenuEvent~CylaLia.Core.UI.Attributes.EnableMenuEventAttribute")]
	[IgnoreHandleEvent(CallerOverride = "CylaLia.Licensing.EventHandling.LicenseHandlerP.HandleEvent~SAPbouiCOM.FormDataEvent~CylaLia.Core.UI.Attributes.EnableEventAttribute")]
	[IgnoreHandleEvent(CallerOverride = "CylaLia.Licensing.EventHandling.LicenseHandlerP.HandleEvent~SAPbouiCOM.ContextMenuInfo~CylaLia.Core.UI.Attributes.EnableEventAttribute")]
	[IgnoreHandleEvent(CallerOverride = "CylaLia.Licensing.EventHandling.LicenseHandlerP.HandleEvent~CylaLia.Core.UI.Events.SBOApplicationEventArg~CylaLia.Core.UI.Attributes.EnableEventAttribute")]
	[IgnoreHandleEvent(CallerOverride = "CylaLia.Licensing.EventHandling.LicenseHandlerP.HandleEvent~CylaLia.Core.UI.Events.ApplicationEvent~CylaLia.Core.UI.Attributes.EnableEventAttribute")]
	[IgnoreHandleEvent(CallerOverride = "CylaLia.Licensing.EventHandling.ValidateEventHandlerId.<DelayAndDecrease>b__74_0~CylaLia.Core.UI.Events.BusinessEvents")]
	[IgnoreHandleEvent(CallerOverride = "CylaLia.Licensing.EventHandling.ValidateEventHandlerId.<DelayAndDecrease>b__74_1~SAPbouiCOM.BoEventTypes")]
	[IgnoreHandleEvent(CallerOverride = "CylaLia.Licensing.EventHandling.ValidateEventHandlerId.<DelayAndDecreasePeriodicUser>b__75_0~CylaLia.Core.UI.Events.BusinessEvents")]
	[IgnoreHandleEvent(CallerOverride = "CylaLia.Licensing.EventHandling.ValidateEventHandlerId.<DelayAndDecreasePeriodicUser>b__75_1~SAPbouiCOM.BoEventTypes")]
	[IgnoreHandleEvent(CallerOverride = "CylaLia.Licensing.EventHandling.LicenseEventCore.<DelayAndDecrease>b__45_0~CylaLia.Core.UI.Events.BusinessEvents")]
	[IgnoreHandleEvent(CallerOverride = "CylaLia.Licensing.EventHandling.LicenseEventCore.<DelayAndDecrease>b__45_1~CylaLia.Core.UI.Events.BusinessEvents")]
	[IgnoreHandleEvent(CallerOverride = "CylaLia.Licensing.EventHandling.LicenseEventCore.<DelayAndDecrease>b__45_2~CylaLia.Core.UI.Events.BusinessEvents")]
	[IgnoreHandleEvent(CallerOverride = "CylaLia.Licensing.EventHandling.LicenseEventCore.<DelayAndDecrease>b__45_3~CylaLia.Core.UI.Events.MenuEvents")]
	[IgnoreHandleEvent(CallerOverride = "CylaLia.Licensing.EventHandling.LicenseEventCore.<DelayAndDecrease>b__45_4~CylaLia.Core.UI.Events.RightClickEvents")]
	[IgnoreHandleEvent(CallerOverride = "CylaLia.Licensing.EventHandling.LicenseEventCore.<DelayAndDecrease>b__45_5~CylaLia.Core.UI.Events.RightClickEvents")]
	[IgnoreHandleEvent(CallerOverride = "CylaLia.Licensing.EventHandling.LicenseEventCore.<DelayAndDecrease>b__45_6~CylaLia.Core.UI.Events.ApplicationEvents")]
	internal partial class WordbookDataEventHandler : ApplicationDataEvent
	{
        // Does no setup; each data handler below builds its own document object when its event
        // arrives.
        public WordbookDataEventHandler()
        { }

        // Runs before the form's record is added and decides whether the add goes ahead. It copies
        // the form into a new document object and asks LoadToFormBeforeAdd to check it. On a false
        // result or any exception it shows an add error and calls SetBubbleEvent(false); otherwise
        // the event is left to continue.
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Read outside the try so the finally block can unfreeze the same form; if reading
            // CurrentForm itself threw, that exception would leave this method without being
            // caught here.
            var uform = businessObjectInfo.CurrentForm;
            try
            {
                // Suspends redraw while the object reads and writes the form's fields; the finally
                // block releases it even after an exception, so the form is not left frozen.
                uform.Freeze(true);
                // A new document per event, created with an empty first argument and the
                // DORBEFEN_OWBK object type. Both casts use as, so if the factory returns
                // something that is not an IWordbook and UIUDOBean, the next call throws a
                // NullReferenceException, which the catch turns into a cancelled add showing that
                // exception's message.
                var udo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_OWBK) as IWordbook;

                (udo as UIUDOBean).LoadFromForm(uform);
                // LoadFromForm runs first so the check sees the user's current entries; a false
                // return from LoadToFormBeforeAdd rejects the add, and the reason shown is taken
                // from udo.ErrorDescription.
                if (!(udo as UIUDOBean).LoadToFormBeforeAdd(uform))
                {
                    // The message key names the operation, here Add; the other handlers pass the
                    // Update, Delete or Load key in the same pattern.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_Wordbook_AddError", udo.ErrorDescription);
                    // SetBubbleEvent(false) is the only step here that acts on the event itself;
                    // the message line above only informs the user.
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception ex_)
            {
                // An exception from the factory, the casts or the bean is treated like a failed
                // check: its message is shown and the add is cancelled, so a failure inside the
                // try ends in a stopped add rather than a silent pass.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_Wordbook_AddError", ex_.Message);
                SetBubbleEvent(false);
            }
            finally
            { uform.Freeze(false); }
        }

        // Nothing happens after an add; unlike the update path, the form is not rewritten from a
        // document object here.
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        { }

        // Runs before an update, with the same copy-and-check shape as the add handler but through
        // LoadToFormBeforeUpdate. The form and object go into tempForm and tempUdo instead of
        // locals so OnFormDataUpdateAfter can reuse them. No freeze is applied on this path.
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Assigned first, so if the factory throws on the next line tempForm already
                // points at this form while tempUdo still holds the previous update's object; if
                // the as cast fails, tempUdo becomes null.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_OWBK) as IWordbook;

                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                // A false result is treated as a rejected update; the reason shown comes from
                // tempUdo.ErrorDescription.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_Wordbook_UpdateError", tempUdo.ErrorDescription);
                    // Cancels the update; tempForm and tempUdo keep this attempt's values until
                    // the next OnFormDataUpdateBefore replaces them.
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception ex_)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_Wordbook_UpdateError", ex_.Message);
                // As in the add handler, any exception is shown with the update error key and
                // cancels the update.
                SetBubbleEvent(false);
            }
        }

        // Writes the document object prepared before the update back into the form. The fields are
        // shared by this handler instance, so they hold whatever the most recent
        // OnFormDataUpdateBefore call stored, not anything read from businessObjectInfo here.
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // If tempUdo is null, the as cast yields null and the call throws, which lands in the
            // catch below.
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
            }
            catch (System.Exception ex_)
            {
                // Only reports the error; there is no SetBubbleEvent call here, so this handler
                // does not try to cancel anything.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_Wordbook_UpdateError", ex_.Message);
            }
        }

        // Before a delete, the object is filled from the form and asked CanDelete. A false answer
        // or an exception shows a delete error and cancels through SetBubbleEvent(false). Freezing
        // and the unfreeze in finally follow the add handler.
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var uform = businessObjectInfo.CurrentForm;
            try
            {
                uform.Freeze(true);
                var udo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_OWBK) as IWordbook;

                (udo as UIUDOBean).LoadFromForm(uform);
                // Unlike add and update, no LoadToForm step is called here; the object only reads
                // the form and answers yes or no, with ErrorDescription giving the reason on no.
                // CanDelete is called through IWordbook, so only the LoadFromForm line depends on
                // the UIUDOBean cast.
                if (!udo.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_Wordbook_DeleteError", udo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception ex_)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_Wordbook_DeleteError", ex_.Message);
                SetBubbleEvent(false);
            }
            finally
            { uform.Freeze(false); }
        }

        // After a record loads into the form, the object reads the form and at once writes itself
        // back with LoadToForm, so whatever the object sets on its way through appears on screen.
        // Errors here are only shown and never cancel.
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var uform = businessObjectInfo.CurrentForm;
            try
            {
                uform.Freeze(true);

                var udo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_OWBK) as IWordbook;
                (udo as UIUDOBean).LoadFromForm(uform);
                (udo as UIUDOBean).LoadToForm(uform);

                // Writing field values can change the form's mode, so any mode other than view is
                // forced to OK afterwards, marking the loaded record as unchanged. For example, a
                // form left in update or add mode after LoadToForm returns to OK, while one in
                // view mode stays in view and does not become editable.
                if (uform.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    uform.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (System.Exception ex_)
            {
                // Load errors are displayed only; since the mode line may not have run, the form
                // keeps whatever mode it had when the exception occurred.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_Wordbook_LoadError", ex_.Message);
            }
            finally { uform.Freeze(false); }
        }

        // Filters events to this form type. The comparison is C# string equality, which is ordinal
        // and case-sensitive, so "DORBEFEN_Wordbook" matches while "dorbefen_wordbook" or
        // "DORBEFEN_Wordbook2" do not. Keep it in step with the EnableEvent string on the class.
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        { return businessObjectInfo.FormTypeEx == ("DORBEFEN_Wordbook"); }

    }
}
