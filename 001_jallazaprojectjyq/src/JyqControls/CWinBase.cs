/*
 * Base for panels that FormFactory places over the edit area. Subclasses call initPanel once they
 * are built. After each display, FormFactory calls onShow, which runs the subclass's ctr_show
 * first and then any eventShow subscribers. FormFactory.placeCurForm reads m_bVCenter to choose
 * between vertical centring and top alignment.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using jallaza.project.jyq.Models;
using jallaza.project.jyq.Tools;

namespace jallaza.project.jyq.JyqControls
{
    /// <summary>
    /// 弹出面板的基类：由 FormFactory.showForm 显示在编辑区上面
    /// </summary>
    public class CWinBase : UserControl
    {
        // 每次显示后触发
        public event Action eventShow;
        // 在编辑区中垂直居中（否则靠上）
        protected internal bool m_bVCenter = false;
        // 内容容器
        protected Control m_panelContainer = new Panel();

        public CWinBase()
        {
            this.Margin = new Padding(0);
        }

        // 显示后调用，子类在这里设置焦点等
        public virtual void ctr_show()
        {
        }

        // 面板建好后：默认大小、皮肤颜色、缩放，再按大小布局一次
        protected void initPanel(EventHandler ctrResize)
        {
            this.Size = new Size(300, 600);
            this.Resize += ctrResize;
            ModelData.setting.setBackColor(this);
            CWidgetScale.scaleWidget(this, false, 1);
            // Resize fires only if the size changes after the handler is attached, so the layout
            // is run once directly; the handler must therefore accept null sender and args.
            ctrResize(null, null);
        }

        // 铺满编辑区
        protected void fillParent()
        {
            this.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            // Needs a parent already; the anchors then keep the panel filling the edit area as it
            // resizes.
            this.Bounds = this.Parent.ClientRectangle;
        }

        internal void onShow()
        {
            ctr_show();
            if (eventShow != null)
            {
                eventShow();
            }
        }
    }
}
