/*
 * Handles item events for forms whose FormTypeEx is "DORBEFEN_ItemPhGrp". It holds back matrix
 * loads while a "Load" user data source counter is above zero. When a listed field changes, it
 * refreshes the form through an item phrase group document. After the user resizes the form, it
 * resizes the "oprRect" item. OnFormLoadAfter builds the rectangleResizer from default sizes in
 * the form XML, and OnFormResizeAfter uses it; the isFormResizedForInitialization flag lets the
 * resize handler skip the resize that comes right after construction or load.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPhrasesGroup;

using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using PostSharp.Patterns.Diagnostics;
using System;
using System.Collections.Generic;

/// <summary>
///   Event handler for Item Phrases Group UI events.
/// </summary>
[EnableEvent("DORBEFEN_ItemPhGrp")]
[Log]
internal class ItemPhrasesGroupEventHandler : ApplicationItemEvent
{
    public ItemPhrasesGroupEventHandler() : base()
    {
        // Starts true so the first resize event is skipped; OnFormResizeAfter clears it.
        isFormResizedForInitialization = true;
        // Starts empty, so OnValidateAfter does nothing until item UIDs are added here.
        this.ItemsToValidate = new List<string>();
    }

    #region Override Methods

    /// <inheritdoc/>
    public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
    {
        try
        {
            var form = itemEvent.CurrentForm;

            try
            {
                // "Load" counts the matrix loads to hold back. For example, a value of 2 stops the
                // next two loads and steps 2 to 1 to 0, and later loads go through. A value that
                // does not parse throws into the empty catch, and the load proceeds.
                int loadStep = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);

                if (loadStep > 0)
                {
                    SetBubbleEvent(false);
                    form.DataSources.UserDataSources.Item("Load").Value = (loadStep - 1).ToString();
                }
            }
            catch { }
        }
        catch (Exception)
        {
            throw;
        }
    }

    ///<inheritdoc/>
    public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
    {
        try
        {
            SwitchPanel(ref itemEvent);
        }
        catch (Exception)
        {
            throw;
        }
    }

    ///<inheritdoc/>
    public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
    {
        try
        {
            if (itemEvent.ItemChanged && this.ItemsToValidate.Contains(itemEvent.ItemUID))
            {
                var form = itemEvent.CurrentForm;
                try
                {
                    form.Freeze(true);
                    // A new document reads the current form values and writes them back, so values
                    // it derives reach the form. Freezing stops redraws while this runs, and the
                    // finally block unfreezes even after an error, which goes to the status bar
                    // instead.
                    var cAPI = API.Core.Factory.UdoFactoryClass.CreateDocument(String.Empty, API.Core.ObjectTypes.itemPhraseGroup) as API.Documents.ItemPhraseGroup.IItemPhraseGroup;
                    (cAPI as API.Core.UIUDOBean).LoadFromForm(form);
                    (cAPI as API.Core.UIUDOBean).LoadToForm(form);
                }
                catch (Exception ex)
                {
                    CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(ex.Message, SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
        }
        catch (Exception)
        {
            throw;
        }
    }

    ///<inheritdoc/>
    public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
    {
        try
        {
            try
            {
                // Both sizes come from the form XML under the current directory. If either is 0,
                // or reading throws, the resizer falls back to 330 by 520.
                var H = RectangleResizer.GetDefaultHeight(System.Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemPhrasesGroup\DORBEFEN_ItemPhrasesForm.xml", "DORBEFEN_ItemPhGrp_");
                var W = RectangleResizer.GetDefaultWidth(System.Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemPhrasesGroup\DORBEFEN_ItemPhrasesForm.xml", "DORBEFEN_ItemPhGrp_");

                if (H == 0 || W == 0)
                {
                    rectangleResizer = new RectangleResizer(330, 520);
                }
                else
                {
                    rectangleResizer = new RectangleResizer(H, W);
                }
            }
            catch (Exception)
            {
                rectangleResizer = new RectangleResizer(330, 520);
            }
            // Set again so the resize that follows loading is skipped.
            isFormResizedForInitialization = true;

        }
        catch (Exception)
        {
            throw;
        }
    }

    ///<inheritdoc/>
    public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
    {
        try
        {
            // Only after-action events resize, and only when the flag is clear. The flag is
            // cleared on every call, so a before-action event also lets the next after-action
            // event resize.
            if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
            {
                var form = itemEvent.CurrentForm;
                rectangleResizer.Resize(form, "oprRect");
            }

            isFormResizedForInitialization = false;
        }
        catch (Exception)
        {
            throw;
        }
    }
    #endregion
    private void SwitchPanel(ref PItemEvent itemEvent)
    {
    }

    /// <inheritdoc/>
    public override bool HandleEvent(ref PItemEvent itemEvent)
    {
        try
        {
            // This handler takes only events from forms with the same type id as the EnableEvent
            // attribute.
            return itemEvent.FormTypeEx == "DORBEFEN_ItemPhGrp";
        }
        catch (Exception)
        {
            throw;
        }
    }

    ///<inheritdoc/>
    public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
    {
        try
        {
        }
        catch (Exception)
        {
            throw;
        }
    }
}
