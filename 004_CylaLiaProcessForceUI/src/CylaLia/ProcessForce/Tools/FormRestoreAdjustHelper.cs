namespace CylaLia.ProcessForce.Tools
{
    /// <summary>
    /// The add-on's form restore helper, as the handlers create it for the framework's field
    /// (formRestoreAdjHelper = new CylaLia.ProcessForce.Tools.FormRestoreAdjustHelper()): the framework's
    /// helper under the add-on's tools namespace, where the handlers name it.
    /// </summary>
    public class FormRestoreAdjustHelper : CylaLia.Core.UI.Events.FormRestoreAdjuster
    {
    }
}
