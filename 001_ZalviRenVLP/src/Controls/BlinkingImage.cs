using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace ZalviRen.VLP.Controls
{
    internal class BlinkingImage : Image
    {
        private bool animate = false;

        public BlinkingImage()
        {

        }

        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            if (IsVisibleProperty.PropertyName == propertyName)
            {
                var oldVal = animate;

                animate = IsVisible;

                // Only a false-to-true change starts a loop, so repeated visibility notifications
                // never stack several fade loops.
                if (animate && !oldVal)
                {
                    startAnimation();
                }
            }
        }

        private async void startAnimation()
        {
            await Task.Run(async () =>
            {
                // The loop exits after the current fade pair once the image is hidden, leaving
                // opacity at 1. With the phone's animations off a fade ends at once, so the loop
                // would never give the main thread back: then the image stays still.
                while (animate && Xamarin.Forms.Internals.Ticker.Default.SystemEnabled)
                {
                    await this.FadeTo(0f);

                    await this.FadeTo(1f);
                }
            });
        }
    }
}
