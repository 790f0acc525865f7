/*
 * A command that also carries an error code.
 */
using Norrotor.Protocol;

namespace SolmeLin.Core.Communication
{
    public interface ICommunicationCommand : IBaseCommand
    {
        FGs_ERR_CODE ErrorCode { get; set; }
    }
}
