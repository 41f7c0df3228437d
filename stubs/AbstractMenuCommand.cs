// Stand-in for the shell's add-in core (ICSharpCode.Core, not served): the add-in tree creates a
// menu command by class name, sets Owner and calls Run().
namespace ICSharpCode.Core
{
    public abstract class AbstractMenuCommand
    {
        public object Owner { get; set; }

        public abstract void Run();
    }
}
