/*
 * Lays out a grid of camera player controls in a table panel and lets one extra hidden player take
 * over either a centred 3 by 3 block or the whole grid. Init must run first: it fixes the grid
 * size, computes the block's top-left cell, creates one player per cell and caches it under a
 * "row|col" key, then adds the extra player. ChangViewModel and PlayOtherWithView then hide grid
 * cells, move the extra player through Grid, and start or stop it through CameraManage, copying
 * the camera code, category and stream type from the selected cell. GetItem resolves a cell to
 * whichever control is currently showing it.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace LanraBex.GG.PlayerControl
{
    public class MultiPlayer : UserControl
    {
        /// <summary>
        /// 记录日志
        /// </summary>
        public Action<string> OnLog;

        /// <summary>
        /// Wraps tableLayoutPanel1 and is used to build the cells and to place and size the special
        /// player.
        /// </summary>
        private Grid Grid;

        /// <summary>
        /// Creates every player control and starts or stops playback on the special player.
        /// </summary>
        private CameraManage CameraManage;

        /// <summary>
        /// 特殊摄像机(用来切换视频)
        /// </summary>
        private Control SpecialCamera;

        /// <summary>
        /// 视图模式,默认为小视图
        /// </summary>
        public ViewType ViewType = ViewType.SmallView;

        /// <summary>
        /// 记录所有已经添加的摄像机的控件
        /// </summary>
        private Dictionary<string, Control> CacheList = new Dictionary<string, Control>();

        /// <summary>
        /// 记录最大视图对应的最大行数
        /// </summary>
        private int MaxRow = 0;

        /// <summary>
        /// 记录最大列对应的最大列数
        /// </summary>
        private int MaxCol = 0;

        /// <summary>
        /// 记录视频窗口的左上角起始的行数
        /// </summary>
        private int top = 0;

        /// <summary>
        /// 记录视频窗口的左上角起始列数
        /// </summary>
        private int left = 0;

        #region 辅助工具类

        /// <summary>
        /// 添加一条数据记录控件
        /// </summary>
        /// <param name="row"></param>
        /// <param name="col"></param>
        /// <param name="control"></param>
        private void AddCache(int row, int col, Control control)
        {
            // The separator keeps keys distinct: without it, row 1 column 12 and row 11 column 2
            // would both give "112"; with it they give "1|12" and "11|2".
            var key = row + "|" + col;
            // An existing key is replaced, so adding twice for one cell keeps only the last
            // control in the cache.
            if (CacheList.ContainsKey(key))
                CacheList[key] = control;
            else
                CacheList.Add(key, control);
        }

        /// <summary>
        /// 通过行列值获取控件
        /// </summary>
        /// <param name="row"></param>
        /// <param name="col"></param>
        private Control GetCache(int row, int col)
        {
            var key = row + "|" + col;
            if (CacheList.ContainsKey(key))
                return CacheList[key];
            // Null for a cell that was never added, such as any cell before Init runs or outside
            // the last Init's bounds.
            return null;
        }

        #endregion

        public MultiPlayer()
        {
            InitializeComponent();
            // Grid is bound to the designer's table panel, so InitializeComponent has to run
            // before it.
            Grid = new Grid(tableLayoutPanel1);
            CameraManage = new CameraManage();
        }

        /// <summary>
        /// Static, so the id in Global.Id is shared by every MultiPlayer instance rather than
        /// stored per control.
        /// </summary>
        public static void SetProcessId(string id)
        {
            Global.Id = id;
        }

        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region 控件初始化

        /// <summary>
        /// 初始化摄像机对应的方格
        /// </summary>
        /// <param name="maxRow"></param>
        /// <param name="maxCol"></param>
        public void Init(int maxRow, int maxCol)
        {
            MaxRow = maxRow;
            MaxCol = maxCol;
            // Centres the 3 by 3 block and rounds up when the spare count is odd: 5 rows give
            // ceil(1) = 1, so block rows 1 to 3; 6 rows give ceil(1.5) = 2, so block rows 2 to 4;
            // 7 columns give left = 2, so block columns 2 to 4.
            top = (int)Math.Ceiling((double)(MaxRow - 3) / 2);
            left = (int)Math.Ceiling((double)(MaxCol - 3) / 2);

            // top and left must already be set here, because AddSpecialCamera, called after the
            // loop, places the special player at them.
            Grid.BuildCells(maxRow, maxCol);
            for (int row = 0; row < maxRow; row++)
            {
                for (int col = 0; col < maxCol; col++)
                {
                    // One-based, row-major number of the cell: with 7 columns, row 1 column 2
                    // gives 7 * 1 + 2 + 1 = 10.
                    int index = maxCol * row + col + 1;

                    //顺序摄像机
                    Control device = CameraManage.CreatePlayer(String.Format("CameraControl{0}{1}", row, col), index);

                    // TableLayoutPanel.Controls.Add takes the column before the row.
                    tableLayoutPanel1.Controls.Add(device, col, row);
                    AddCache(row, col, device);
                }
            }

            //特殊摄像机添加
            AddSpecialCamera();
        }

        /// <summary>
        /// Designer layout: seven equal columns of about 14.29 percent and five rows of 20 percent,
        /// with the table and an empty panel both docked to fill the control; Init adds its players
        /// into this table.
        /// </summary>
        private void InitializeComponent()
        {
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.panel1 = new System.Windows.Forms.Panel();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 7;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 14.2857F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 14.2857F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 14.2857F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 14.2857F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 14.2857F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 14.2857F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 14.2857F));
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 5;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 20F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 20F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 20F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 20F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 20F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(845, 519);
            this.tableLayoutPanel1.TabIndex = 0;
            // 
            // panel1
            // 
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(845, 519);
            this.panel1.TabIndex = 1;
            // 
            // MultiControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Black;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Controls.Add(this.panel1);
            this.Name = "MultiControl";
            this.Size = new System.Drawing.Size(845, 519);
            this.ResumeLayout(false);

        }

        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.Panel panel1;
        #endregion

        #region 视图切换


        /// <summary>
        /// 添加特殊操作的摄像机
        /// </summary>
        private void AddSpecialCamera()
        {
            // Created with index -1, outside the one-based range used for grid cells, and kept
            // hidden until PlaySpecial shows it.
            var device = CameraManage.CreatePlayer("Special", -1);
            device.Visible = false;
            tableLayoutPanel1.Controls.Add(device, top, left);
            // Starts at the 3 by 3 size used by the nine-square view; SpecialSwitch moves and
            // resizes it for each view change.
            Grid.SetMerge(device, 3, 3);

            SpecialCamera = device;
        }

        /// <summary>
        /// 执行特殊摄像机的位置切换操作
        /// </summary>
        /// <param name="view"></param>
        private void SpecialSwitch(ViewType view)
        {
            // Max view moves the player to the top-left cell and stretches it over all MaxRow by
            // MaxCol cells; any other view puts it back on the centred block.
            if (view == ViewType.MaxView)//切换为最大视图时
            {
                Grid.SetPosition(SpecialCamera, 0, 0);
                Grid.SetMerge(SpecialCamera, MaxRow, MaxCol);
            }
            else
            {
                Grid.SetPosition(SpecialCamera, top, left);
                Grid.SetMerge(SpecialCamera, 3, 3);
            }
        }

        /// <summary>
        /// 启用特殊摄像机播放视频
        /// </summary>
        /// <param name="view"></param>
        /// <param name="rowIndex"></param>
        /// <param name="colIndex"></param>
        private void PlaySpecial(ViewType view, int rowIndex, int colIndex)
        {
            // The selected grid cell is read as ICamera so its current code, category and stream
            // type can be copied to the special player.
            var camera = GetCache(rowIndex, colIndex) as ICamera;
            string code = camera.CameraCode;
            CameraCatetory category = camera.currentCameraCatetory;
            string streamType = camera.StreamType;

            // Max view always asks for the configured main stream, whatever stream the cell was
            // using.
            if (view == ViewType.MaxView)
                streamType = ConfigProvider.UniCodeStreamMain;

            // The player is positioned before playback starts and before it becomes visible.
            SpecialSwitch(view);
            CameraManage.PlaySpecial(SpecialCamera, code, category, streamType);
            SpecialCamera.Visible = true;
        }

        /// <summary>
        /// 播放指定摄像头
        /// </summary>
        /// <param name="code"></param>
        /// <param name="categoryStr"></param>
        /// <param name="streamType"></param>
        private void PlaySpecial(string code, string categoryStr, string streamType)
        {
            // Always uses the centred block layout, whatever the current view.
            SpecialSwitch(ViewType.NineSquaredView);
            CameraManage.PlaySpecial(SpecialCamera, code, categoryStr, streamType);
            SpecialCamera.Visible = true;
        }

        /// <summary>
        /// 停止指定摄像机的播放
        /// </summary>
        private void StopSpecial()
        {
            // Playback is stopped first, then the player is hidden so the grid cells the caller
            // made visible show through.
            CameraManage.StopSpecial(SpecialCamera);
            SpecialCamera.Visible = false;
        }

        /// <summary>
        /// 获取特殊窗口的摄像机
        /// </summary>
        /// <returns></returns>
        public ICamera GetSpecialControl()
        {
            return SpecialCamera as ICamera;
        }

        /// <summary>
        /// 一键播放特殊窗口的摄像机
        /// </summary>
        /// <returns></returns>
        public void PlayOtherWithView(string code, string categoryStr, string streamType)
        {
            try
            {
                LogProvider.LogInfo("播放其他传入的地址");
                //设置成九宫格视图
                SetNineSquardVisible(false);
                //播放摄像机
                PlaySpecial(code, categoryStr, streamType);
                // ViewType is updated only when both steps above complete; an exception skips it
                // and is only logged.
                ViewType = ViewType.NineSquaredView;
            }
            catch (Exception ex)
            {
                LogProvider.LogError(ex.ToString());
            }
        }

        /// <summary>
        /// 通过行列值获取自身内部控件的摄像机
        /// </summary>
        /// <param name="row"></param>
        /// <param name="col"></param>
        /// <returns></returns>
        public Control GetItem(int row, int col)
        {
            // Max view hides every grid cell, so any row and column resolve to the special player.
            if (ViewType == ViewType.MaxView)
                return SpecialCamera;

            if (ViewType == ViewType.NineSquaredView)
            {
                // Cells in the centred block are hidden behind the special player in this view;
                // cells outside it still answer from the cache.
                if (IsInNineSquredView(row, col))
                    return SpecialCamera;
            }

            return GetCache(row, col);
        }

        /// <summary>
        /// 设置行列的可见状态
        /// </summary>
        /// <param name="flag"></param>
        private void SetNineSquardVisible(bool flag)
        {
            // A grid smaller than 3 in either direction has no centred block, so visibility is
            // left unchanged.
            if (MaxRow < 3 || MaxCol < 3)
                return;
            for (int i = 0; i < MaxRow; i++)
            {
                for (int j = 0; j < MaxCol; j++)
                {
                    var c = GetCache(i, j);
                    // Only block cells take the flag; every other cell is forced visible, which
                    // also undoes an earlier SetAllVisible(false).
                    if (IsInNineSquredView(i, j))
                    {
                        c.Visible = flag;
                    }
                    else
                    {
                        c.Visible = true;
                    }
                }
            }
        }

        /// <summary>
        /// 设置所有的可见状态
        /// </summary>
        /// <param name="flag"></param>
        private void SetAllVisible(bool flag)
        {
            for (int i = 0; i < MaxRow; i++)
            {
                for (int j = 0; j < MaxCol; j++)
                {
                    var c = GetCache(i, j);
                    c.Visible = flag;
                }
            }
        }

        /// <summary>
        /// 判断指定的行列是否属于九宫格视图中
        /// </summary>
        /// <param name="row"></param>
        /// <param name="col"></param>
        /// <returns></returns>
        private bool IsInNineSquredView(int row, int col)
        {
            // Inclusive bounds cover exactly three rows and three columns from top and left: with
            // top 1 and left 2, row 3 column 4 is inside and row 4 is not.
            return (row >= top
                   && row <= top + 2
                   && col >= left
                   && col <= left + 2);
        }

        /// <summary>
        /// 改变视图模式
        /// </summary>
        /// <param name="rowIndex"></param>
        /// <param name="colIndex"></param>
        /// <param name="viewType"></param>
        public void ChangViewModel(int rowIndex, int colIndex, ViewType viewType)
        {
            // Each branch sets grid visibility first and then starts or stops the special player;
            // ViewType is written last, so it keeps its old value if either step throws.
            if (viewType == ViewType.SmallView)
            {
                SetAllVisible(true);
                StopSpecial();
            }
            else if (viewType == ViewType.MaxView)
            {
                SetAllVisible(false);
                PlaySpecial(ViewType.MaxView, rowIndex, colIndex);
            }
            else if (viewType == ViewType.NineSquaredView)
            {
                SetNineSquardVisible(false);
                PlaySpecial(ViewType.NineSquaredView, rowIndex, colIndex);
            }
            // Also reached for a view value that no branch handles, which only records it.
            ViewType = viewType;
        }
        #endregion
    }
}
