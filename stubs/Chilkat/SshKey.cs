// Stand-in for the Chilkat library's SshKey class (stubs/, see README): holds the private key
// text for SFtp.AuthenticatePk.
namespace Chilkat
{
    public class SshKey
    {
        internal string KeyText;

        public bool LoadText(string keyText)
        {
            KeyText = keyText;
            return true;
        }
    }
}
