/*
 * Shows a DataTable in a grid by keeping a reference to it and answering each cell request from
 * its rows, with RowCount set to the table's row count. SetVirtualDataSource stores the table and
 * UpdateSysGridView syncs RowCount, while CellValueNeeded reads values and CellClick toggles
 * check-box values in that same table. The constructor applies styling and wires the painting,
 * click and value handlers once. Mouse-wheel and scroll handlers work out page counts from the
 * bound DataSource and PagingSize before calling initGrid. Exceptions in every method are caught
 * and discarded.
 */
using System;
using System.Windows.Forms;
using System.Data;
using System.Drawing;
namespace GalneVan.Tools.SysDataGridView
{
    public class SysDataGridView : DataGridView
    {
        /// <summary>
        /// Paging state shared by the wheel, scroll and SetPageControlData methods; none of it
        /// affects which rows CellValueNeeded reads.
        /// </summary>
        int m_TotalPage = 0;
        int m_CurrentPage = 0;
        int m_RecordCount = 0;
        DataTable m_PageTable = null;
        /// <summary>
        /// Holds the caller's own table, not a copy, so toggles from CellClick and Rows.Clear in
        /// ClearSysGridView change that table.
        /// </summary>
        public DataTable m_dtCacheSource = null;
        private int m_PagingSize = 0;
        public int PagingSize
        {
            get
            {
                return m_PagingSize;
            }
            set
            {
                m_PagingSize = value;
            }
        }
        
        public SysDataGridView():base()
        {
            SetGridProperties();
        }
        /// <summary>
        /// If no table has been set, the null access throws and is swallowed, leaving RowCount as
        /// it was.
        /// </summary>
        public void ClearSysGridView()
        {
            try
            {
                m_dtCacheSource.Rows.Clear();
                UpdateSysGridView();
            }
            catch (Exception )
            {

            }
        }

        
        public void SetVirtualDataSource(DataTable p_objDataTable)
        {
            try
            {
                
                m_dtCacheSource = p_objDataTable;
                UpdateSysGridView();
            }
            catch
            {

            }
        }

        /// <summary>
        /// RowCount must match the table or CellValueNeeded asks for rows that do not exist; a
        /// 250-row table gives RowCount 250, a null table gives 0.
        /// </summary>
        public void UpdateSysGridView()
        {
            try
            {
                if (m_dtCacheSource != null && m_dtCacheSource.Rows != null)
                    this.RowCount = m_dtCacheSource.Rows.Count;
                else
                    this.RowCount = 0;
            }
            catch (Exception)
            {
                this.RowCount = 0;
            }
        }
        public void SetPageControlData(ref DataTable p_objRecordTable, int p_intPagingSize, String p_strFolderName)
        {
            try
            {

                initGrid();
                // Only resets to the first page when more than one page has been counted earlier.
                if (m_TotalPage > 1)
                    m_CurrentPage = 0;
                else
                {
                }
                
            }
            catch (Exception )
            {
            }
        }

       

        private void SetGridProperties()
        {
            try
            {
                // Same blue as the end colour of the header gradient in CellPainting, so gridlines
                // and headers match.
                this.GridColor = Color.FromArgb(190, 218, 255);
                this.CellBorderStyle = DataGridViewCellBorderStyle.SingleHorizontal;
                this.ReadOnly = true;
                this.RowHeadersVisible = false;
                this.Dock = DockStyle.Fill;
                this.BackgroundColor = Color.White;
                this.EnableHeadersVisualStyles = false;
                this.AllowUserToResizeRows = false;
                this.AllowUserToAddRows = false;
                this.AllowUserToDeleteRows = false;
                this.RowHeadersVisible = false;

                this.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
                this.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.EnableResizing;
                this.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
                this.ColumnHeadersDefaultCellStyle.BackColor = Color.AliceBlue;               
                this.CellPainting += new DataGridViewCellPaintingEventHandler(SysDataGridView_CellPainting);
                this.CellClick += new DataGridViewCellEventHandler(SysDataGridView_CellClick);
                this.CellValueNeeded += new DataGridViewCellValueEventHandler(SysDataGridView_CellValueNeeded);
                
            }
            catch (Exception )
            {
            }
        }


