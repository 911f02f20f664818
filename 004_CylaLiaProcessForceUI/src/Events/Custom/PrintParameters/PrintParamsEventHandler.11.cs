/*
 * Handles events for a print-parameters form. On resize it sets up the line matrix again, and on
 * key-down it reads a key code sent as UTF-8 text in the event's custom data and sends it to the
 * grid, the choose button or a menu command. Menu-highlight and print events are only logged. Each
 * handler acts only on the form UID it is given and keeps no state between calls.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    class PrintParamsEventHandler : ApplicationItemEvent
    {
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Runs after every resize and sets up that form's line matrix again.
            Methods.InitalizeMatrix(FormUID, (int)PPEFormVisualItems.LINEMATRIX);
        }

        public override void OnFormKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {
            byte[] keys;
            keys = new byte[2] { 17, 16 };
            // The text should hold a decimal key code. int.Parse throws on non-numeric text, and
            // the unchecked byte cast keeps only the low 8 bits, so "273" compares as 17.
            string txt = System.Text.Encoding.UTF8.GetString(itemEvent.CustomData);

            System.Diagnostics.Debug.WriteLine("FType: " + itemEvent.FormTypeEx + ",Type: " + itemEvent.EventType + ",txt: " + txt + " , UID: " + FormUID, "BX Debug OnFormKeyDownAfter");

            // A code found in keys moves focus to the matrix. Empty text means there is no key
            // code, so the choose button is activated instead.
            if (!string.IsNullOrEmpty(txt) && keys.ToList().Contains((byte)int.Parse(txt)))
            {
                Methods.ActivateOnGridIfExist(FormUID, (int)PPEFormVisualItems.LINEMATRIX);
            }
            else if (string.IsNullOrEmpty(txt))
            {
                Methods.ActivateButtonIfExist(FormUID, (int)PPEFormVisualItems.CHOOSE);
            }
            else
            {
                byte[] fKeys;
                fKeys = new byte[] { 112, 113, 114, 115, 116, 117, 118, 119, 120, 121, 122, 123 };

                // Codes 112 to 123 pass this check, but the switch maps only F1, F2, F4 and F5 to
                // menu items. The other codes reach the default case and do nothing.
                if (fKeys.ToList().Contains((byte)int.Parse(txt)))
                {
                    // Menu activation is skipped entirely when SBOApp is null.
                    if (SBOApp != null)
                    {
                        switch (int.Parse(txt))
                        {
                            case 112: //f1
                                SBOApp.ActivateMenuItem("3586");
                                break;
                            case 113: //f2
                                SBOApp.ActivateMenuItem("3587");
                                break;
                            case 115: //f4
                                SBOApp.ActivateMenuItem("1288");
                                break;
                            case 116: //f5
                                SBOApp.ActivateMenuItem("1289");
                                break;
                            default:
                                break;
                        }
                    }
                }
            }

        }

        public override void OnFormMenuHighLightAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // CustomData is interpolated directly here, so for a byte array the log shows its type
            // name rather than its contents.
            Debug.Log($"FormUID {FormUID}, FormType {itemEvent.FormTypeEx}, Event {itemEvent.EventType}:[{itemEvent.CustomData}] from before", logPriority: 0);

        }

        public override void OnPrintAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Debug.Log($"FormUID {FormUID}, FormType {itemEvent.FormTypeEx}, Event {itemEvent.EventType}:[{itemEvent.CustomData}] from before", logPriority: 0);

        }

        public override void OnPrintDataAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Debug.Log($"FormUID {FormUID}, FormType {itemEvent.FormTypeEx}, Event {itemEvent.EventType}:[{itemEvent.CustomData}] from before", logPriority: 0);

        }
    }
}
