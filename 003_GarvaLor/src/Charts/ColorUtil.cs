/*
 * Hands out integer tags, each tied to its own cycling queue of colors copied from one of the
 * fixed palettes below, and converts colors between RGB and HSL. A caller gets a tag from
 * CreateColorQueue, calls GetNextColor with it as often as needed, and releases it with
 * DisposeColorQueue; all three share the static RecordDict, so tags are global to the process. The
 * conversion methods touch no shared state and round their results to two decimal places by
 * formatting to text and parsing back.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace Charts
{
    public static class ColorUtil
    {
        /// <summary>
        /// Holds every tag that is still live, mapped to its color queue; an entry exists from
        /// CreateColorQueue until DisposeColorQueue removes it.
        /// </summary>
        private static Dictionary<int, Queue<Color>> RecordDict = new Dictionary<int, Queue<Color>>();

        #region 定义了几个有代表性的颜色数组提供给外部，为程序应用中颜色的使用提供了较大的便捷性

        /// <summary>
        /// Used by the default branch of CreateColorQueue, so any ColorStyle value without its own
        /// case gets this palette.
        /// </summary>
        private static readonly Color[] DefaultColor = new[] { Color.Red, Color.Orange, Color.Green, Color.DeepSkyBlue, Color.Blue, Color.Purple, Color.Brown, Color.DarkCyan, Color.DarkBlue };

        private static readonly Color[] Custom = new[]{
            Color.Red,
            Color.Green,
            Color.Blue,
            Color.Orange,
            Color.DeepSkyBlue,
            Color.Purple,
            Color.Olive,
            Color.Brown,
            Color.Navy,
            Color.Aqua,
            Color.Lime,
            Color.Maroon,
            Color.Teal,
            Color.Fuchsia,
            Color.DarkCyan,
            Color.DarkBlue
        };

        private static readonly Color[] Retro = new[] { Color.FromArgb(7, 128, 207), Color.FromArgb(118, 80, 5), Color.FromArgb(250, 109, 29), Color.FromArgb(14, 44, 130), Color.FromArgb(182, 181, 31), Color.FromArgb(218, 31, 24), Color.FromArgb(112, 24, 102), Color.FromArgb(244, 122, 117), Color.FromArgb(0, 157, 178), Color.FromArgb(2, 75, 81) };

        private static readonly Color[] Painter = new[]{
            Color.FromArgb(99, 178, 238),
            Color.FromArgb(118, 218, 145),
            Color.FromArgb(248, 203, 127),
            Color.FromArgb(248, 149, 136),
            Color.FromArgb(124, 214, 207),
            Color.FromArgb(145, 146, 171),
            Color.FromArgb(120, 152, 225),
            Color.FromArgb(239, 166, 102),
            Color.FromArgb(237, 221, 134),
            Color.FromArgb(153, 135, 206)
        };

        private static readonly Color[] Ramp = new[] { Color.FromArgb(113, 174, 70), Color.FromArgb(150, 183, 68), Color.FromArgb(196, 204, 56), Color.FromArgb(235, 225, 42), Color.FromArgb(234, 176, 38), Color.FromArgb(227, 133, 43), Color.FromArgb(216, 93, 42), Color.FromArgb(206, 38, 38), Color.FromArgb(172, 32, 38) };

        private static readonly Color[] Fresh = new[] { Color.FromArgb(0, 168, 225), Color.FromArgb(153, 204, 0), Color.FromArgb(227, 0, 57), Color.FromArgb(252, 211, 0), Color.FromArgb(128, 0, 128), Color.FromArgb(0, 153, 78), Color.FromArgb(255, 102, 0), Color.FromArgb(128, 128, 0), Color.FromArgb(219, 0, 194), Color.FromArgb(0, 128, 128), Color.FromArgb(0, 0, 255), Color.FromArgb(200, 204, 0) };

        private static readonly Color[] KiloBytes = new[] { Color.FromArgb(59, 98, 145), Color.FromArgb(148, 60, 57), Color.FromArgb(119, 144, 67), Color.FromArgb(98, 76, 124), Color.FromArgb(56, 132, 152), Color.FromArgb(191, 115, 52), Color.FromArgb(63, 104, 153), Color.FromArgb(156, 64, 61), Color.FromArgb(125, 152, 71), Color.FromArgb(103, 80, 131), Color.FromArgb(59, 139, 161), Color.FromArgb(201, 121, 55) };

        private static readonly Color[] Commerce = new[]{
            Color.FromArgb(25, 79, 151),
            Color.FromArgb(85, 85, 85),
            Color.FromArgb(189, 107, 8),
            Color.FromArgb(0, 104, 107),
            Color.FromArgb(200, 45, 49),
            Color.FromArgb(98, 91, 161),
            Color.FromArgb(137, 137, 137),
            Color.FromArgb(156, 152, 0),
            Color.FromArgb(0, 127, 84),
            Color.FromArgb(161, 149, 197),
            Color.FromArgb(16, 54, 103),
            Color.FromArgb(241, 146, 114),
            Color.FromArgb(0, 44, 83),
            Color.FromArgb(255, 165, 16),
            Color.FromArgb(12, 132, 198),
            Color.FromArgb(255, 189, 102),
            Color.FromArgb(247, 77, 77),
            Color.FromArgb(36, 85, 164),
            Color.FromArgb(65, 183, 172)
        };

        /// <summary>
        /// These seven colors are the same as the last seven entries of Commerce, in the same
        /// order.
        /// </summary>
        private static readonly Color[] Sutra = new[]{
            Color.FromArgb(0, 44, 83),
            Color.FromArgb(255, 165, 16),
            Color.FromArgb(12, 132, 198),
            Color.FromArgb(255, 189, 102),
            Color.FromArgb(247, 77, 77),
            Color.FromArgb(36, 85, 164),
            Color.FromArgb(65, 183, 172),
        };

        #endregion

        #region 有关数据单位的方法,包括为单位动态创建颜色以及颜色回收等

        /// <summary>
        /// 根据颜色数组的样式返回当前数据单位的无重复整数
        /// </summary>
        public static int CreateColorQueue(ColorStyle colorStyle)
        {
            // Tags are drawn from 0 to 999 and redrawn until one is not already in RecordDict, so
            // two live queues never share a tag.
            var tag = 0;
            var random = new Random(DateTime.Now.Millisecond);
            do
            {
                tag = random.Next(1000);
            } while (RecordDict.ContainsKey(tag));

            Color[] colors = null;
            switch (colorStyle)
            {
                case ColorStyle.Custom:
                    colors = Custom;
                    break;
                case ColorStyle.Retro:
                    colors = Retro;
                    break;
                case ColorStyle.Painter:
                    colors = Painter;
                    break;
                case ColorStyle.Ramp:
                    colors = Ramp;
                    break;
                case ColorStyle.Fresh:
                    colors = Fresh;
                    break;
                case ColorStyle.KiloBytes:
                    colors = KiloBytes;
                    break;
                case ColorStyle.Commerce:
                    colors = Commerce;
                    break;
                case ColorStyle.Sutra:
                    colors = Sutra;
                    break;
                default:
                    colors = DefaultColor;
                    break;
            }
            // The Queue constructor copies the palette's elements, so each tag rotates its own
            // copy starting from the palette's first color, and the shared arrays are never
            // reordered.
            Queue<Color> colorQueue = new Queue<Color>(colors);
            RecordDict.Add(tag, colorQueue);

            return tag;
        }

        /// <summary>
        /// 返回数据单位下一次应该取一次的颜色
        /// </summary>
        public static Color GetNextColor(int tag)
        {
            // The dictionary indexer throws KeyNotFoundException for a tag that was never created
            // or has already been disposed.
            var queue = RecordDict[tag];
            // Moving the front color to the back makes the colors cycle; with Sutra's seven
            // colors, the eighth call returns the first color again.
            var color = queue.Dequeue();
            queue.Enqueue(color);
            return color;
        }

        /// <summary>
        /// 删除一个数据单位
        /// </summary>
        public static void DisposeColorQueue(int tag)
        {
            // Removing an unknown tag just returns false without throwing, and the freed number
            // can be handed out again by a later CreateColorQueue.
            RecordDict.Remove(tag);
        }

        #endregion

        #region RGB/HSL相互转换模块

        /// <summary>
        /// 将RGB色彩模式转化为HSL色彩模式
        /// </summary>
        public static HSL RGB2HSL(int red, int green, int blue)
        {
            double h = 0, s = 0, l = 0;
            // Channels are scaled from 0–255 to 0–1 so the formulas below work on fractions.
            double r = (double)red / 255;
            double g = (double)green / 255;
            double b = (double)blue / 255;
            //求出rgb最大值
            double max = Math.Max(r, Math.Max(g, b));
            //求出rgb最小值
            double min = Math.Min(r, Math.Min(g, b));
            // Gray colors have no hue, so hue is set to 0 by convention.
            if (max == min)
            {
                h = 0;
            }
            else if (max == r && g >= b)
            {
                // Hue comes out in degrees; for (255,128,0), r=1, g≈0.502, b=0, and h = 60·0.502/1
                // ≈ 30.12.
                h = 60d * (g - b) / (max - min);
            }
            else if (max == r && g < b)
            {
                // When g < b the term is negative, so 360 is added to wrap it back into 0–360;
                // (255,0,128) gives 60·(−0.502)+360 ≈ 329.88.
                h = 60d * (g - b) / (max - min) + 360;
            }
            else if (max == g)
            {
                // Green- and blue-dominant colors are offset by 120 and 240 degrees so each sector
                // fills its part of the hue circle.
                h = 60d * (b - r) / (max - min) + 120;
            }
            else if (max == b)
            {
                h = 60d * (r - g) / (max - min) + 240;
            }

            // 计算L
            l = (max + min) / 2;

            //饱和度转换公式 
            if (l == 0 || max == min)
            {
                // Black and gray have zero saturation; this branch also keeps the divisions below
                // from dividing by zero.
                s = 0;
            }
            else if (0 < l && l <= 0.5)
            {
                // For (255,128,0), l = 0.5, so this branch gives s = (1−0)/(1+0) = 1.
                s = (max - min) / (max + min);
            }
            else if (l > 0.5)
            {
                s = (max - min) / (2 - (max + min));
            }

            // The "0.##" format rounds each component to at most two decimals before parsing, so
            // (255,128,0) becomes HSL(30.12, 1, 0.5).
            return new HSL(Double.Parse(string.Format("{0:0.##}", h)), Double.Parse(string.Format("{0:0.##}", s)), Double.Parse(string.Format("{0:0.##}", l)));
        }

        public static HSL RGB2HSL(Color color)
        {
            // Only the R, G and B channels are used; alpha is ignored.
            return RGB2HSL(color.R, color.G, color.B);
        }

        /// <summary>
        /// 将HSL转化为RGB
        /// </summary>
        public static Color HSL2RGB(double h, double s, double l)
        {
            // With zero saturation all three channels equal l·255, and Convert.ToInt32 rounds half
            // to even, so l = 0.5 gives 127.5 and then 128.
            if (s == 0)
            {
                return Color.FromArgb(
                    Convert.ToInt32(Double.Parse(string.Format("{0:0.00}", l * 255))),
                    Convert.ToInt32(Double.Parse(string.Format("{0:0.00}", l * 255))),
                    Convert.ToInt32(Double.Parse(string.Format("{0:0.00}", l * 255)))
                    );
            }
            else
            {
                // temp1 and temp2 are the upper and lower channel levels; for s = 1 and l = 0.5,
                // temp1 = 1 and temp2 = 0.
                double temp1 = l < 0.5 ? l * (1.0 + s) : l + s - (l * s);
                double temp2 = (2 * l) - temp1;

                // Hue is expected in degrees and is turned into a fraction of the circle; s and l
                // are expected in 0–1.
                h = (h / 360);

                double[] temp = new double[3];
                // Red, green and blue are read one third of the circle apart.
                temp[0] = h + (1.0 / 3.0);
                temp[1] = h;
                temp[2] = h - (1.0 / 3.0);
                for (int i = 0; i < 3; i++)
                {
                    // Wrapping brings each position back into 0–1 before the piecewise ramp is
                    // applied.
                    if (temp[i] < 0)
                    {
                        temp[i] += 1;
                    }
                    if (temp[i] > 1)
                    {
                        temp[i] -= 1;
                    }

                    // The ramp rises from temp2 to temp1 below 1/6, stays at temp1 up to 1/2,
                    // falls back until 2/3, then stays at temp2. For h = 30.12, green is at 0.0837
                    // and gives 0.502, red is at 0.417 and gives 1, and blue wraps to 0.750 and
                    // gives 0.
                    if (temp[i] * 6 < 1)
                    {
                        temp[i] = temp2 + ((temp1 - temp2) * 6 * temp[i]);
                    }
                    else if (temp[i] * 2 < 1)
                    {
                        temp[i] = temp1;
                    }
                    else if ((temp[i] * 3) < 2)
                    {
                        temp[i] = temp2 + ((temp1 - temp2) * (2.0 / 3.0 - temp[i]) * 6);
                    }
                    else
                    {
                        temp[i] = temp2;
                    }
                }

                // Each channel is scaled to 0–255, cut to two decimals and rounded to an integer,
                // so the trace above comes back as (255,128,0); FromArgb with three values makes
                // the color fully opaque.
                return Color.FromArgb(Convert.ToInt32(Double.Parse(string.Format("{0:0.00}", temp[0] * 255))),
                     Convert.ToInt32(Double.Parse(string.Format("{0:0.00}", temp[1] * 255))),
                     Convert.ToInt32(Double.Parse(string.Format("{0:0.00}", temp[2] * 255))));
            }
        }

        public static Color HSL2RGB(HSL hsl)
        {
            // Passes the HSL fields in hue, saturation, luminance order, matching the parameters
            // of the overload above.
            return HSL2RGB(hsl.Hue, hsl.Saturation, hsl.Luminance);
        }

        #endregion
    }
}
