namespace jallaza.project.jyq.Core
{
    /// <summary>
    /// 常用分隔字符
    /// </summary>
    public class CChar
    {
        public const char COMMA = ',';
    }
}
