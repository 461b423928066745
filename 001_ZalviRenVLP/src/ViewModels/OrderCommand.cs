/*
 * Bundles two caller-supplied callbacks into an immutable object: one moves an item between
 * positions, and one shows or hides the item at a position.
 */
using ZalviRen.VLP.Controls;
using Xamarin.Forms;

namespace ZalviRen.VLP.ViewModels {
    public class OrderCommand {
        public delegate void Move(int from, int to);
        public delegate void ChangeVisibility(int pos, bool visible);

        public Move MoveCallback { get; }
        public ChangeVisibility VisibilityCallback { get; }

        public OrderCommand(Move moveCallback, ChangeVisibility visibilityCallback) {
            MoveCallback = moveCallback;
            VisibilityCallback = visibilityCallback;
        }
    }
}
