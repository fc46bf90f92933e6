namespace XL.Core
{
    /// <summary>
    /// 游戏设置
    /// </summary>
    public class Game
    {
        /// <summary>
        /// 游戏路径
        /// </summary>
        public string GamePath { get; set; }
        /// <summary>
        /// 游戏版本ID
        /// </summary>
        public string Selected_Version { get; set; }
        /// <summary>
        /// 补全资源文件
        /// </summary>
        public bool ComplementaryResources { get; set; }
        /// <summary>
        /// 全屏
        /// </summary>
        public bool IsFullScreen { get; set; }
        /// <summary>
        /// 服务器IP
        /// </summary>
        public string ServerIP { get; set; }
        /// <summary>
        /// 是否演示模式
        /// </summary>
        public bool IsDemo { get; set; }
    }
}
