// Stand-in for the shell's sign-in and rights framework (Base, Base.Forms, not served): the host
// signs a user in by setting RightManager.RightInfo; no rights are checked here.
using ICSharpCode.Core;
using WeifenLuo.WinFormsUI.Docking;

namespace Base
{
    public class RightInfo
    {
        public string UserId { get; set; }
    }

    public class BaseRightInfo : RightInfo
    {
        public BaseRightInfo(string name, string text, string module, string action)
        {
        }
    }

    public static class RightManager
    {
        public static RightInfo RightInfo { get; set; }
    }
}

namespace Base.Forms
{
    public abstract class BaseFormRightDisplayCommand : AbstractMenuCommand
    {
        protected abstract RightInfo RightInfo { get; }

        protected abstract DockContent Instance { get; }
    }
}
