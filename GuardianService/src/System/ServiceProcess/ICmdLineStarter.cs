/*
 * Lets console mode start and stop a service without the service control manager.
 */
namespace System.ServiceProcess
{
    interface ICmdLineStarter
    {
        void CmdStart(string[] args);
        void CmdStop();
    }
}
