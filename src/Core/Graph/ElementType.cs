using System;

namespace Evderen.PExplorer.Core.Graph
{
    /// <summary>
    /// 图数据库类型
    /// </summary>
    public class ElementType
    {
        /// <summary>
        /// 图数据库类型名称
        /// </summary>
        public String Name { get; set; }

        /// <summary>
        /// 初始化图数据库类型
        /// </summary>
        /// <param name="name">图数据库类型名称</param>
        protected ElementType(String name)
        {
            Name = name;
        }
    }
}
