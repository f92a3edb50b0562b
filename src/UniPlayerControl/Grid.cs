/*
 * Wraps a TableLayoutPanel to lay controls out in an evenly divided grid. BuildCells sets the row
 * and column counts with equal percentage sizes, after which SetPosition places a control in a
 * cell and SetMerge stretches it across neighbouring cells.
 */
using System.Windows.Forms;

namespace LanraBex.GG.PlayerControl
{
    /// <summary>
    /// 网格
    /// </summary>
    public class Grid
    {
        public Grid(TableLayoutPanel table)
        {
            Container = table;
        }

        /// <summary>
        /// 目标网格
        /// </summary>
        private TableLayoutPanel Container;

        /// <summary>
        /// 构建网格行列
        /// </summary>
        public void BuildCells(int MaxRow, int MaxCol)
        {
            Container.RowCount = MaxRow;
            Container.RowStyles.Clear();
            for (int i = 0; i < MaxRow; i++)
            {
                // Each row gets 100/MaxRow percent, so 3 rows get 33.33% each; a MaxRow of 0 adds
                // no styles because the loop never runs.
                Container.RowStyles.Add(new RowStyle(SizeType.Percent, 100.0f / MaxRow));
            }


            Container.ColumnCount = MaxCol;
            Container.ColumnStyles.Clear();
            for (int i = 0; i < MaxCol; i++)
            {
                Container.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100.0f / MaxCol));
            }
        }

        /// <summary>
        /// 设置对象的位置
        /// </summary>
        public void SetPosition(Control control, int targetRowindex, int targetColindex)
        {
            Container.SetRow(control, targetRowindex);
            Container.SetColumn(control, targetColindex);
        }

        /// <summary>
        /// 设置对象的大小
        /// </summary>
        public void SetMerge(Control control, int rowSpan = 1, int colSpan = 1)
        {
            // Spans extend right and down from the cell set by SetPosition, so a 2x2 merge placed
            // at (0,0) covers four cells.
            Container.SetRowSpan(control, rowSpan);
            Container.SetColumnSpan(control, colSpan);
        }
    }
}
