using System;

namespace CylaLia.ProcessForce.API.Tools.AppEngine
{
    public static partial class AppEngineManagerUI
    {
        /// <summary>Whether the menu entry opens an app engine form. The add-on's menu file holds no app engine entry
        /// (see SetAEMenu), so none does.</summary>
        public static bool IsAEForm(string menuUid)
        {
            return false;
        }

        public static void OpenForm(string menuUid)
        {
            throw new NotSupportedException("The app engine's forms are in no file of the repository.");
        }
    }
}
