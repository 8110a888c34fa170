/*
 * Abstract base that makes subclasses implement Init taking one string.
 */
namespace Helpers
{
    public abstract class BuglyAbstractClass
    {
        public abstract void Init(string input);
    }
}
