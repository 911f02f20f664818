// Replacement of the maker's framework (CylaLia.Core), written from its callers: a screen's handlers
// note for each matrix the folder (tab button) that shows it and that folder's pane level, so that a
// fault found in a matrix line (a formula) can open the folder before the cell takes the focus.

using System.Collections.Generic;

namespace CylaLia.Core.UI.Tools
{
    public class MatrixAdditionalInformation
    {
        public class MatrixInfo
        {
            public string ButtonUID { get; set; }
            public int PaneLevel { get; set; }
        }

        private readonly Dictionary<string, MatrixInfo> informations = new Dictionary<string, MatrixInfo>();

        public void AddInformation(string matrixUID, string buttonUID, int paneLevel)
        {
            informations[matrixUID] = new MatrixInfo { ButtonUID = buttonUID, PaneLevel = paneLevel };
        }

        /// <summary>The folder and pane of the matrix; null for a matrix not noted.</summary>
        public MatrixInfo GetInformations(string matrixUID)
        {
            MatrixInfo info;
            return matrixUID != null && informations.TryGetValue(matrixUID, out info) ? info : null;
        }
    }
}
