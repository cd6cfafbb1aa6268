/*
 * Controls implement this to receive the message text when a FormTips box is confirmed.
 */
namespace jallaza.project.jyq.JyqControls.window
{
    /// <summary>
    /// 提示框确认后的回调
    /// </summary>
    public interface IMsgCallBack
    {
        void msgSureCallBack(string val);
    }
}
