/*
 * Overrides five item-event hooks of its base class with empty bodies: key-down and lost-focus,
 * each before and after, and matrix-collapse after. None of them calls the base implementation or
 * assigns the passed-by-reference event, so these events leave both the event and the form
 * unchanged here.
 */
using CylaLia.Core.DI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Controls.Forms;
using CylaLia.ProcessForce.UI.Events.Args;
using CylaLia.ProcessForce.UI.Events.Entities.ProductionOrder;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    /// <summary>
    /// The attribute ties the handler to the identifier "-392". With no access modifier, the class
    /// is internal to its assembly.
    /// </summary>
    [EnableEvent("-392")]
    class JournalEntriesUDFFormEventHandler:global::CylaLia.Core.UI.Events.ApplicationItemEvent
    {


   

        #region OnKeyDownAfter
        // Event Handler
        // OnKeyDownAfter
        public override void OnKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {
           

        }
        #endregion



        #region OnKeyDownBefore
        // OnKeyDownBefore
        public override void OnKeyDownBefore(string FormUID, ref PItemEvent itemEvent)
        {
           
        }


        #endregion

        #region OnLostFocusAfter
        // OnLostFocusAfter
        public override void OnLostFocusAfter(string FormUID, ref PItemEvent itemEvent)
        {
          
        }


        #endregion

        #region OnLostFocusBefore
        // OnLostFocusBefore
        public override void OnLostFocusBefore(string FormUID, ref PItemEvent itemEvent)
        {
           
        }


        #endregion

        #region OnMatrixCollapsePressedAfter
        // OnMatrixCollapsePressedAfter
        public override void OnMatrixCollapsePressedAfter(string FormUID, ref PItemEvent itemEvent)
        {


        }
        #endregion
    }
}
