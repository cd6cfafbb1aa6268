/*
 * Lets script in a web dialog signal completion to its host.
 */
namespace jallaza.project.jyq.JyqControls
{
    /// <summary>
    /// 网页对话框中的脚本回调（window.external）
    /// </summary>
    public interface IWebCallback
    {
        void doFinish();
    }
}
