using System;
using System.Windows.Forms;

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
