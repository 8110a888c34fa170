/*
 * An empty marker interface with no members.
 */
namespace CSGUI
{
    public interface IStarLabel
    {
    }
}
