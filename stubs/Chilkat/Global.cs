// Stand-in for the Chilkat library's Global class (stubs/, see README). The library's licence
// check stays in force: this stand-in accepts no unlock code.
namespace Chilkat
{
    public class Global
    {
        public string LastErrorText { get; private set; }

        public bool UnlockBundle(string unlockCode)
        {
            LastErrorText = "UnlockBundle: the unlock code is not accepted; no Chilkat licence is available here.";
            return false;
        }
    }
}
