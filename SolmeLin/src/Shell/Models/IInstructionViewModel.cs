namespace SolmeLin.Shell.Models
{
    /// <summary>
    /// 指令表视图：程序的指令表重新生成后由自动生成指令表的线程刷新
    /// </summary>
    public interface IInstructionViewModel : IViewModel
    {
        /// <summary>按模型重新显示指令表</summary>
        void Update();
    }
}
