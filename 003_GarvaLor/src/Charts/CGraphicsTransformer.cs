/*
 * Scoped changes to a Graphics transform for use in using blocks: each constructor saves the
 * current Transform and installs a new one, and Dispose puts the saved one back. Matrix.Multiply
 * prepends by default, so the added matrix acts on drawing coordinates before the transform that
 * was already set. Nested scopes should be disposed in reverse order, or a later restore brings
 * back the wrong matrix.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Charts
{
    //多重矩阵对象的更改有问题，做这个类来辅助修改
    class CGraphicsTransformer : IDisposable
    {
        protected Graphics m_pGraphics;
        protected Matrix m_matrixPrev; //转换前矩阵

        //pGraphics 绘制设备指针，matrix：第二个矩阵
        protected CGraphicsTransformer(Graphics pGraphics, Matrix matrix)
        {
            m_pGraphics = pGraphics;
            m_matrixPrev = m_pGraphics.Transform;           //保存转换前矩阵
            Matrix curMatrix = m_matrixPrev.Clone();       //克隆前一个矩阵
            
            curMatrix.Multiply( matrix);                   //做矩阵相乘
            m_pGraphics.Transform = curMatrix;             //将矩阵加载到绘图设备中
        }

        /// <summary>
        /// Explicit implementation, so only a using block or an IDisposable cast can restore the
        /// matrix.
        /// </summary>
        void IDisposable.Dispose()
        {
            m_pGraphics.Transform =  m_matrixPrev;
        }
    }

    internal class CGraphicsNormalizer : CGraphicsTransformer
    {
        /// <summary>
        /// Maps y to dHeight minus y: with dHeight 100, a point at y 0 lands at 100, which puts the
        /// origin at the bottom edge.
        /// </summary>
        public CGraphicsNormalizer(Graphics pGraphics, double dHeight) 
            : base( pGraphics, new Matrix( 1f, 0f, 0, -1f, 0, (float)dHeight ))
        {
        }
    }

    internal class CGraphicsOffseter : CGraphicsTransformer
    {
        /// <summary>
        /// Shifts drawing by pt, so (0,0) is drawn at pt within the current transform.
        /// </summary>
        public CGraphicsOffseter(Graphics pGraphics, PointF pt)
            : base(pGraphics, new Matrix(1, 0, 0, 1, pt.X, pt.Y ))
        {
        }
    }

    /// <summary>
    /// Replaces the transform with identity rather than combining with it, so drawing inside uses
    /// raw device coordinates until Dispose.
    /// </summary>
    internal class CGraphicsReseter : IDisposable
    {
        protected Graphics m_pGraphics;
        protected Matrix m_matrixPrev; //转换前矩阵

        //pGraphics 绘制设备指针
        public CGraphicsReseter(Graphics pGraphics)
        {
            m_pGraphics = pGraphics;
            m_matrixPrev = m_pGraphics.Transform;           //保存转换前矩阵
            m_pGraphics.ResetTransform();
        }

        public void Dispose()
        {
            m_pGraphics.Transform = m_matrixPrev;
        }
    }
}
