/*
 * Nested ADataItem type whose getData returns a new empty instance on each call.
 */
namespace jallaza.project.jyq.Bussiness
{
    /// <summary>
    /// 提醒面板的数据
    /// </summary>
    public class CCtrMsgDetail
    {
        public class ADataItem
        {
            public static ADataItem getData()
            {
                return new ADataItem();
            }
        }
    }
}
