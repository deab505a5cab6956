/*
 * A WinForms Panel subclass with a switch for buffered painting, plus a border colour choice and a
 * curved-edge flag that it only stores.
 */
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing.Drawing2D;
using System;

namespace GalneVan.Tools.SysPanel
{
    public class SysPanel : Panel
    {
        private bool isDoubleBuffer;
        /// <summary>
        /// The setter keeps the flag and turns both paint styles on or off together. The getter
        /// reports the stored flag, not the control's live style.
        /// </summary>
        public bool DoubleBuffer { get { return isDoubleBuffer; } set { isDoubleBuffer = value; SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, isDoubleBuffer); } }
        public SysPanel() : base()
        {
        }

        public enum MyEnum { Default, Black, Red, Blue, Green };
        private MyEnum panelBorderColor;

        public MyEnum PanelBorderColor
        {
            get { return panelBorderColor; }
            set { panelBorderColor = value; }
        }

        #region "EdgeType"
        /// <summary>
        /// This public field backs IsCurledEdge, so writing to either one changes the same value.
        /// </summary>
        public Boolean f_blnCurvedge;
        /// <summary>
        /// Despite the blank line, this attribute applies to the IsCurledEdge property, which lists
        /// it in the designer's property grid.
        /// </summary>
        [Browsable(true)]

        public Boolean IsCurledEdge
        {
            get { return f_blnCurvedge; }
            set { f_blnCurvedge = value; }
        }

        #endregion
    }
}
