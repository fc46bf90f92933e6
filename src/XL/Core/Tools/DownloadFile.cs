namespace XL.Core.Tools {
    /// <summary>
    /// 记录一个需要被下载的文件的下载信息
    /// </summary>
    public class DownloadFile {
        /// <summary>
        /// 存储的路径及文件夹名
        /// </summary>
        public string Path { get; set; }
        /// <summary>
        /// 文件名
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 下载链接
        /// </summary>
        public string Url { get; set; }
    }
}
