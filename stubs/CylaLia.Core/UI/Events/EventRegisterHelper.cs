// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo.
// The event framework: finds the handler classes in the add-on's assemblies, hooks the client's
// events and calls, for each event on a form of a handler's type ([EnableEvent] / [ApplyFilter];
// a class without them takes every form and chooses in its HandleEvent, as the status bar handler,
// the report links handler and the license plate handler do), the handler's method for that event
// and phase, handing BubbleEvent back to the client. A data selector that closes after the user's pick hands
// the rows on to the handlers of the form that opened it (OnDataSelectionAfter).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Menu;
using CylaLia.Core.UI.Tools.DataSelector;
using SAPbouiCOM;

namespace CylaLia.Core.UI.Events
{
    public static partial class EventRegisterHelper
    {
        internal sealed class Registration
        {
            internal ApplicationEventBase Handler;
            internal string[] FormTypes;

            internal bool Matches(string formTypeEx)
            {
                return FormTypes.Length == 0 || (formTypeEx != null && FormTypes.Contains(formTypeEx));
            }
        }

        private static readonly List<Registration> registrations = new List<Registration>();

        private static Application hooked;

        internal static IEnumerable<Registration> Registrations => registrations;

        /// <summary>Registers every handler class of the loaded assemblies and hooks the client's events.</summary>
        public static void Register()
        {
            Application application = ConnectionHolder.Application;
            registrations.Clear();
            foreach (Type type in HandlerTypes())
            {
                string[] formTypes = type.GetCustomAttributes(typeof(EnableEventAttribute), false).Cast<EnableEventAttribute>().SelectMany(a => a.FormTypes)
                    .Concat(type.GetCustomAttributes(typeof(ApplyFilterAttribute), false).Cast<ApplyFilterAttribute>().SelectMany(a => a.FormTypes))
                    .Where(t => t != null).Distinct().ToArray();
                ApplicationEventBase handler;
                try
                {
                    handler = Create(type, application);
                }
                catch (Exception ex)
                {
                    Exception inner = ex is TargetInvocationException && ex.InnerException != null ? ex.InnerException : ex;
                    StatusBarMessages.Error(application, type.FullName + ": " + inner.Message);
                    continue;
                }
                registrations.Add(new Registration { Handler = handler, FormTypes = formTypes });
            }
            Hook(application);
        }

        /// <summary>The handler classes in the add-on's assemblies (those that reference this one).</summary>
        internal static IEnumerable<Type> HandlerTypes()
        {
            return AddOnTypes().Where(t => typeof(ApplicationEventBase).IsAssignableFrom(t) && !t.IsAbstract
                && !typeof(ApplicationGlobalEvent).IsAssignableFrom(t));
        }

