/*
 * Handles item events for forms of type "DORBEFEN_ItemPhGrp", tracking form state in two fields
 * set up by the constructor and form load. Before a matrix loads, a "Load" counter held in a user
 * data source is counted down, and the event is blocked while it is positive. When a watched item
 * changes, the form's data is read into an item phrase group document and written back while the
 * form is frozen. Form load picks the resizer's dimensions from the form's XML definition. Later
 * resizes stretch "oprRect", but the first resize after construction or load is skipped through a
 * flag.
 */
using CylaLia.ProcessForce.API.Documents.ItemPhraseGroup;
using CylaLia.ProcessForce.API.Globals;
using CylaLia.ProcessForce.UI.Forms.Custom.ItemPhrasesExChange;
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.ProcessForce.API.Models;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.Core.UI.Events;
using CylaLia.Core.Connection;
using System.Xml.Serialization;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.SystemObjects;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Messaging;
using CylaLia.Core.Helpers;
using CylaLia.ProcessForce.API.Documents.Production;
using CylaLia.ProcessForce.API.Globals.ItemPhrasConfiguration;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPhrasesGroup
{
    /// <summary>
    /// Uses the same form type string that HandleEvent compares against.
    /// </summary>
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_ItemPhGrp")]
    class ItemPhrasesGroupEventHandler: ApplicationItemEvent
    {
       

        public ItemPhrasesGroupEventHandler()
        {
            // Starts true so that the first resize event, raised while the form is being built, is
            // ignored by OnFormResizeAfter.
            isFormResizedForInitialization = true;

            // Starts empty; OnValidateAfter acts only on item UIDs found in this list.
            ItemsToValidate = new List<string>();
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var _Form = itemEvent.CurrentForm;
                try
                {
                    // If the data source is missing or its value is not a number, the inner catch
                    // absorbs the error and the event proceeds. For example, a value of "2" blocks
                    // this load and stores "1", the next load stores "0", and the third load goes
                    // through.
                    int load = Convert.ToInt32(_Form.DataSources.UserDataSources.Item("Load").Value);
                    if (load > 0)
                    {
                        // Setting the bubble flag to false cancels this matrix load while the
                        // counter is still positive.
                        SetBubbleEvent(false);
                        _Form.DataSources.UserDataSources.Item("Load").Value=(load-1).ToString();
                    }
                }
                catch
                {

                }

            }
            catch(Exception)
            {
                throw;
            }



        }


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

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemChanged
                    && ItemsToValidate.Contains(itemEvent.ItemUID)  
                   
                    )
                {
                    var _Form = itemEvent.CurrentForm;
                   
                    
                    {
                        try
                        {
                            _Form.Freeze(true);
                            // Creates an empty document and fills it from the form, then writes it
                            // straight back, so the form shows the values as the document holds
                            // them after loading.
                            IItemPhraseGroup _udo = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.ItemPhraseGroup) as IItemPhraseGroup;
                            (_udo as UIUDOBean).LoadFromForm(_Form);


                            (_udo as UIUDOBean).LoadToForm(_Form);





                        }
                        catch (Exception ex)
                        {
                            // Errors are reported on the status bar as a short message instead of
                            // being rethrown, and the finally block still unfreezes the form.
                            ConnectionHolder.Application.StatusBar.SetText(ex.Message, SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                        }
                        finally
                        {
                            _Form.Freeze(false);
                        }

                    }


                }
            }
            catch (Exception)
            {
                throw;
            }
        }


        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                try
                {
                    // Both dimensions are read from entries prefixed "DORBEFEN_ItemPhGrp_" in the
                    // form XML under the current working directory.
                    int defaultHeight = RectangleResizer.GetDefaultHeight(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ItemPhrasesGroup\\DORBEFEN_ItemPhrasesForm.xml", "DORBEFEN_ItemPhGrp_");
                    int defaultWidth = RectangleResizer.GetDefaultWidth(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ItemPhrasesGroup\\DORBEFEN_ItemPhrasesForm.xml", "DORBEFEN_ItemPhGrp_");
                    // A zero for either dimension is treated as missing, and the fallback is
                    // height 330 and width 520, following the argument order used below.
                    if (defaultHeight == 0 || defaultWidth == 0)
                    {
                        rectangleResizer = new RectangleResizer(330, 520);
                    }
                    else
                    {
                        rectangleResizer = new RectangleResizer(defaultHeight, defaultWidth);
                    }

                }
                catch (Exception)
                {

                    // The same fallback size is used if reading the XML throws.
                    rectangleResizer = new RectangleResizer(330, 520);

                }

                // Re-arms the skip so the resize that comes with loading does not stretch the
                // rectangle.
                isFormResizedForInitialization = true;
            }


            catch (Exception)
            {
                throw;
            }
        }
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Only the after-action phase resizes, and only when no skip is pending.
                if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
                {
                    var xform = itemEvent.CurrentForm;


                    rectangleResizer.Resize(xform, "oprRect");




                }
                // Cleared after every resize event, so each arming skips exactly one event.
                isFormResizedForInitialization = false;
            }
            catch (Exception)
            {
                throw;
            }
        }



        private void SwitchPanel(ref PItemEvent itemEvent)
        {
          
        }

       
    
    

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // This handler only processes events from forms of type "DORBEFEN_ItemPhGrp".
            return itemEvent.FormTypeEx == "DORBEFEN_ItemPhGrp";

        }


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
}
