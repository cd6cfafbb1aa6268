/*
 * Integer skin-type constants and the enum naming where a setting update comes from.
 */
namespace jallaza.project.jyq.Models
{
    // 皮肤类型（与 CSetting.skinType 一致）
    public class SKIN_TYPE
    {
        public const int SKIN_COLOR = 0;
        public const int SKIN_THEME = 1;
    }

    // CSetting.updateSetting 的类型
    public enum SETTING_UPDATE_FLAG
    {
        FROM_SERV = 0,
        FROM_FILE = 1,
        FROM_UI = 2,
        SKIN_CHANGE = 3
    }
}
