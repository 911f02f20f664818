/*
 * Keeps process-wide static state shared by all callers: a list of form type identifiers, seeded
 * with one entry in the static constructor, and a link-clicked flag.
 */
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.SAP.ProductionOrder
{
    class SupportedReportForms
    {
        private static bool isLinkClicked;
        private static List<string> forms;

        static SupportedReportForms()
        {
            forms = new List<string>();

            forms.Add("154");
        }

        public static List<string> Forms
        {
            get
            {
                // Returns the shared list itself, not a copy, so any caller's changes reach all
                // other callers.
                return forms;
            }
        }

        public static bool IsLinkClicked
        {
            get
            {
                return isLinkClicked;
            }

            set
            {
                isLinkClicked = value;
            }
        }
    }
}
