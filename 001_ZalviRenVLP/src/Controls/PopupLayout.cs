using Xamarin.Forms;

namespace ZalviRen.VLP.Controls
{
    /// <summary>
    /// A RelativeLayout that shows one popup view at a time over its own children, placed just
    /// below an anchor view inside it.
    /// </summary>
    public class PopupLayout : RelativeLayout
    {
        private View popup;

        public bool IsShown
        {
            get { return popup != null; }
        }

        /// <summary>
        /// Any popup already shown is dismissed first.
        /// </summary>
        public void ShowPopup(View popupView, View anchor)
        {
            DismissPopup();

            // The anchor's position is summed up through its parents until this layout.
            double x = 0, y = anchor.Height;
            for (Element e = anchor; e != null && e != this; e = e.Parent)
            {
                if (e is VisualElement v)
                {
                    x += v.X;
                    y += v.Y;
                }
            }

            popup = popupView;
            Children.Add(popup, Constraint.Constant(x), Constraint.Constant(y));
        }

        public void DismissPopup()
        {
            if (popup != null)
            {
                Children.Remove(popup);
                popup = null;
            }
        }
    }
}
