// Stand-in for the commercial DevComponents DotNetBar library (not available): the check-box grid column
// this project uses, as a plain DataGridView check-box column with the members it sets.
using System.Windows.Forms;

namespace DevComponents.DotNetBar.Controls
{
    public class DataGridViewCheckBoxXColumn : DataGridViewCheckBoxColumn
    {
        /// <summary>Whether new cells start checked.</summary>
        public bool Checked { get; set; }

        /// <summary>The check state of new cells.</summary>
        public CheckState CheckState { get; set; }

        /// <summary>The value a checked cell stands for.</summary>
        public object CheckValue
        {
            get { return TrueValue; }
            set { TrueValue = value; }
        }
    }
}
