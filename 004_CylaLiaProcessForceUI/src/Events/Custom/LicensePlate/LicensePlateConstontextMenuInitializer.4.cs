/*
 * Handles right-clicks on the license plate form, registered by attributes for that form and its
 * main window menu; the before phase defers to the base handler and the after phase does nothing.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.LicensePlate
{
    using System;
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.UI.Interface;
    using CylaLia.Core6.DataBinding;
    using CylaLia.ProcessForce.API;
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.Infrastructure.DependencyInjection;
    using CylaLia.ProcessForce.UI.Attributes.Events;
    using CylaLia.ProcessForce.UI.Events.Addons.CompanyInternalTracking;
    using PostSharp.Patterns.Diagnostics;
    using SAPbobsCOM;

    [LogAndTrace]
    [Event_RightClick(formUID = "DORBEFEN_LicensePlate")]
    [Event_MenuClick(MenuUID = "MainWindow", formTypeEx = "DORBEFEN_LicensePlate")]
    internal partial class LicensePlateConstontextMenuInitializer : ApplicationRightClickEvent
    {
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            // Passing eventInfo by ref lets the base handler's changes to the menu info reach the
            // caller.
            base.OnRightClickBefore(ref eventInfo, BubbleEvent, formTypeEx);
        }

        /// <summary>
        /// Left empty, so nothing runs after the menu opens.
        /// </summary>
        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
        }

        public LicensePlateConstontextMenuInitializer()
        {
        }

        /// <summary>
        /// Runs once for the type, so LicensePlateFormUid starts empty rather than null.
        /// </summary>
        static LicensePlateConstontextMenuInitializer()
        {
            LicensePlateFormUid = String.Empty;
        }
    }
}
