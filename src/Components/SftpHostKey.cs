using Renci.SshNet;

namespace CyroNor.Components
{
    /// <summary>The host key check of the SFTP connections.</summary>
    public static class SftpHostKey
    {
        /// <summary>
        /// The server must show the host key of this SHA-256 fingerprint (as ssh-keygen -l prints it, "SHA256:…"),
        /// else the connection ends before the login. An empty fingerprint trusts no server.
        /// </summary>
        public static void TrustOnly(this BaseClient client, string fingerprint)
        {
            client.HostKeyReceived += (sender, e) => e.CanTrust = "SHA256:" + e.FingerPrintSHA256 == fingerprint;
        }
    }
}
