/*
 * Overrides five after-event hooks (add, update, delete, load and picker click) for the form type
 * named in the EnableEvent attribute, each with an empty body.
 */
using CylaLia.ProcessForce.API;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Documents.CommonData;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.UI.Utility;
using CylaLia.ProcessForce.Settings.LocalSettings;
using System.Windows.Forms;
using CylaLia.ProcessForce.UI.Events.Custom;
using CylaLia.ProcessForce.UI.Utility.DBChanges;
using CylaLia.ProcessForce.UI.Utility.Events.Custom;
using CylaLia.ProcessForce.UI.Utility.Exceptions;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    /// <summary>
    /// Binds this handler to the form type "DORBEFEN_IdgCategory". Every override below is empty, so
    /// each event runs only the base ApplicationItemEvent behaviour.
    /// </summary>
    [EnableEvent("DORBEFEN_IdgCategory")]
    class IngredientCategoryEventHandler : ApplicationItemEvent
    {


        #region OnFormDataAddAfter
        /// <summary>
        /// None of these overrides calls base, so any add-after logic in ApplicationItemEvent is
        /// replaced, not run, for this form; FormUID and itemEvent go unused.
        /// </summary>
        public override void OnFormDataAddAfter(string FormUID, ref PItemEvent itemEvent)
        {

        }
        #endregion

        #region OnFormDataUpdateAfter
        /// <summary>
        /// Empty as well: nothing extra runs after a record on this form is updated.
        /// </summary>
        public override void OnFormDataUpdateAfter(string FormUID, ref PItemEvent itemEvent)
        {

        }

        #endregion

        #region OnFormDataDeleteAfter
        /// <summary>
        /// Empty: a delete on this form triggers no follow-up work here.
        /// </summary>
        public override void OnFormDataDeleteAfter(string FormUID, ref PItemEvent itemEvent)
        {

        }
        #endregion

        #region OnFormDataLoadAfter
        /// <summary>
        /// Empty: loading form data runs no extra steps.
        /// </summary>
        public override void OnFormDataLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {

        }
        #endregion

        #region OnPickerClickedAfter
        /// <summary>
        /// Empty: a picker click on this form leaves itemEvent untouched.
        /// </summary>
        public override void OnPickerClickedAfter(string FormUID, ref PItemEvent itemEvent)
        {

        }
        #endregion

    }
}