        internal static IEnumerable<Type> AddOnTypes()
        {
            string core = typeof(EventRegisterHelper).Assembly.GetName().Name;
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (assembly.IsDynamic) continue;
                if (assembly != typeof(EventRegisterHelper).Assembly
                    && !assembly.GetReferencedAssemblies().Any(r => r.Name == core)) continue;
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException ex)
                {
                    types = ex.Types.Where(t => t != null).ToArray();
                }
                foreach (Type type in types.Where(Loads)) yield return type;
            }
        }

        /// <summary>
        /// False for a type that the runtime cannot set up here: one whose base or fields come from an
        /// assembly that Mono does not have (WPF's, for the Gantt part's views).
        /// </summary>
        internal static bool Loads(Type type)
        {
            try
            {
                return typeof(EventRegisterHelper).IsAssignableFrom(type) || true;
            }
            catch (TypeLoadException)
            {
                return false;
            }
        }

        private static ApplicationEventBase Create(Type type, Application application)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            ConstructorInfo withApplication = type.GetConstructor(flags, null, new[] { typeof(Application) }, null);
            if (withApplication != null) return (ApplicationEventBase)withApplication.Invoke(new object[] { application });
            return (ApplicationEventBase)Activator.CreateInstance(type, true);
        }

        private static void Hook(Application application)
        {
            if (application == null || hooked == application) return;
            hooked = application;
            application.ItemEvent += OnItemEvent;
            application.FormDataEvent += OnFormDataEvent;
            application.MenuEvent += OnMenuEvent;
            application.RightClickEvent += OnRightClickEvent;
            application.LayoutKeyEvent += OnLayoutKeyEvent;
            application.StatusBarEvent += OnStatusBarEvent;
        }

        private static IEnumerable<T> HandlersFor<T>(string formTypeEx) where T : ApplicationEventBase
        {
            return registrations.Where(r => r.Handler is T && r.Matches(formTypeEx)).Select(r => (T)r.Handler).ToList();
        }

        /// <summary>Calls one handler, turning a failure into an error on the status bar and, before the action, a stopped event.</summary>
        private static bool Call(ApplicationEventBase handler, bool before, Action call)
        {
            // An event raised while the handler works on another (a form it loads) leaves that call's BubbleEvent as it was.
            bool outer = handler.GetBubbleEvent(), bubble;
            handler.ResetBubbleEvent();
            try
            {
                call();
            }
            catch (Exception ex)
            {
                Exception inner = ex is TargetInvocationException && ex.InnerException != null ? ex.InnerException : ex;
                StatusBarMessages.Error(handler.GetApplication(), inner.Message);
                if (before) return false;
            }
            finally
            {
                bubble = handler.GetBubbleEvent();
                handler.SetBubbleEvent(outer);
            }
            return !before || bubble;
        }

        internal static void OnItemEvent(string FormUID, ref ItemEvent pVal, out bool BubbleEvent)
        {
            BubbleEvent = true;
            string formUid = FormUID;
            if (pVal.EventType == BoEventTypes.et_ITEM_PRESSED || pVal.EventType == BoEventTypes.et_GOT_FOCUS)
            {
                foreach (ApplicationItemEvent handler in registrations.Select(r => r.Handler).OfType<ApplicationItemEvent>().ToList())
                {
                    PItemEvent anyFormEvent = new PItemEvent(formUid, pVal);
                    if (!Call(handler, pVal.BeforeAction, () => handler.DispatchAnyForm(formUid, ref anyFormEvent)))
                    {
                        BubbleEvent = false;
                        return;
                    }
                }
            }
            foreach (ApplicationItemEvent handler in HandlersFor<ApplicationItemEvent>(pVal.FormTypeEx))
            {
                PItemEvent itemEvent = new PItemEvent(formUid, pVal);
                bool ok = Call(handler, pVal.BeforeAction, () =>
                {
                    if (!handler.HandleEvent(ref itemEvent)) return;
                    handler.OnEveryEvent(formUid, ref itemEvent);
                    handler.Dispatch(formUid, ref itemEvent);
                });
                if (!itemEvent.BubbleEvent && pVal.BeforeAction) ok = false;
                if (!ok)
                {
                    BubbleEvent = false;
                    return;
                }
            }
            if (pVal.EventType == BoEventTypes.et_FORM_UNLOAD && !pVal.BeforeAction) HandOnDataSelection(formUid);
        }

        /// <summary>
        /// A data selector closed after its handler stored the chosen rows: they go to the item handlers of the form
        /// that opened it, with that form's UID; as the selector's registration (DataSelectorForm.OpenForm) when it
        /// has one, else as the holder's list (a selector loaded directly, the holder's FormUid naming its opener).
        /// </summary>
        private static void HandOnDataSelection(string selectorUid)
        {
            DataSelectotEventArgs args;
            if (DataSelectorHolder.Representations.TryGetValue(selectorUid, out args))
            {
                DataSelectorHolder.Representations.Remove(selectorUid);
                if (args.Values == null || args.Values.Count == 0) return;
                foreach (ApplicationItemEvent handler in HandlersFor<ApplicationItemEvent>(args.MasterFormTypeEx))
                    Call(handler, false, () => handler.OnDataSelectionAfter(args.MasterFormUID, args));
            }
            else if (DataSelectorHolder.Values != null && DataSelectorHolder.Values.Count > 0)
            {
                SortedList<int, Dictionary<string, object>> values = DataSelectorHolder.Values;
                string masterUid = DataSelectorHolder.FormUid;
                DataSelectorHolder.Values = null;
                foreach (ApplicationItemEvent handler in HandlersFor<ApplicationItemEvent>(EventForms.Get(masterUid)?.TypeEx))
                    Call(handler, false, () => handler.OnDataSelectionAfter(masterUid, values));
            }
        }

        internal static void OnFormDataEvent(ref BusinessObjectInfo BusinessObjectInfo, out bool BubbleEvent)
        {
            BubbleEvent = true;
            // The handlers of the form's type and those of the object's type (the documents' add handler names 20, 59, ...).
            string formTypeEx = BusinessObjectInfo.FormTypeEx, objectType = BusinessObjectInfo.Type;
            foreach (ApplicationDataEvent handler in registrations.Where(r => r.Handler is ApplicationDataEvent && (r.Matches(formTypeEx) || r.Matches(objectType)))
                .Select(r => (ApplicationDataEvent)r.Handler).ToList())
            {
                PBusinessObjectInfo info = new PBusinessObjectInfo(BusinessObjectInfo);
                if (!Call(handler, BusinessObjectInfo.BeforeAction, () =>
                {
                    if (handler.HandleEvent(ref info)) handler.Dispatch(ref info);
                }))
                {
                    BubbleEvent = false;
                    return;
                }
            }
            if (!BusinessObjectInfo.BeforeAction && BusinessObjectInfo.EventType == BoEventTypes.et_FORM_DATA_LOAD)
            {
                string formUid = BusinessObjectInfo.FormUID;
                foreach (ApplicationItemEvent handler in HandlersFor<ApplicationItemEvent>(BusinessObjectInfo.FormTypeEx))
                {
                    PBusinessObjectInfo info = new PBusinessObjectInfo(BusinessObjectInfo);
                    Call(handler, false, () => handler.OnFormDataLoadAfter(formUid, ref info));
                }
            }
        }

        internal static void OnMenuEvent(ref MenuEvent pVal, out bool BubbleEvent)
        {
            BubbleEvent = true;
            if (!MenuEvents.Instance.Raise(ref pVal))
            {
                BubbleEvent = false;
                return;
            }
            if (!UIInitializator.ItemEventRegister.OnMenuEvent(pVal))
            {
                BubbleEvent = false;
                return;
            }
            Form form = ActiveForm();
            string formTypeEx = form?.TypeEx;
            bool before = pVal.BeforeAction;
            string outerClick = UIInitializator.ItemEventRegister.ClickedMenu;
            UIInitializator.ItemEventRegister.ClickedMenu = pVal.MenuUID;
            try
            {
                foreach (ApplicationContextMenuEvent handler in HandlersFor<ApplicationContextMenuEvent>(formTypeEx))
                {
                    PMenuEvent menuEvent = new PMenuEvent(pVal, form);
                    if (!Call(handler, before, () =>
                    {
                        if (before) handler.OnMenuClickBefore(ref menuEvent, true);
                        else handler.OnMenuClickAfter(ref menuEvent, true);
                    }))
                    {
                        BubbleEvent = false;
                        return;
                    }
                }
            }
            finally
            {
                UIInitializator.ItemEventRegister.ClickedMenu = outerClick;
            }
            if (!before && form != null && FormStatusMenus.Contains(pVal.MenuUID))
            {
                foreach (ApplicationItemEvent handler in HandlersFor<ApplicationItemEvent>(formTypeEx))
                {
                    PMenuEvent menuEvent = new PMenuEvent(pVal, form);
                    Call(handler, false, () => handler.OnFormStatusChanged(ref menuEvent));
                }
            }
        }

        /// <summary>Find, add and the four record browsing entries: the menus that change a form's mode or record.</summary>
        private static readonly string[] FormStatusMenus = { "1281", "1282", "1288", "1289", "1290", "1291" };

        private static Form ActiveForm()
        {
            try
            {
                return ConnectionHolder.Application.Forms.ActiveForm;
            }
            catch
            {
                return null;
            }
        }

        internal static void OnRightClickEvent(ref ContextMenuInfo eventInfo, out bool BubbleEvent)
        {
            BubbleEvent = true;
            if (eventInfo.BeforeAction) Helpers.RightClickMenuInfo.Instance.Note(eventInfo);
            PContextMenuInfo probe = new PContextMenuInfo(eventInfo);
            string formTypeEx = probe.FormTypeEx;
            bool before = eventInfo.BeforeAction;
            foreach (ApplicationRightClickEvent handler in HandlersFor<ApplicationRightClickEvent>(formTypeEx))
            {
                PContextMenuInfo info = new PContextMenuInfo(eventInfo);
                if (!Call(handler, before, () =>
                {
                    if (before) handler.OnRightClickBefore(ref info, true, formTypeEx);
                    else handler.OnRightClickAfter(ref info, true, formTypeEx);
                }))
                {
                    BubbleEvent = false;
                    return;
                }
            }
        }

        internal static void OnStatusBarEvent(string text, BoStatusBarMessageType messageType)
        {
            foreach (ApplicationStatusBarEvent handler in HandlersFor<ApplicationStatusBarEvent>(null))
            {
                Call(handler, false, () => handler.OnStatusBarDisplayed(text, messageType));
            }
        }

        internal static void OnLayoutKeyEvent(ref LayoutKeyInfo eventInfo, out bool BubbleEvent)
        {
            BubbleEvent = true;
            string formTypeEx = EventForms.Get(eventInfo.FormUID)?.TypeEx;
            LayoutKeyInfo info = eventInfo;
            foreach (ApplicationLayoutEvent handler in HandlersFor<ApplicationLayoutEvent>(formTypeEx))
            {
                if (!Call(handler, info.BeforeAction, () =>
                {
                    if (!handler.HandleEvent(ref info)) return;
                    if (info.BeforeAction) handler.OnBeforeLayoutKeyPressed(ref info);
                    else handler.OnAfterLayoutKeyPressed(ref info);
                }))
                {
                    BubbleEvent = false;
                    return;
                }
            }
        }
    }
}
