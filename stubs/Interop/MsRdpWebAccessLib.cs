// Stand-in for MsRdpWebAccessLib, the Remote Desktop client's COM type library: the types and
// members that RdpManagement and HealthChecks call, as declarations only. The COM class itself
// is created from its CLSID, which Mono cannot do, so nothing here implements them.
namespace MsRdpWebAccessLib
{
    public interface MsRdpClientShell
    {
        IMsRdpWorkspace3 MsRdpWorkspace3 { get; }

        string RdpFileContents { get; set; }

        void Launch();
    }

    public interface IMsRdpWorkspace3
    {
        void StartWorkspaceEx(string workspaceId, string workspaceFriendlyName, string redirectorName, string userName, string password, string appContainer, int workspaceParams, int flags);

        void OnAuthenticated(string workspaceId, string userName);

        void DisconnectWorkspace(string workspaceId);

        void ClearWorkspaceCredential(string workspaceId);
    }
}
