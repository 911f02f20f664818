/*
 * Registers the UI event handlers at startup. It refreshes the conditions table and the production
 * order accuracy data, then adds the allergen data handler to the application data events. Next it
 * scans every loaded assembly for types marked with EnableEventAttribute and registers an instance
 * of each one under the form type named by that attribute. A failed registration is reported on
 * its own and does not stop the scan.
 */
using CylaLia.Core.Services;
using System;
using System.Reflection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Exceptions;

using SBO_EventHandlersUI = CylaLia.ProcessForce.UI.Events.EventHandlers;
using SBO_EventHandlersApp = CylaLia.ProcessForce.App.Events.EventHandlers;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.App.Events;
using CylaLia.Core.UI.Interfaces;
using CylaLia.Core2;

using CylaLia.Core.Debug;
using CylaLia.Core.UI;
using CylaLia.ProcessForce.App.Events.Custom.Allergen;
using CylaLia.DataAccessApi;
using CylaLia.ProcessForce.UI.Events.Custom.Allergen;

namespace CylaLia.ProcessForce.UI.Events
{
    class Events
    {
        /// <summary>
        /// The conditions table and the accuracy data are loaded before any handler is registered.
        /// </summary>
        public static void SetEventHandlers()
        {
            CylaLia.ProcessForce.Tools.ConditionsTableManager.RefreshConditionsTable();
            CylaLia.ProcessForce.Tools.ProductionOrderAccuracySelector.ReadData();
            SBO_EventHandlersUI.ApplicationDataEvents.AddEventHandler(new AllergenDataEventHandler());

            AddFormEvents();
        }

        private static void AddFormEvents()
        {
            AddAttributeFormEvents();
        }

        /// <summary>
        /// When some types in an assembly fail to load, the exception still lists the ones that
        /// did, with null in place of each failure; those nulls are dropped so the scan can go on.
        /// </summary>
        private static Type[] GetLoadableTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException ex)
            {
                return Array.FindAll(ex.Types, t => t != null);
            }
        }

        private static void AddAttributeFormEvents()
        {
            var assemblies = AppDomain.CurrentDomain.GetAssemblies();
            foreach (Assembly assembly in assemblies)
            {
                foreach (var definedType in GetLoadableTypes(assembly))
                {
                    // Types with a null namespace are not skipped here; only types in a namespace
                    // outside CylaLia.ProcessForce are.
                    if (definedType.Namespace != null && !definedType.Namespace.StartsWith("CylaLia.ProcessForce")) continue;
                    // The attribute lookup includes inherited attributes, and a type that carries
                    // several EnableEvent attributes gets a separate instance for each one.
                    var handlerTypes = definedType.GetCustomAttributes(typeof(EnableEventAttribute), true);
                    if (handlerTypes != null)
                        foreach (EnableEventAttribute attr in handlerTypes)
                        {
                            // Creation happens outside the try, so a constructor that throws is
                            // not caught here, and a type that does not implement IEvent gives
                            // null and is skipped. AllergenDataEventHandler carries the attribute
                            // too, so it is reached here as well as in SetEventHandlers.
                            IEvent evt = Activator.CreateInstance(definedType) as IEvent;
                            try
                            {
                                if (evt != null)
                                    SBO_EventHandlersUI.ApplicationEvents.Instance.RegisterEvent(attr.SboFormTypeEx, evt);
                            }
                            catch (Exception ex)
                            {
                                // The format key takes the exception message as its single
                                // argument.
                                StatusBarTools.DisplayErrorMessage("DORBEFEN_EventRegisterError({0})", (object)ex.Message);
                                ExceptionHandler.RegisterError($"DORBEFEN_EventRegisterError ({ex.Message})", true, ex);
                            }
                        }
                }
            }
        }
    }
}
