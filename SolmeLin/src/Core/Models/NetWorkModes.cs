namespace SolmeLin.Core.Models
{
    /// <summary>
    /// 网口工作模式。设置界面用 Listen/Client/Server/UDP，打印用协议名，两组名字指同一组值：
    /// Listen 是只监听端口的 UDP 服务端，Client 与 UDP 是要填目标地址的客户端。
    /// </summary>
    public enum NetWorkModes
    {
        Listen = 0,
        Client = 1,
        Server = 2,
        UDP = 3,
        UDPServer = Listen,
        TCPClient = Client,
        TCPServer = Server,
        UDPClient = UDP
    }
}
