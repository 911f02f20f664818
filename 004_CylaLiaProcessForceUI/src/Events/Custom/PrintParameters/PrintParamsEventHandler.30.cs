using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;
using System.Linq;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    /// <summary>
    /// Handles all print parameters events occurring on form
    /// </summary>
    class PrintParamsEventHandler : ApplicationItemEvent
    {


        /// <summary>
        /// Parameterless so the event framework can create the handler without arguments. Every
        /// override below is marked with the PostSharp Log attribute excluded, so these frequent UI
        /// events are not traced, and each body is empty, so the passed event object is returned
        /// unchanged and the default handling goes ahead.
        /// </summary>
        public PrintParamsEventHandler() { }

        /// <summary>
        /// Handles event occurring when item is pressed
        /// </summary>
        /// <param name="FormUID">UID of form</param>
        /// <param name="itemEvent">Event object with info</param>
        [Log(AttributeExclude = true)]
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {

        }

        /// <summary>
        /// Handles event occurring when key is pressed
        /// </summary>
        /// <param name="FormUID">UID of form</param>
        /// <param name="itemEvent">Event object with info</param>
        [Log(AttributeExclude = true)]
        public override void OnKeyDownBefore(string FormUID, ref PItemEvent itemEvent)
        {

        }

        /// <summary>
        /// Handles event occurring when item gets focus
        /// </summary>
        /// <param name="FormUID">UID of form</param>
        /// <param name="itemEvent">Event object with info</param>
        [Log(AttributeExclude = true)]
        public override void OnGotFocusBefore(string FormUID, ref PItemEvent itemEvent)
        {

        }

        /// <summary>
        /// Handles event occurring when item loses focus
        /// </summary>
        /// <param name="FormUID">UID of form</param>
        /// <param name="itemEvent">Event object with info</param>
        [Log(AttributeExclude = true)]
        public override void OnLostFocusBefore(string FormUID, ref PItemEvent itemEvent)
        {

        }

        /// <summary>
        /// Handles event occurring when user selects value from combobox
        /// </summary>
        /// <param name="FormUID">UID of form</param>
        /// <param name="itemEvent">Event object with info</param>
        [Log(AttributeExclude = true)]
        public override void OnComboSelectBefore(string FormUID, ref PItemEvent itemEvent)
        {

        }

    }
}
