namespace SolmeLin
{
    /// <summary>
    /// 交互中心：拥有打开的工程、主窗口和各个管理器，窗口通过它互相联系
    /// </summary>
    public interface IInteractionFacade
    {
    }
}
