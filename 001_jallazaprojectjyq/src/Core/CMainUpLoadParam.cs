/*
 * Holds one upload batch: the local version string plus the category and line changes, with both
 * lists starting empty rather than null.
 */
using System.Collections.Generic;

namespace jallaza.project.jyq.Core
{
    /// <summary>
    /// 上传的数据：本地版本号、变更的分类和行
    /// </summary>
    public class CMainUpLoadParam
    {
        public string version;
        public List<CMainUParamClasify> classes = new List<CMainUParamClasify>();
        public List<CMainUParamContent> contents = new List<CMainUParamContent>();
    }
}
