namespace SolmeLin.Shell.Dialogs.Progress
{
    /// <summary>
    /// 进度条目的状态，决定它显示文字、进度条、按钮还是密码框
    /// </summary>
    public enum ProgressStatus
    {
        /// <summary>只显示文字</summary>
        Text,
        /// <summary>显示百分比进度</summary>
        Percentage,
        /// <summary>不定长的滚动进度</summary>
        Scrolling,
        /// <summary>警告文字</summary>
        Warning,
        /// <summary>错误文字</summary>
        Error,
        /// <summary>等待确定</summary>
        Ok,
        /// <summary>等待是/否</summary>
        YesNo,
        /// <summary>已回答“是”</summary>
        YesPhrase,
        /// <summary>已回答“否”</summary>
        NoPhrase,
        /// <summary>已确定</summary>
        OkPhrase,
        /// <summary>全部完成，等待关闭</summary>
        Finish,
        /// <summary>请求输入密码</summary>
        RequestPassword,
        /// <summary>请求输入身份码</summary>
        RequestIdentity
    }
}
