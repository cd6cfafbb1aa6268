/*
 * Holds the editor's shared state and its public entry points. data is the class being edited, and
 * listCtrLine, nDisTop and data.dataIndex together decide which data line each pooled control
 * shows and where. Changes go out through alterItems and reminderChanged, which the constructor
 * routes to a CMainEditorCtr, and eveScrollbottom tells listeners the end of the data is in view.
 * setData and goItem switch the shown data by marking every control stale and rebuilding the
 * mapping and layout.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using jallaza.project.jyq.Tools;
using jallaza.project.jyq.JyqControls;
using jallaza.project.jyq.Models;
using jallaza.project.jyq.Bussiness;
using jallaza.project.jyq.Controllers;

namespace jallaza.project.jyq
{
    public partial class MainEditorControl : UserControl
    {
        public DataMainEditor data;
        /// <summary>
        /// Slot i shows data line data.dataIndex + i through its IndexInParent, with -1 marking a
        /// control to be refilled.
        /// </summary>
        protected List<EditorLineControl> listCtrLine = new List<EditorLineControl>();
        /// <summary>
        /// Pixel offset of the first control's top: positive leaves a gap above, negative hides
        /// part of the first line.
        /// </summary>
        protected int nDisTop;
        Size m_sizePre = Size.Empty;
        /// <summary>
        /// Cleared by setCtrData while it rebuilds listCtrLine; resizeComponents does nothing while
        /// it is false.
        /// </summary>
        bool m_canResizeComponent;
        private CMainEditorCtr m_CMainEditorCtr;
        /// <summary>
        /// A 10 px transparent label kept at the bottom, whose height is left free when keeping the
        /// focus visible.
        /// </summary>
        private Label m_labelBottomEdge;

        List<EditorLineControl> m_listMutSel = new List<EditorLineControl>();
        /// <summary>
        /// Data index where an auto-scroll drag began, or -1 when none is running.
        /// </summary>
        int m_dataIndexScrollSelStart = -1;

        Timer m_timerResize;
        Timer m_timerScrollSel;

        /// <summary>
        /// Not added to Controls; getHeight measures line text with it.
        /// </summary>
        EditorLineControl m_EditorLineControl = new EditorLineControl();

        #region 委托_事件
        /// <summary>
        /// One change notice: type 0 is an inserted empty line, with data holding its distance from
        /// the nearest line with text, and type 100 is a removed or moved line.
        /// </summary>
        public class CItemAlter
        {
            public int type;
            public string id;
            public object data;
            public CItemAlter()
            {
            }
            public CItemAlter(int type, string id, object data)
            {
                this.type = type;
                this.id = id;
                this.data = data;
            }
        }

        private Action<List<CItemAlter>> m_alterItems = null;
        /// <summary>
        /// Explicit accessors keep the delegate in a private field so this class can invoke it
        /// directly, as preAddEmptyLine does.
        /// </summary>
        public event Action<List<CItemAlter>> alterItems
        {
            add
            {
                m_alterItems += value;
            }
            remove
            {
                m_alterItems -= value;
            }
        }
        public void itemsAltered(List<CItemAlter> items)
        {
            if (m_alterItems != null)
            {
                // A null list is sent as an empty one, and nothing is sent when there are no
                // subscribers.
                if (items == null)
                {
                    items = new List<CItemAlter>();

                }
                m_alterItems(items);
            }
        }

        private Action<DataLine, string, string, bool> m_reminderChanged = null;
        public event Action<DataLine, string, string, bool> reminderChanged
        {
            add
            {
                m_reminderChanged += value;
            }
            remove
            {
                m_reminderChanged -= value;
            }
        }
        public void reminderAltered(DataLine item, string idClass, string textClass, bool bUpload = true)
        {
            if (m_reminderChanged != null)
            {
                m_reminderChanged(item, idClass, textClass, bUpload);
            }
        }

        /// <summary>
        /// 滚动滚动条完成
        /// </summary>
        private Action m_Scrollbottom = null;
        public event Action eveScrollbottom
        {
            add
            {
                m_Scrollbottom += value;
            }
            remove
            {
                m_Scrollbottom -= value;
            }
        }
        


        #endregion

        #region 构造函数
        public MainEditorControl()
        {
            // InitializeComponent runs first so components exists, and adding the label then
            // triggers OnControlAdded.
            InitializeComponent();
            m_labelBottomEdge = new Label();
            m_labelBottomEdge.BackColor = System.Drawing.Color.Transparent;
            m_labelBottomEdge.Height = 10;
            m_labelBottomEdge.BringToFront();
            Controls.Add(m_labelBottomEdge);

            m_canResizeComponent = true;
            m_CMainEditorCtr = new Controllers.CMainEditorCtr();
            // Content and reminder changes go to the controller created here.
            this.alterItems += m_CMainEditorCtr.contentChaned;
            this.reminderChanged += m_CMainEditorCtr.reminderChaned;

            this.BackColor = System.Drawing.Color.Transparent;
        }
        /// <summary>
        /// 添加透明度
        /// </summary>
        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams cp = base.CreateParams;
                cp.ExStyle = cp.ExStyle | 0x02000000; //WS_EX_COMPOSITED防止控件闪烁
                return cp;
            }
        }
        #endregion

        #region 内部函数
        public void altSkinColor(Color color)
        {
            foreach ( EditorLineControl item in listCtrLine )
            {
                item.altSkinColor(color);
            }
        }

        public void goItem(String classId, String lineId)
        {
            int nIndex = ModelData.modelMain.data.FindIndex(m => m.tag.id == classId);
            if (nIndex != -1)
            {
                if (!ModelData.modelMain.data[nIndex].tag.select)
                {
                    // Switching classes deselects every other class, refreshes the tags control
                    // and marks all controls stale for the new data.
                    for (int i = 0; i < ModelData.modelMain.data.Count(); i++)
                    {
                        ModelData.modelMain.data[i].tag.select = false;
                    }
                    ModelData.modelMain.data[nIndex].tag.select = true;

                    FormFactory.getMainForm().tagsControl.setData(ModelData.getTags());
                    data = ModelData.modelMain.data[nIndex].data;
                    for (int i = 0; i < listCtrLine.Count(); i++)
                    {
                        listCtrLine[i].IndexInParent = -1;
                    }
                }

                int index = data.listLines.FindIndex(m => m.id == lineId);
                // An unknown line id keeps the previous focus index; the focus is made visible
                // before the controls are remapped and laid out.
                data.dataForcusIndex = (index == -1)? data.dataForcusIndex : index;
                assureFocusShow();
                this.setCtrData();
                resizeComponents();
            }
        }

        public void setData(DataMainEditor dataIn)
        {
            if (data != null)
            {
                // The focused control saves its pending edit while it still shows the old data.
                int index =  data.dataForcusIndex - data.dataIndex;
                if ( index >= 0 && index < listCtrLine.Count())
                {
                    listCtrLine[index].saveIfCan();
                }
            }
            data = dataIn;

            // Every control is marked stale so all are refilled from the new data.
            for ( int i =0; i < listCtrLine.Count(); i++ )
            {
                listCtrLine[i].IndexInParent = -1;
            }
            setCtrData();
            resizeComponents();
            if (ModelData.setting != null)
            {
                // Reapplied after the refill so every control follows the current hyperlink
                // setting.
                hyperlinkDistinguish(ModelData.setting.hyperlinkDistinguish);
            }
        }
        public virtual void orderReverse()
        {
            // Saves the focused control's pending edit while the controls still show the old
            // order, then reverses in place, restarts at the top and reuses setData to refill
            // every control.
            int index = data.dataForcusIndex - data.dataIndex;
            if (index >= 0 && index < listCtrLine.Count())
            {
                listCtrLine[index].saveIfCan();
            }
            data.listLines.Reverse();
            setDataIndex(0);
            setData(data);
        }

        public void setDataIndex(int nI)
        {
            // No clamping here; scrollData brings an out-of-range value back inside the list on
            // the next relayout.
            data.dataIndex = nI;
        }
        #endregion
    }
}
