/*
 * An item-event handler for the form type named in its EnableEvent attribute: the constructor
 * prepares inherited state, while the drag, item-pressed, key-down and got-focus overrides all
 * have empty bodies. Those events get only the logging aspect and no handling of their own.
 */
using System.Collections.Generic;

using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Arguments;
using CylaLia.ProcessForce.API.HandlingResults;
using CylaLia.ProcessForce.Models;
using CylaLia.Core.DI.Forms;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.Forms.DataForms;
using CylaLia.ProcessForce.UI.Events.ApplicationItem.Login;
using SystemForm = System.Windows.Forms;
using PostSharp.Patterns.Diagnostics;
using CylaLia.ProcessForce.Forms.Listeners.UDO;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    [EnableEvent("DORBEFEN_IdgCategory")]
    internal class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Each new instance sets the inherited isInitResizing flag and starts with an empty
        /// validatingControls list, so no controls are validated until entries are added.
        /// </summary>
        public IngredientCategoryEventHandler()
        {
            this.isInitResizing = true;
            this.validatingControls = new List<string>();
        }

        #region Events Used 

        #region On Drag

        /// <summary>
        /// Every override here carries the same LogAspect attribute with Debug, Error and Fatal
        /// levels; the empty body adds no drag handling.
        /// </summary>
        [LogAspect(LogLevel.Debug, LogLevel.Error, LogLevel.Fatal)]
        public override void OnDragBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        [LogAspect(LogLevel.Debug, LogLevel.Error, LogLevel.Fatal)]
        public override void OnDragAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        #endregion OnDrag

        #region OnItemPressed

        /// <summary>
        /// Item presses on this form do nothing here beyond the logging aspect.
        /// </summary>
        [LogAspect(LogLevel.Debug, LogLevel.Error, LogLevel.Fatal)]
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        #endregion OnItemPressed

        #region OnKeyDown

        [LogAspect(LogLevel.Debug, LogLevel.Error, LogLevel.Fatal)]
        public override void OnKeyDownBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        #endregion OnKeyDown

        #region OnGotFocus

        [LogAspect(LogLevel.Debug, LogLevel.Error, LogLevel.Fatal)]
        public override void OnGotFocusBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        #endregion OnGotFocus

        #endregion Events Used
    }
}
