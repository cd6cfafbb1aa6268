/*
 * Lets a view apply skin colours and background images itself.
 */
namespace jallaza.project.jyq.JyqControls
{
    /// <summary>
    /// 自行处理皮肤的界面；CSetting.setBackColor 按名字查找本接口
    /// </summary>
    public interface IChangeSkin
    {
        void setBColor(CSColorSkin skin);
        void setBImg(CImgSkin skin);
    }
}
