/*
 * Supplies borderless, manually placed forms that each host one child control of type T, created
 * with new() and returned by ctrChild. The two menu forms are pop-ups that hide themselves when
 * another window is activated. CFormMenuDown locks its size to the child, while CFormMenu places
 * itself below the parent given to setCtrParent, or above it when there is no room. CFormDialog is
 * shown modally and closes when its child hides, and it uses the parent from setCtrParent when
 * placing itself above or below. CFormSingle adds OK and Cancel labels under its child and raises
 * a one-shot event on OK. Callers must call setCtrParent before the Show and ShowDialogUpOrDown
 * methods that read it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;
using jallaza.project.jyq.Tools;
using System.Collections.Generic;
using jallaza.project.jyq.Models;
using jallaza.project.jyq.Bussiness;

namespace jallaza.project.jyq.JyqControls
{
    /// <summary>
    /// No border, manual placement and no taskbar entry, which every form below inherits.
    /// </summary>
    public class CForm : Form
    {
        [DllImport("user32.dll")]
        public static extern bool ReleaseCapture();       //释放信息进程
        [DllImport("user32.dll")]
        public static extern IntPtr SetCapture(IntPtr h);   //接受信息进程
        public CForm()
        {
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.Manual;
            ShowInTaskbar = false;
        }
    }

    /// <summary>
    /// The child is moved up by y, so its top y pixels fall outside the form, e.g. a 200x300 child
    /// with y 30 sits at (0,-30) in a 200x270 form.
    /// </summary>
    public class CFormMenuDown<T> : CForm where T : Control, new()
    {
        T m_ctr;
        Control m_ctrParent;

        /// <param name="y">controlbox高度</param>
        public CFormMenuDown(int y = 0)
        {
            m_ctr = new T();
            m_ctr.Location = new Point(0, -y);
            this.Controls.Add(m_ctr);
            this.Size = m_ctr.Size + new Size(0, -y);
            // The size is locked to the child's current size minus y, and ctr_SizeChanged and setY
            // relock it.
            this.MinimumSize = this.MaximumSize = this.Size;
            m_ctr.SizeChanged += ctr_SizeChanged;

            this.FormBorderStyle = FormBorderStyle.None;
            this.Deactivate += ctr_Deactivate;
        }
        public void setCtrParent(Control ctrParent)
        {
            this.m_ctrParent = ctrParent;
        }
        /// <summary>
        /// Forces the form to be top-level and topmost before showing.
        /// </summary>
        public new void Show()
        {
            this.TopLevel = true;
            this.TopMost = true;
            base.Show();
        }

        //获取窗体内容
        public T ctrChild()
        {
            return this.m_ctr;
        }
        /// <summary>
        /// Hides the pop-up as soon as another window is activated.
        /// </summary>
        public void ctr_Deactivate(object sender, EventArgs e)
        {
            this.Hide();
        }
        private void ctr_SizeChanged(object sender, EventArgs e)
        {
            // m_ctr.Top is -y, so this gives the same size the constructor computed.
            this.MinimumSize =this.MaximumSize =m_ctr.Size + new Size(0, m_ctr.Top);
        }
        public void setY(int y)
        {
            m_ctr.Location = new Point(0, -y);
            this.MinimumSize = this.MaximumSize = this.Size = m_ctr.Size + new Size(0, -y);
        }
    }
    public class CFormMenu<T> : CForm where T : Control, new()
    {
        T m_ctr;
        Control m_ctrParent;
        /// <param name="y">controlbox高度</param>
        public CFormMenu(int y = 0)
        {
            m_ctr = new T();
            m_ctr.Location = new Point(0, -y);
            this.Controls.Add(m_ctr);
            // Unlike CFormMenuDown, the size is not locked, and ctr_SizeChanged simply follows the
            // child.
            this.Size = m_ctr.Size + new Size(0, -y);
            m_ctr.SizeChanged += ctr_SizeChanged;

            this.Deactivate += ctr_Deactivate;
        }
        /// <summary>
        /// Enables the move above the parent in Show.
        /// </summary>
        bool m_bshowTop = true;
        public void setCtrParent(Control ctrParent)
        {
            this.m_ctrParent = ctrParent;
        }
        public new void Show()
        {
            // The screen bounds and anchor point come from m_ctrParent, so setCtrParent must be
            // called first.
            Rectangle rt = System.Windows.Forms.Screen.GetBounds(m_ctrParent);
            Point point = m_ctrParent.PointToScreen(new Point(0, m_ctrParent.Height));
            if (m_bshowTop)
            {
                // If the child's height does not fit below the parent, the form is placed directly
                // above it at the parent top minus the form height.
                if (!rt.Contains(point + new Size(0, m_ctr.Height)))
                {
                    point = m_ctrParent.PointToScreen(new Point(0, -this.Height));
                }
            }

            //限制size宽度
            if (point.X + this.Width > rt.X + rt.Width)
            {
                // Clamps the right edge to the screen, e.g. screen width 1920, form width 300 and
                // X 1800 give X 1620.
                point = new Point(rt.X + rt.Width - this.Width, point.Y);
            }
            this.Location = point;

            this.TopLevel = true;
            this.TopMost = true;
            base.Show();
        }
        //获取窗体内容
        public T ctrChild()
        {
            return this.m_ctr;
        }
        public void ctr_Deactivate(object sender, EventArgs e)
        {
            this.Hide();
        }
        private void ctr_SizeChanged(object sender, EventArgs e)
        {
            this.Size = m_ctr.Size + new Size(0, m_ctr.Top);
        }
    }

    public class CFormDialog<T> : CForm where T : Control, new()
    {
        T m_ctr;
        Control m_ctrParent;
        int m_y;
        public CFormDialog(int y = 0)
        {
            //消除重绘的闪烁
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint, true);
            UpdateStyles();
            this.BackgroundImageLayout = ImageLayout.Stretch;
            m_ctr = new T();
            // Offset one pixel left and y up, and the form height drops by y to match.
            m_ctr.Location = new Point(-1, -y);
            this.Controls.Add(m_ctr);
            this.Size = m_ctr.Size + new Size(0, -y);
            m_y = y;
            m_ctr.SizeChanged += ctr_SizeChanged;
            m_ctr.VisibleChanged += ctr_VisibleChanged;

            this.BackColor = Color.Yellow;
            // Yellow becomes the transparency key, so the yellow background is not shown and only
            // the child and the painted rounded border remain visible.
            this.TransparencyKey = this.BackColor;
        }
        public void setCtrParent(Control ctrParent)
        {
            this.m_ctrParent = ctrParent;
        }

        public void ctr_VisibleChanged(object sender, EventArgs e)
        {
            if (m_ctr.Visible == false)
            {
                // Setting DialogResult on a modal form closes it, so hiding the child ends
                // ShowDialog with OK.
                this.DialogResult = DialogResult.OK;
            }
        }

        public new DialogResult ShowDialog(System.Windows.Forms.IWin32Window owner)
        {
            FormFactory.getMainForm().setCanOutScreen(false);
            this.TopLevel = true;
            // The dialog is topmost only when settings exist and windowTop or desktopKeep is set.
            if (ModelData.setting != null)
            {
                if (ModelData.setting.windowTop || ModelData.setting.desktopKeep)
                {
                    this.TopMost = true;
                }
            }

            return base.ShowDialog(owner);
        }
        /// <param name="bCenter">是否父窗体居中</param>
        public DialogResult ShowDialogUpOrDown(System.Windows.Forms.IWin32Window owner, bool bCenter)
        {
            FormFactory.getMainForm().setCanOutScreen(false);
            // Uses the screen holding this form, places the form under the parent (centered on the
            // child when bCenter), otherwise 20 px above the parent, and if that top point is off
            // screen, 20 px above the screen bottom.
            Rectangle rt = System.Windows.Forms.Screen.GetBounds(this);
            int x = 0;
            if (bCenter)
            {
                x = (m_ctrParent.Width - m_ctr.Width) / 2;
            }
            Point point = this.m_ctrParent.PointToScreen(new Point(x, m_ctrParent.Height));
            if (!rt.Contains(point + new Size(0, m_ctr.Height)))
            {
                point = this.m_ctrParent.PointToScreen(new Point(x, -this.Height - 20));
                if (!rt.Contains(point))
                {
                    point = new Point(point.X, rt.Bottom - this.Height - 20);
                }
            }
            this.Location = point;
            // The child is made visible before showing, so its later hiding triggers
            // ctr_VisibleChanged and closes the dialog.
            this.m_ctr.Show();
            return ShowDialog(owner);
        }

        //获取窗体内容
        public T ctrChild()
        {
            return m_ctr;
        }
        private void ctr_SizeChanged(object sender, EventArgs e)
        {
            // Subtracts m_y, which matches the height the constructor gave the form.
            this.Size = m_ctr.Size - new Size(0, this.m_y);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            // The outline starts at y -1 and is one pixel smaller than the form, drawn with a 2 px
            // pen and corners of radius 10.
            Rectangle rt = new Rectangle(0, -1, Width - 1, Height - 1);
            g.DrawPath(new Pen(CStaticData.formMsgBackColor, 2), CDraw.GetFilletRect(rt, 10, 10, 10, 10));
        }
    }

    /// <summary>
    /// Puts the child at the top with a 30 px strip below it holding OK and Cancel labels at x 100
    /// and 200.
    /// </summary>
    public class CFormSingle<T> : CForm where T : Control, new()
    {
        T m_ctr;
        List<CLabel> m_listButtons;
        public CFormSingle()
        {
            m_ctr = new T();
            this.Controls.Add(m_ctr);
            this.Size = m_ctr.Size + new Size(0, 30);
            m_ctr.SizeChanged += ctr_SizeChanged;
            this.Deactivate += ctr_Deactivate;

            m_listButtons = new List<CLabel>();
            CLabel btn = new CLabel();
            btn.Text = "确定";
            btn.Location = new Point(100, m_ctr.Height);
            this.Controls.Add(btn);
            m_listButtons.Add(btn);
            btn.Click += sure_Click;

            btn = new CLabel();
            btn.Text = "取消";
            btn.Location = new Point(200, m_ctr.Height);
            this.Controls.Add(btn);
            m_listButtons.Add(btn);
            btn.Click += quit_Click;
        }

        public event Action eveSureClick;

        //获取窗体内容
        public T ctrChild()
        {
            return m_ctr;
        }

        /// <summary>
        /// Base OnMouseDown is not called, so MouseDown subscribers on the form receive nothing.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
        }
        public void sure_Click(object sender, EventArgs e)
        {
            // The subscription is one-shot: it is cleared after OK, Cancel or a click elsewhere, so
            // callers must subscribe again for each showing.
            Action sureClick = eveSureClick;
            // Cleared before it is invoked, so a handler that subscribes again for the next
            // showing keeps that new subscription.
            eveSureClick = null;
            this.Hide();
            if (sureClick != null)
            {
                sureClick();
            }
        }
        public void quit_Click(object sender, EventArgs e)
        {
            this.Hide();
            eveSureClick = null;
        }

        public void ctr_Deactivate(object sender, EventArgs e)
        {
            this.Hide();
            eveSureClick = null;
        }
        private void ctr_SizeChanged(object sender, EventArgs e)
        {
            // Keeps the button strip 30 px tall and pinned to the child's bottom edge when the
            // child resizes.
            this.Size = m_ctr.Size + new Size(0, 30);
            foreach (var m in m_listButtons)
            {
                m.Location = new Point(m.Location.X, m_ctr.Height);
            }
        }
    }
}
