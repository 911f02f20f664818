// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo.
// The forms register: each [LoadForm] initializer of the add-on's assemblies, reached through its
// menu entries (a click loads the form after the licence check), and the item event handler of
// each form type.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.Licencing;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using SAPbouiCOM;

namespace CylaLia.Core.UI
{
    public static partial class UIInitializator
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
                FormDispatcher.Build(forms.Select(f => f.Initializer));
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

            /// <summary>A click on a [LoadForm] menu entry (before the client acts): the licence check; a refusal stops the click.
            /// The form opens in the add-on's global menu handler (ProcessForceMenuEventHandler).</summary>
            internal static bool OnMenuEvent(MenuEvent pVal)
            {
                if (!pVal.BeforeAction || !byMenu.ContainsKey(pVal.MenuUID)) return true;
                try
                {
                    FormDispatcher.ValidateLicence(pVal.MenuUID);
                    return true;
                }
                catch (Exception ex)
                {
                    StatusBarMessages.Error(ConnectionHolder.Application, ex.Message);
                    return false;
                }
            }

            /// <summary>The menu entry whose click the handlers work on: the global menu handler dispatches it as a menu
            /// entry only (an entry named as a form type, as the complaint's remarks entry, opens no form there).</summary>
            internal static string ClickedMenu;

            /// <summary>The initializer that a menu entry opens, else the one of that form type.</summary>
            internal static Type FindInitializer(string menuOrFormType)
            {
                if (menuOrFormType != null && byMenu.TryGetValue(menuOrFormType, out FormRegistration registration)) return registration.Initializer;
                if (menuOrFormType == ClickedMenu) return null;
                return forms.FirstOrDefault(f => f.Attribute.FormType == menuOrFormType)?.Initializer;
            }

            internal static RequiredLicenceType[] FindLicences(string menuOrFormType)
            {
                if (menuOrFormType != null && byMenu.TryGetValue(menuOrFormType, out FormRegistration registration)) return registration.Attribute.Licences;
                return forms.FirstOrDefault(f => f.Attribute.FormType == menuOrFormType)?.Attribute.Licences ?? new RequiredLicenceType[0];
            }

            /// <summary>The initializers whose form XML binds the form to the object type (its ObjectType attribute), of the forms whose licences the licence server grants.</summary>
            internal static IEnumerable<Type> FindInitializersOfObject(string objectType)
            {
                foreach (FormRegistration registration in forms)
                {
                    try
                    {
                        LicenceManager.CheckLicence(registration.Attribute.Licences);
                    }
                    catch (NoLicenceException)
                    {
                        continue;
                    }
                    string path = AbstractFormInitializer.FullPath(registration.Attribute.XmlPath ?? string.Empty);
                    if (!File.Exists(path)) continue;
                    XmlDocument document = new XmlDocument();
                    document.Load(path);
                    XmlElement form = document.GetElementsByTagName("form").OfType<XmlElement>().FirstOrDefault();
                    if (form != null && form.GetAttribute("ObjectType") == objectType) yield return registration.Initializer;
                }
            }
        }
    }
}
