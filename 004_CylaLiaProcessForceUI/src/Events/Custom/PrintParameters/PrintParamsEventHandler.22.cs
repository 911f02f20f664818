/*
 * Subclasses ApplicationItemEvent and overrides five before-event hooks (item pressed, key down,
 * got focus, lost focus and combo select), all with empty bodies, so this class neither reads nor
 * changes any event it is given.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Models.PrintParameters;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Events.Args;
using CylaLia.Core.DataBinding;
using CylaLia.Core;
using CylaLia.Core.UI.Tools;
using Newtonsoft.Json.Linq;
using System.Windows.Forms;
using CylaLia.ProcessForce.UI.Views.PrintParameter;
namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    class PrintParamsEventHandler : ApplicationItemEvent
    {
        #region Base Functions
        /// <summary>
        /// itemEvent is passed by ref, so a value set here would reach the caller; the empty body
        /// returns it unchanged.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
        public override void OnKeyDownBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
        public override void OnGotFocusBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
        public override void OnLostFocusBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
        /// <summary>
        /// Like the other overrides, this one takes no action on combo selections.
        /// </summary>
        public override void OnComboSelectBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
        #endregion
    }
    }
