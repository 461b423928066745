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
                // opacity at 1.
                while (animate)
                {
                    await this.FadeTo(0f);

                    await this.FadeTo(1f);
                }
            });
        }
    }
}