        void SysDataGridView_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                // Exact type comparison, so a class derived from DataGridViewCheckBoxColumn is not
                // toggled.
                if (this.Columns[e.ColumnIndex].GetType() == typeof(DataGridViewCheckBoxColumn))
                {
                    // Uses the grid column index as the table column index, so grid columns must
                    // be in table order; a DBNull value makes Convert throw and the click does
                    // nothing.
                    Boolean curState = Convert.ToBoolean(m_dtCacheSource.Rows[e.RowIndex][e.ColumnIndex]);
                    m_dtCacheSource.Rows[e.RowIndex][e.ColumnIndex] = !curState;
                    // Repaints so the grid asks CellValueNeeded again and shows the flipped value.
                    this.Refresh();
                }
                    
            }
            catch
            {

            }
        }


        public void SysDataGridView_CellValueNeeded(object sender, DataGridViewCellValueEventArgs e)
        {
            int RowIndexEx = 0;
            try
            {
                // Row and column indexes map one to one onto the table; an out-of-range index
                // throws and the cell is left blank.
                object dc = m_dtCacheSource.Rows[e.RowIndex][e.ColumnIndex];
                e.Value = dc;
            }
            catch (Exception )
            {
                
            }

        }

        void SysDataGridView_MouseWheel(object sender, MouseEventArgs e)
        {
            try
            {
                // Delta is negative when the wheel turns down, the only direction handled.
                int Step = e.Delta;
                if (this.DataSource != null)
                {
                    // DataSource must be a DataTable; any other type throws on the cast and the
                    // handler does nothing.
                    DataTable p_DataTable =(DataTable) this.DataSource;
                    if (Step < 0)
                    {
                        this.m_RecordCount = p_DataTable.Rows.Count;
                        // Ceiling division: 250 rows with PagingSize 100 gives 250 % 100 = 50, so
                        // 2 + 1 = 3 pages; 200 rows gives 2. A PagingSize of 0 throws here, before
                        // the page is advanced.
                        if (m_RecordCount % m_PagingSize == 0)
                            this.m_TotalPage = p_DataTable.Rows.Count / m_PagingSize;
                        else
                            this.m_TotalPage = p_DataTable.Rows.Count / m_PagingSize + 1;
                        m_CurrentPage++;
                        // Past the last page nothing is loaded, though the counter stays
                        // incremented.
                        if (m_CurrentPage > m_TotalPage)
                        {
                        }
                        else
                        {
                            
                            initGrid();
                        }
                    }


                }
            }
            catch
            {
            }
        }

        void SysDataGridView_Scroll(object sender, ScrollEventArgs e)
        {
            try
            {
                if (e.Type == ScrollEventType.SmallIncrement)
                {
                    if (this.DataSource != null)
                    {
                        DataTable p_DataTable = (DataTable)this.DataSource;

                        // Incremented before the page count, so with PagingSize 0 the page still
                        // advances before the division throws.
                        m_CurrentPage++;
                        m_RecordCount = p_DataTable.Rows.Count;
                        if (m_RecordCount % m_PagingSize == 0)
                            m_TotalPage = p_DataTable.Rows.Count / m_PagingSize;
                        else
                            m_TotalPage = p_DataTable.Rows.Count / m_PagingSize + 1;
                        if (m_CurrentPage > m_TotalPage)
                        {
                        }
                        else
                        {
                            initGrid();
                        }
                    }
                }
                
            }
            catch
            {
            }
        }


        public void initGrid()
        {

        }

        void SysDataGridView_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            try
            {
                // A negative row index means a column header cell.
                if (e.RowIndex < 0)
                {
                    Brush gradientBrush = new System.Drawing.Drawing2D.LinearGradientBrush(e.CellBounds,Color.White, Color.FromArgb(190, 218, 255), System.Drawing.Drawing2D.LinearGradientMode.Vertical);
                    e.Graphics.FillRectangle(gradientBrush, e.CellBounds);
                    gradientBrush.Dispose();
                    // Background is left out so the gradient just drawn stays visible under the
                    // border and text.
                    e.Paint(e.CellBounds, DataGridViewPaintParts.Border | DataGridViewPaintParts.ContentForeground);
                    // Stops the grid's default header painting from drawing over this.
                    e.Handled = true;
                }
            }
            catch (Exception )
            {
            }
        }


    }
}
