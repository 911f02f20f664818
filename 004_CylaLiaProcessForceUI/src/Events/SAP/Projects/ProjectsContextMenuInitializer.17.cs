/*
 * Before a right-click on a form of type 711, stores the clicked row in FormDataHolder under the
 * form's type and the key RowClicked, where later code can read it. The after handler does
 * nothing.
 */
namespace CylaLia.ProcessForce.UI.Events.SAP.Projects
{
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.UI.Tools;
    
    /// <summary>
    /// Provides a mechanism for initialization of context menu before invocation.
    /// </summary>
    [EnableEvent("711")]
    public class ProjectsContextMenuInitializer: ApplicationRightClickEvent
	{
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
                // Matches only the exact string "711", using an ordinal, case-sensitive
                // comparison.
                if (formTypeEx.Equals("711"))
                {
                    // The value is keyed by form type rather than by form instance, so another
                    // form of the same type writes under the same key.
                    FormDataHolder.SetResource(eventInfo.FormTypeEx, "RowClicked", eventInfo.Row);
                }
            }

            catch
            {
                throw;
            }
        }
        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
            }

            catch
            {
                throw;
            }
        }
    }
}
