/*
 * Keeps a rounded CustomBoxView circular or pill-shaped by setting its corner radius to half of
 * its shorter side. The radius is recomputed when the element is attached and whenever
 * CornerRadius, Height or Width changes.
 */
using Android.Content;
using ObvaVex.Commissioning.Mobile.UI.CustomControls;
using System;
using Xamarin.Forms.Platform.Android;
using XFBoxView = Xamarin.Forms.BoxView;

namespace ObvaVex.Commissioning.Mobile.Droid.CustomRenderers
{
    public class CustomBoxViewRenderer : BoxRenderer
    {
        public CustomBoxViewRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<XFBoxView> e)
        {
            base.OnElementChanged(e);

            var elementBox = Element as CustomBoxView;
            if (elementBox != null)
            {
                UpdateCornerRadius(elementBox);
            }
        }

        protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            var elementBox = Element as CustomBoxView;
            if (elementBox != null)
            {
                switch (e.PropertyName)
                {
                    case nameof(CustomBoxView.CornerRadius):
                    // Width and Height are -1 before layout, so the radius only becomes useful
                    // once these size changes arrive.
                    case nameof(CustomBoxView.Height):
                    case nameof(CustomBoxView.Width):
                        UpdateCornerRadius(elementBox);
                        break;
                }
            }
        }

        private void UpdateCornerRadius(CustomBoxView customBox)
        {
            if (customBox.IsRounded)
            {
                // For an 80 by 40 box, Min(80, 40) * 0.5 gives a radius of 20, which rounds the
                // short ends fully. Setting CornerRadius raises this handler again, but the
                // recomputed value is the same.
                customBox.CornerRadius = Math.Min(customBox.Width, customBox.Height) * 0.5;
            }
        }
    }
}
