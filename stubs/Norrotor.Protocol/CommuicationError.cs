// Stand-in for the device protocol library (Norrotor.Protocol): written from SolmeLin's callers.
namespace Norrotor.Protocol
{
    /// <summary>
    /// Outcome of the last transport operation (ITransportManager.Error), also used by callers as
    /// the result of a whole transfer.
    /// </summary>
    public enum CommuicationError
    {
        /// <summary>Nothing done yet.</summary>
        None,
        Success,
        /// <summary>The link failed: not reachable, broken, or no reply in time.</summary>
        Fail_Comunication,
        /// <summary>The device replied, but the reply reports a failure.</summary>
        Fail_Operation,
        /// <summary>The data is larger than the device accepts.</summary>
        Fail_Beyond,
        /// <summary>The call was made in a state that does not allow it (e.g. the link is not open).</summary>
        CALL_FAILED,
        /// <summary>The port is held by another program.</summary>
        Occupied,
        /// <summary>Same meaning as Occupied (older name).</summary>
        comportOccupied = Occupied,
    }
}
