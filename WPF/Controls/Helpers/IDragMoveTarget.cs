/*
 * Declares one parameterless callback, OnDragMove, for implementing types.
 */
namespace WPF.Controls.Helpers
{
    public interface IDragMoveTarget
    {
        void OnDragMove();
    }
}
