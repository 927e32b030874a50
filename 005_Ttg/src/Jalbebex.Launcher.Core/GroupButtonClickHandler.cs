/*
 * Delegate signature for group button clicks: it receives the sender and a GroupButtonClickArgs.
 */
namespace Jalbebex.Launcher.Core
{
    public delegate void GroupButtonClickHandler(
        object sender,
        GroupButtonClickArgs args);
}
