namespace CylaLia.ProcessForce.UI.Forms.Custom.ManufacturingTimeQuantityRegistration
{
    partial class ManufacturingTimeQuantityRegistrationTools
    {
        /// <summary>
        /// The event of the OK press in find mode, set by the screen's handler before LoadDataToForm:
        /// the choose-from-lists a "*" or blank order, operation or resource opens are opened for it
        /// (none when it is null).
        /// </summary>
        internal static CylaLia.Core.UI.Events.PItemEvent itemEvent;
    }
}
