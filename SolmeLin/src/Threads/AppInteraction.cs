/*
 * A handler for app interaction events and the states of a standard pipe, numbered by step.
 */
using System.Windows;

namespace SolmeLin.Threads
{
    public delegate void AppInteractionEventHandler(object sender, AppInteractionEventArgs e);

    public enum StdPipeStatus
    {
        Free, Error,
        SwitchHMI1, SwitchHMI2,
        Create1, Create2,
        Open1, Open2, Open3, Open4,
        Save1, Save2,
        SaveAs1
    }
}
