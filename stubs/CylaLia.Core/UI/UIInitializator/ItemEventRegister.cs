// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo.
// The forms register: each [LoadForm] initializer of the add-on's assemblies, reached through its
// menu entries (a click loads the form after the licence check), and the item event handler of
// each form type.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.Licencing;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using SAPbouiCOM;

namespace CylaLia.Core.UI.UIInitializator
{
    public static partial class ItemEventRegister
    {
        internal sealed class FormRegistration
        {
            internal Type Initializer;
            internal LoadFormAttribute Attribute;
        }

        private static readonly Dictionary<string, FormRegistration> byMenu = new Dictionary<string, FormRegistration>();

        private static readonly List<FormRegistration> forms = new List<FormRegistration>();

        /// <summary>Registers the menu entries of every [LoadForm] initializer.</summary>
        public static void RegisterAllEvents()
        {
            byMenu.Clear();
            forms.Clear();
            foreach (Type type in EventRegisterHelper.AddOnTypes())
            {
                if (type.IsAbstract || !typeof(AbstractFormInitializer).IsAssignableFrom(type)) continue;
                LoadFormAttribute attribute = type.GetCustomAttribute<LoadFormAttribute>(false);
                if (attribute == null) continue;
                FormRegistration registration = new FormRegistration { Initializer = type, Attribute = attribute };
                forms.Add(registration);
                foreach (string menu in attribute.MenuUIDs)
                {
                    if (!string.IsNullOrEmpty(menu)) byMenu[menu] = registration;
                }
            }
        }

        /// <summary>The item event handler registered for the form type (the first one), or null.</summary>
        public static object GetProperEvent(string formTypeEx)
        {
            return EventRegisterHelper.Registrations
                .FirstOrDefault(r => r.Handler is ApplicationItemEvent && r.FormTypes.Contains(formTypeEx))?.Handler;
        }

        /// <summary>The form types that have an item event handler.</summary>
        public static List<string> GetProperEventFormTypes()
        {
            return EventRegisterHelper.Registrations.Where(r => r.Handler is ApplicationItemEvent)
                .SelectMany(r => r.FormTypes).Distinct().ToList();
        }

        /// <summary>A click on a [LoadForm] menu entry: after the licence check, the form opens. False stops the client's own action.</summary>
        internal static bool OnMenuEvent(MenuEvent pVal)
        {
            if (!pVal.BeforeAction || !byMenu.TryGetValue(pVal.MenuUID, out FormRegistration registration)) return true;
            Application application = ConnectionHolder.Application;
            try
            {
                LicenceManager.CheckLicence(registration.Attribute.Licences);
                OpenForm(registration.Initializer, application);
            }
            catch (Exception ex)
            {
                Exception inner = ex is TargetInvocationException && ex.InnerException != null ? ex.InnerException : ex;
                StatusBarMessages.Error(application, inner.Message);
            }
            return false;
        }

        /// <summary>Creates the initializer and loads its form; what a menu click does once the licence check has passed.</summary>
        public static Form OpenForm(Type initializerType, Application application)
        {
            AbstractFormInitializer initializer = (AbstractFormInitializer)Activator.CreateInstance(initializerType, application);
            return initializer.LoadForm(initializer.XmlPath);
        }
    }
}
