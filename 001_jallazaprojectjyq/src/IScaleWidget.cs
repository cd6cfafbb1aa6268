/*
 * Declares a single parameterless method with no return value, which implementing controls
 * provide.
 */
namespace jallaza.project.jyq
{
    /// <summary>
    /// 按屏幕缩放比例调整自身大小的控件
    /// </summary>
    public interface IScaleWidget
    {
        void scaleWidget();
    }
}
