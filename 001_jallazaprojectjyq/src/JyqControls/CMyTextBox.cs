using System.Windows.Forms;

namespace jallaza.project.jyq.JyqControls
{
    /// <summary>
    /// 登录窗口中的隐藏输入框（输入法占位）
    /// </summary>
    public class CMyTextBox : TextBox
    {
    }
}
