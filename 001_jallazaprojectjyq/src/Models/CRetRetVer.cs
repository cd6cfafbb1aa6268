/*
 * Settings upload result: a success flag and the returned version.
 */
namespace jallaza.project.jyq.Models
{
    // 设置上传的返回
    public class CRetRetVer
    {
        public bool result;
        public string version;
    }
}
