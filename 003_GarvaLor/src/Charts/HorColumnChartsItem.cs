/*
 * Draws one horizontal bar of a chart with GDI+ from the colour blocks in a DataItem. The blocks
 * are either stacked end to end along the X axis or placed side by side as thinner bars,
 * optionally with a slanted top and right face for a 3D look. DoDraw runs DrawInit to reset the
 * shared cursor fields (index, X, Y, sum or maximum, block height), then calls DrawNextBlock once
 * per block; each call draws the block at currentIndex and moves the cursor on. Draw3DElement also
 * reads currentIndex, so it must run before the cursor moves. DataItem and DataBlock hold the
 * named values, enable flags and colours that the drawing reads.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
namespace Charts
{
    /// <summary>
    /// Keeps one Graphics for its whole life; the drawing state lives in private fields that
    /// DrawInit resets, so the same instance can be drawn again through DoDraw.
    /// </summary>
    public class HorColumnChartsItem
    {
        public HorColumnChartsItem(Graphics graphics, DataItem data, bool is3D = false)
        {
            m_graphics = graphics;
            Data = data;
            Is3D = is3D;
        }

        /// <summary>
        /// yPos is the vertical centre of the bar and height its full thickness. length is the
        /// pixel length that the full sum (Stack) or the largest value (Juxtaposition) maps to, and
        /// chartRect is the area the blocks are clipped to.
        /// </summary>
        public HorColumnChartsItem(Graphics graphics, DataItem data, double yPos, double height, double length, RectangleF chartRect, ChartStyle drawStyle, bool is3D = false)
            :this(graphics, data, is3D)
        {
            DrawYPos = yPos;
            DrawHeight = height;
            DrawLength = length;
            ChartsRect = chartRect;
            DrawStyle = drawStyle;
        }

        public DataItem Data { get; set; }

        public double DrawYPos { get; set; }

        public double DrawHeight { get; set; }

        public double DrawLength { get; set; }

        public RectangleF ChartsRect { get; set; }

        public bool Is3D { get; set; }

        public ChartStyle DrawStyle { get; set; }

        #region 绘制3D效果

        /// <summary>
        /// 根据矩形框创建出3D效果的顶部多边形和右侧多边形
        /// </summary>
        /// <param name="rect"></param>
        /// <param name="topPolygon"></param>
        /// <param name="rightPolygon"></param>
        private void Create3DPolygon(RectangleF rect, out PointF[] topPolygon, out PointF[] rightPolygon)
        {
            // An empty rectangle yields null polygons, which Draw3DElement treats as nothing to
            // draw.
            if (rect.IsEmpty)
            {
                topPolygon = null;
                rightPolygon = null;
                return;
            }

            // The slanted faces are the block's top and right edges shifted up and right by a
            // third of the block height. Example: left 10, top 20, width 50, height 30 gives depth
            // 10, a top face (20,10),(70,10),(60,20),(10,20) and a right face
            // (60,20),(70,10),(70,40),(60,50).
            float depth = rect.Height/3f;

            float leftSmall = rect.Left + depth;
            float topSmall = rect.Top - depth;
            float rightSmall = rect.Left + rect.Width;
            float rightBigger = rightSmall + depth;
            float bottomSmall = rect.Top + rect.Height;

            var smallLeftTop = new PointF(leftSmall, topSmall);
            var smallRightTop = new PointF(rightBigger, topSmall);
            var bigRightTop = new PointF(rightSmall, rect.Top);
            var bigLeftTop = new PointF(rect.Left, rect.Top);

            topPolygon = new[] { smallLeftTop, smallRightTop, bigRightTop, bigLeftTop };

            var bpBigRightTop = bigRightTop;
            var bpSmallRightTop = smallRightTop;
            var bpSmallRightBottom = new PointF(rightBigger, bottomSmall - depth);
            var bpBigRightBottom = new PointF(rightSmall, bottomSmall);

            rightPolygon = new[] { bpBigRightTop, bpSmallRightTop, bpSmallRightBottom, bpBigRightBottom };
        }

        /// <summary>
        /// Paints the top and right faces in darker shades of the block's colour. The colour is
        /// taken from Data.Value[currentIndex], so the caller must still point currentIndex at the
        /// block being drawn. This runs before the front rectangle is filled, so the front face
        /// covers the edges the faces share with it.
        /// </summary>
        private void Draw3DElement(RectangleF blockRect)
        {
            PointF[] topPoly, rightPoly;
            Create3DPolygon(blockRect, out topPoly, out rightPoly);

            if (topPoly == null || rightPoly == null)
                return;

            var hsl = ColorUtil.RGB2HSL(Data.Value[currentIndex].DrawColor);

            //top block 颜色为原色60%亮度的颜色
            //右侧区域 颜色为原色50%亮度的颜色
            double topBlockLuminance = hsl.Luminance * 0.6;
            double rightBlockLuminance = hsl.Luminance * 0.5;

            //+500是因为右侧的3D条块可能会超出原矩形的范围
            RectangleF chartsRectBigger = ChartsRect;
            chartsRectBigger.Width += 500;

            //top 部分的颜色
            hsl.Luminance = topBlockLuminance;
            Brush tbBrush = new SolidBrush(ColorUtil.HSL2RGB(hsl));
            // The type bytes mark the first point as the start of the figure and the other three
            // as line segments, giving a four-sided outline for the region.
            var gp = new GraphicsPath(topPoly, new byte[] { 0, 1, 1, 1 });
            Region tbRegion = new Region(gp);
            // Clipping against the widened chart rectangle trims the face at the chart's top, left
            // and bottom edges, but still lets it reach up to 500 pixels past the right edge.
            tbRegion.Intersect(chartsRectBigger);
            if (!tbRegion.IsEmpty(m_graphics))
                m_graphics.FillRegion(tbBrush, tbRegion);

            //right 部分的颜色
            hsl.Luminance = rightBlockLuminance;
            Brush rbBrush = new SolidBrush(ColorUtil.HSL2RGB(hsl));
            var rightPath = new GraphicsPath(rightPoly, new byte[] { 0, 1, 1, 1 });
            var rbRegion = new Region(rightPath);
            rbRegion.Intersect(chartsRectBigger);
            if (!rbRegion.IsEmpty(m_graphics))
                m_graphics.FillRegion(rbBrush, rbRegion);

            // Brushes, paths and regions wrap GDI+ handles, so all six are disposed once both
            // faces are filled.
            tbBrush.Dispose(); gp.Dispose(); tbRegion.Dispose();
            rbBrush.Dispose(); rightPath.Dispose(); rbRegion.Dispose();
        }
        
        #endregion
        
        /// <summary>
        /// DrawNextBlock is called once for every block, disabled ones included, so the cursor
        /// walks the whole list exactly once. It runs forward from index 0 in Stack style and
        /// backward from the last index in Juxtaposition style. For any other style nothing is
        /// drawn.
        /// </summary>
        public void DoDraw()
        {
            DrawInit();

            Data.Value.ForEach( block => { DrawNextBlock(); });
        }

        /// <summary>
        /// 初始化
        /// </summary>
        private void DrawInit()
        {
            // Stack lengths are shares of the sum of enabled values, so disabled blocks take up no
            // space.
            if (DrawStyle == ChartStyle.Stack)
            {
                blockValueSum = 0;
                Data.Value.ForEach(block => 
                {
                    if (block.IsEnable)
                    {
                        blockValueSum += block.Value;
                    }
                });
            }
            else if (DrawStyle== ChartStyle.Juxtaposition)
            {
                // Side-by-side lengths are scaled to the largest enabled value. The bar thickness
                // is split among the enabled blocks, with a blockInterval gap between neighbours.
                blockValueMax = 0;
                enableCount = 0;
                Data.Value.ForEach(block => 
                {
                    if (block.IsEnable)
                    {
                        if (block.Value > blockValueMax)
                        {
                            blockValueMax = block.Value;
                        }
                        enableCount++;
                    }
                });
                // Example: DrawHeight 30, blockInterval 2 and three enabled blocks give (30 - 2*2)
                // / 3 ≈ 8.67 per block.
                blockHeight = (float)((DrawHeight - blockInterval * (enableCount - 1)) / enableCount);
            }

            if (DrawStyle == ChartStyle.Stack)
            {
                // Stacked blocks start at the chart's left edge and share one row centred on
                // DrawYPos, DrawHeight tall.
                currentXPos = ChartsRect.Left;
                currentYPos = DrawYPos - DrawHeight / 2;
                currentIndex = 0;
            }
            else if (DrawStyle== ChartStyle.Juxtaposition)
            {
                // Drawing starts with the last block in the lowest slot and moves up, so the first
                // enabled block ends up in the top slot. With the numbers above, the start is
                // DrawYPos - 15 + 10.67 * 2 ≈ DrawYPos + 6.33, so that block's bottom lands at
                // DrawYPos + 15.
                currentIndex = Data.Value.Count - 1;
                currentXPos = ChartsRect.Left;
                currentYPos = DrawYPos - DrawHeight / 2 + (blockHeight + blockInterval) * (Data.GetEnableCount() - 1);
            }
        }

        /// <summary>
        /// 绘制一个图块
        /// </summary>
        private void DrawNextBlock()
        {
            // A disabled block only moves the index in the style's direction; it takes neither
            // length nor a vertical slot.
            if (!Data.Value[currentIndex].IsEnable)
            {
                if (DrawStyle == ChartStyle.Stack)
                    currentIndex++;
                else if (DrawStyle == ChartStyle.Juxtaposition)
                    currentIndex--;
                return;
            }

            // The brush is created per block and disposed at the end of this method; the early
            // return above happens before it exists.
            Brush blockBrush = new SolidBrush(Data.Value[ currentIndex ].DrawColor);

            //如果是堆栈显示
            if (DrawStyle == ChartStyle.Stack)
            {
                //长度 = 块数值 / 总数值 * 可以绘制的长度
                var length = blockValueSum == 0 ? 0 : Data.Value[currentIndex].Value / blockValueSum * DrawLength;
 
                //当值为0是，赋值为1，否则会为照成图形滤失
                if (Math.Abs(length)<= 0.000001)
                {
                    length = 1;
                }

                //计算Block的位置
                var left = (float)currentXPos;
                // Example: enabled values 10 and 30 with DrawLength 200 give lengths 10/40*200 =
                // 50 and 150, so the row runs from ChartsRect.Left to Left+50 and then on to
                // Left+200.
                var right = left+ (float)length;
                var top = (float)currentYPos;
                var bottom= (float)(currentYPos + DrawHeight);
                var rect = RectangleF.FromLTRB(left,top,right,bottom);

                // The 3D faces use the unclipped rectangle and are drawn first; only afterwards is
                // the front face clipped to ChartsRect.
                if (Is3D)
                    Draw3DElement(rect);

                //裁剪区域
                rect.Intersect(ChartsRect);

                //如果矩形不为空，则绘制
                if (!rect.IsEmpty)
                {
                    m_graphics.FillRectangle(blockBrush,rect);
                }

                //调整位置
                currentXPos = right;
                currentIndex++;
            }
            //并列显示
            else
            {
                if (DrawStyle == ChartStyle.Juxtaposition)
                {
                    //长度 = 块数值 / 最大数值 * 可以绘制的长度
                    var length = blockValueMax == 0 ? 0 : Data.Value[currentIndex].Value / blockValueMax * DrawLength;

                    //当值为0是，赋值为1，否则会为照成图形滤失
                    if (Math.Abs(length) <= 1)
                    {
                        // In this style any length up to one pixel becomes exactly one pixel.
                        // Example: values 5 and 20 with DrawLength 200 scale against the maximum
                        // 20 to 50 and 200 pixels, both starting at ChartsRect.Left.
                        length = 1;
                    }

                    //计算Block的位置
                    var left = (float)currentXPos;
                    var right = left + (float)length;
                    var top = (float)currentYPos;
                    // Each side-by-side block is blockHeight thick, the share computed in
                    // DrawInit.
                    var bottom = top + blockHeight;
                    var rect = RectangleF.FromLTRB(left, top, right, bottom);

                    if (Is3D)
                        Draw3DElement(rect);

                    //裁剪区域
                    rect.Intersect(ChartsRect);

                    //如果矩形不为空，则绘制
                    if (!rect.IsEmpty)
                    {
                        m_graphics.FillRectangle(blockBrush, rect);
                    }

                    //调整位置
                    currentYPos -= blockInterval + blockHeight;
                    // Having moved up one slot (gap plus block height), the cursor now points at
                    // the previous block, which is drawn directly above this one.
                    currentIndex--;
                }
            }

            blockBrush.Dispose();
        }

        /// <summary>
        /// Gap in pixels between side-by-side blocks; both DrawInit and DrawNextBlock use it, so
        /// changing it moves every slot.
        /// </summary>
        private double blockInterval = 2;
        private double blockValueSum;
        /// <summary>
        /// currentXPos, currentIndex and currentYPos form the drawing cursor that DrawInit sets and
        /// each DrawNextBlock call advances.
        /// </summary>
        private double currentXPos;
        private int currentIndex;
        private double blockValueMax;
        private float blockHeight;
        private double currentYPos;
        private int enableCount;
        private readonly Graphics m_graphics;
    }





    /// <summary>
    /// One named bar: an ordered list of blocks whose order sets the drawing order, plus lookup and
    /// aggregate helpers over the enabled blocks.
    /// </summary>
    public class DataItem
    {
        public DataItem()
        {
            ItemName = "";
            Value = new List<DataBlock>();
        }

        public DataItem(string name, IEnumerable<DataBlock> value=null)
        {
            ItemName = name;
            // The incoming sequence is copied into a new list, so later changes to the caller's
            // collection do not reach this item; the DataBlock objects themselves are shared.
            Value = value == null ? new List<DataBlock>() : new List<DataBlock>(value);
        }

        public string ItemName { get; set; }

        public List<DataBlock> Value { get; }

        /// <summary>
        /// 更新显示名称
        /// </summary>
        /// <param name="szValue"></param>
        public void ChangeValue(string szValue)
        {
            ItemName = szValue;
        }

        /// <summary>
        /// 获取Enable状态的最大值
        /// </summary>
        /// <returns></returns>
        public double GetMaxValue()
        {
            // Because the search starts at zero, negative or all-disabled values give 0, the same
            // result as an empty list.
            double retValue = 0;
            if (Value == null || Value.Count <= 0)
            {
                return retValue;
            }
            for (int i = 0; i < Value.Count; i++)
            {
                DataBlock data = Value[i];
                if (data.IsEnable && data.Value > retValue)
                {
                    retValue = data.Value;
                }
            }
            return retValue;
        }

        /// <summary>
        /// 获取数据和值
        /// </summary>
        /// <returns>数据和值</returns>
        public double GetSumValue()
        {
            // Disabled blocks are left out, matching the total that DrawInit builds for the Stack
            // layout.
            double retValue = 0;
            if (Value == null || Value.Count <= 0)
            {
                return retValue;
            }
            for (int i = 0; i < Value.Count; i++)
            {
                if (Value[i].IsEnable)
                {
                    retValue += Value[i].Value;
                }
            }
            return retValue;
        }

        /// <summary>
        /// 设置Block的使能状态
        /// </summary>
        /// <param name="blockName">块名称</param>
        /// <param name="enable"></param>
        public void SetBlockEnable(string blockName, bool enable)
        {
            // An unknown name is ignored without error; only the first block with that name is
            // changed.
            var block = GetBlockByName(blockName);
            if (block!=null)
            {
                block.IsEnable = enable;
            }
        }
        /// <summary>
        /// 设置Block数值
        /// </summary>
        /// <param name="blockName">块名称</param>
        /// <param name="value">新数据值</param>
        public void SetBlockValue(string blockName, double value)
        {
            var block = GetBlockByName(blockName);
            if (block != null)
            {
                block.Value = value;
            }
        }

        /// <summary>
        /// 添加数据Block
        /// </summary>
        /// <param name="blockName"></param>
        /// <param name="value"></param>
        public void AddBlock(string blockName,double value)
        {
            // Adding to an existing name adds to that block's value instead of creating a
            // duplicate; new blocks start enabled and with an empty colour.
            var block=Value.Find(p=>p.BlockName.Equals(blockName));
            if (block==null)
            {
                Value.Add(new DataBlock(blockName, value));
            }
            else
            {
                block.Value += value;
            }
        }

        /// <summary>
        /// 根据Block名称获取数据Block
        /// </summary>
        /// <param name="blockName"></param>
        /// <returns></returns>
        public DataBlock GetBlockByName(string blockName)
        {
            // Returns the first block whose name matches by ordinal, case-sensitive string
            // equality, or null when none matches.
            return Value.Find(block => block.BlockName.Equals(blockName));
        }

        /// <summary>
        /// 获取有效的数据图块个数
        /// </summary>
        /// <returns></returns>
        public int GetEnableCount()
        {
            // Counts enabled blocks only; DrawInit uses it to place the first side-by-side slot.
            int retCount = 0;
            Value.ForEach(block =>
            {
                if (block.IsEnable)
                    retCount++;
            });
            return retCount;
        }
    }

    /// <summary>
    /// One named value with an enable flag and the colour it is drawn in.
    /// </summary>
    public class DataBlock
    {
        /// <summary>
        /// The parameterless constructor leaves IsEnable false, so such a block is skipped by every
        /// aggregate and by the drawing until it is enabled.
        /// </summary>
        public DataBlock()
        {
        }

        public DataBlock(string name, double value, bool enable=true)
        {
            BlockName = name;
            Value = value;
            IsEnable = enable;
            // Color.Empty has all ARGB components zero, so a block whose colour is never set is
            // painted fully transparent.
            DrawColor = Color.Empty;
        }

        public string BlockName { get; set; }

        public double Value { get; set; }

        public bool IsEnable { get; set; }

        public Color DrawColor { get; set; }
    }
}
