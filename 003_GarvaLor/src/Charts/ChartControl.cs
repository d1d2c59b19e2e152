/*
 * Provides an abstract WPF user control base for charts that draw through System.Drawing, holding
 * shared fonts and a black text brush. When a subclass has nothing to plot it calls DrawEmpty.
 * DrawEmpty looks up the enclosing PageControl through the visual tree to translate two fixed
 * messages, then centers them in the rectangle from GetControlRect.
 */
using GarvaLor;
using PageCtrl;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Charts {
    public abstract class ChartControl : UserControl {
        /// <summary>
        /// Created once per instance and reused by every draw: the 8-point font serves subclass
        /// labels, and the 20- and 12-point fonts serve the two DrawEmpty lines.
        /// </summary>
        protected System.Drawing.Font m_font = new System.Drawing.Font("Arial", 8);
        protected System.Drawing.Font m_font20 = new System.Drawing.Font("Arial", 20);
        protected System.Drawing.Font m_font12 = new System.Drawing.Font("Arial", 12);
        protected System.Drawing.Brush m_strBrush = new System.Drawing.SolidBrush(System.Drawing.Color.Black);

        /// <summary>
        /// Climbs parents, starting above this control, until a PageControl is met or the root is
        /// passed, and returns null when there is none, for example before the control is attached
        /// to a tree.
        /// </summary>
        private PageControl OwnerPage() {
            DependencyObject obj = this;
            DependencyObject parent;
            do {
                parent = VisualTreeHelper.GetParent(obj);
                obj = parent;
            } while (parent != null && !(parent is PageControl));
            return parent as PageControl;
        }

        /// <summary>
        /// The untranslated texts are kept when no owning page is found. Both lines share the
        /// rectangle's center and sit 20 px above and below it. With a zero margin and a 400×300
        /// control the center is (200, 150), so the lines center on y 130 and 170.
        /// </summary>
        protected void DrawEmpty(System.Drawing.Graphics graphics) {
            string strText = "没有可用视图";
            string strText2 = "请设置查询条件后更新";
            PageControl ownerPage = this.OwnerPage();
            if (ownerPage != null) {
                strText = ownerPage.Translate(strText);
                strText2 = ownerPage.Translate(strText2);
            }
            System.Drawing.Rectangle rect;
            this.GetControlRect(out rect);
            StringFormat format = new StringFormat {
                Alignment = StringAlignment.Center,
                LineAlignment = StringAlignment.Center
            };
            PointF pf = new PointF((rect.Left + rect.Right) / 2.0f, (rect.Top + rect.Bottom) / 2.0f);
            graphics.DrawString(strText, m_font20, this.m_strBrush, pf + new SizeF(0f, -20.0f), format);
            graphics.DrawString(strText2, m_font12, this.m_strBrush, pf + new SizeF(0f, +20.0f), format);
        }

        /// <summary>
        /// Takes the origin from Margin.Left and Margin.Top and the size from ActualWidth and
        /// ActualHeight, each truncated to int.
        /// </summary>
        protected void GetControlRect(out System.Drawing.Rectangle rectClient) {
            rectClient = new System.Drawing.Rectangle(
                (int)this.Margin.Left,
                (int)this.Margin.Top,
                (int)this.ActualWidth,
                (int)this.ActualHeight
            );
        }
    }
}
