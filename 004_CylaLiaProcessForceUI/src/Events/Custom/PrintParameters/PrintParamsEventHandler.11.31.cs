/*
 * Refreshes the parameters list on forms of type USERPARAM1 after certain item events have
 * finished. Each overridden after-event hook follows the same path. It checks the form type, looks
 * up the registered form by the event's UID in the shared FormRegister instance, casts it to
 * UIForm and hands it to OcrCodeHandler.UpdateParametersList. Events for other form types, a
 * missing UID, an unregistered form or a non-UIForm object all end without any work.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    /// <summary>
    /// Only after-event hooks of ApplicationItemEvent are overridden, and each runs an identical
    /// refresh block, so any change to the refresh steps has to be repeated in every override.
    /// </summary>
    class PrintParamsEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {

        public override void OnFormDataUpdateAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            // Only the form type USERPARAM1 is acted on; any other type leaves the switch without
            // doing anything.
            switch (itemEvent.FormTypeEx)
            {
                 
                case "USERPARAM1":
                    // The lookup key is the UID carried inside itemEvent, not the FormUID
                    // parameter; a null UID skips the refresh.
                    if (itemEvent.FormUID != null)
                    {
                        // The register is reached through GetInstance, so every hook reads the
                        // same register; a UID it does not know returns null and the refresh is
                        // skipped.
                        CylaLia.ProcessForce.API.Utils.FormUID ufuid = CylaLia.ProcessForce.API.Utils.FormRegister.GetInstance().GetFormUID(itemEvent.FormUID);
                        if (ufuid != null)
                        {
                            // The as cast gives null for a form object that is not a UIForm, which
                            // also skips the refresh instead of throwing.
                            CylaLia.Core.UI.Runtime.UIForm f = ufuid.Form as CylaLia.Core.UI.Runtime.UIForm;
                            if (f != null)
                                OcrCodeHandler.UpdateParametersList(f);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// The same lookup and refresh run once a delete on the form has completed.
        /// </summary>
        public override void OnFormDataDeleteAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            switch (itemEvent.FormTypeEx)
            {
                case "USERPARAM1":
                    if (itemEvent.FormUID != null)
                    {

                        
                        CylaLia.ProcessForce.API.Utils.FormUID ufuid = CylaLia.ProcessForce.API.Utils.FormRegister.GetInstance().GetFormUID(itemEvent.FormUID);
                        if (ufuid != null)
                        {
                            CylaLia.Core.UI.Runtime.UIForm f = ufuid.Form as CylaLia.Core.UI.Runtime.UIForm;
                            if (f != null)
                                OcrCodeHandler.UpdateParametersList(f);
                        }
                    }
                    break;
            }
        }


        public override void OnFormDataLoadAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            switch (itemEvent.FormTypeEx)
            {
                // The default label comes first here, but label order does not matter in a C#
                // switch; non-matching types still do nothing.
                default:
                    break;
                case "USERPARAM1":
                    if (itemEvent.FormUID != null)
                    {

                        CylaLia.ProcessForce.API.Utils.FormUID ufuid = CylaLia.ProcessForce.API.Utils.FormRegister.GetInstance().GetFormUID(itemEvent.FormUID);
                        if (ufuid != null)
                        {
                            CylaLia.Core.UI.Runtime.UIForm f = ufuid.Form as CylaLia.Core.UI.Runtime.UIForm;
                            if (f != null)
                                OcrCodeHandler.UpdateParametersList(f);
                        }
                    }
                    break;
            }
        }
        /// <summary>
        /// The same lookup and refresh run after a picker click on the form.
        /// </summary>
        public override void OnPickerClickedAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            switch (itemEvent.FormTypeEx)
            {
                default:
                    break;
                case "USERPARAM1":
                    if (itemEvent.FormUID != null)
                    {
                        CylaLia.ProcessForce.API.Utils.FormUID ufuid = CylaLia.ProcessForce.API.Utils.FormRegister.GetInstance().GetFormUID(itemEvent.FormUID);
                        if (ufuid != null)
                        {
                            CylaLia.Core.UI.Runtime.UIForm f = ufuid.Form as CylaLia.Core.UI.Runtime.UIForm;
                            if (f != null)
                                OcrCodeHandler.UpdateParametersList(f);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// The refresh runs again after the grid on the form has been sorted.
        /// </summary>
        public override void OnGridSortAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            switch (itemEvent.FormTypeEx)
            {
                default:
                    break;
                case "USERPARAM1":
                    if (itemEvent.FormUID != null)
                    {
                        CylaLia.ProcessForce.API.Utils.FormUID ufuid = CylaLia.ProcessForce.API.Utils.FormRegister.GetInstance().GetFormUID(itemEvent.FormUID);
                        if (ufuid != null)
                        {
                            CylaLia.Core.UI.Runtime.UIForm f = ufuid.Form as CylaLia.Core.UI.Runtime.UIForm;
                            if (f != null)
                                OcrCodeHandler.UpdateParametersList(f);
                        }
                    }
                    break;
            }
        }
    }
}
