namespace XL.Core
{
    /// <summary>
    /// Java设置
    /// </summary>
    public class Java
    {
        /// <summary>
        /// Java路径
        /// </summary>
        public string JavaPath { get; set; }
        /// <summary>
        /// 最大内存(MB)
        /// </summary>
        public int Memory { get; set; }
        /// <summary>
        /// 附加参数
        /// </summary>
        public string MoreValue { get; set; }
        /// <summary>
        /// 自动分配内存
        /// </summary>
        public bool AutoMemory { get; set; }
    }
}
