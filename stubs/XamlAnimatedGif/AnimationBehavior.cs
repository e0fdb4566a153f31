/*
 * Stand-in for the XamlAnimatedGif package, which the registry does not serve: only what
 * VelocityX uses. SourceUri plays the GIF's frames on the Image (each frame drawn over the last,
 * for its own delay) as many times as RepeatBehavior says, forever when it is unset. It raises
 * AnimationStarted when the play begins and AnimationCompleted when it ends.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Markup;

[assembly: XmlnsDefinition("https://github.com/XamlAnimatedGif/XamlAnimatedGif", "XamlAnimatedGif")]

namespace XamlAnimatedGif
{
    public class AnimationStartedEventArgs : RoutedEventArgs
    {
        public AnimationStartedEventArgs(object source) : base(AnimationBehavior.AnimationStartedEvent, source) { }
    }

    public class AnimationCompletedEventArgs : RoutedEventArgs
    {
        public AnimationCompletedEventArgs(object source) : base(AnimationBehavior.AnimationCompletedEvent, source) { }
    }

    public delegate void AnimationStartedEventHandler(DependencyObject d, AnimationStartedEventArgs e);
    public delegate void AnimationCompletedEventHandler(DependencyObject d, AnimationCompletedEventArgs e);

    public static class AnimationBehavior
    {
        public static readonly DependencyProperty SourceUriProperty = DependencyProperty.RegisterAttached(
            "SourceUri", typeof(Uri), typeof(AnimationBehavior), new PropertyMetadata(null, SourceUriChanged));

        public static readonly DependencyProperty RepeatBehaviorProperty = DependencyProperty.RegisterAttached(
            "RepeatBehavior", typeof(RepeatBehavior), typeof(AnimationBehavior), new PropertyMetadata(default(RepeatBehavior)));

        public static readonly RoutedEvent AnimationStartedEvent = EventManager.RegisterRoutedEvent(
            "AnimationStarted", RoutingStrategy.Bubble, typeof(AnimationStartedEventHandler), typeof(AnimationBehavior));

        public static readonly RoutedEvent AnimationCompletedEvent = EventManager.RegisterRoutedEvent(
            "AnimationCompleted", RoutingStrategy.Bubble, typeof(AnimationCompletedEventHandler), typeof(AnimationBehavior));

        public static Uri GetSourceUri(DependencyObject d) => (Uri)d.GetValue(SourceUriProperty);
        public static void SetSourceUri(DependencyObject d, Uri value) => d.SetValue(SourceUriProperty, value);
        public static RepeatBehavior GetRepeatBehavior(DependencyObject d) => (RepeatBehavior)d.GetValue(RepeatBehaviorProperty);
        public static void SetRepeatBehavior(DependencyObject d, RepeatBehavior value) => d.SetValue(RepeatBehaviorProperty, value);

        public static void AddAnimationStartedHandler(DependencyObject d, AnimationStartedEventHandler handler) => (d as UIElement)?.AddHandler(AnimationStartedEvent, handler);
        public static void RemoveAnimationStartedHandler(DependencyObject d, AnimationStartedEventHandler handler) => (d as UIElement)?.RemoveHandler(AnimationStartedEvent, handler);
        public static void AddAnimationCompletedHandler(DependencyObject d, AnimationCompletedEventHandler handler) => (d as UIElement)?.AddHandler(AnimationCompletedEvent, handler);
        public static void RemoveAnimationCompletedHandler(DependencyObject d, AnimationCompletedEventHandler handler) => (d as UIElement)?.RemoveHandler(AnimationCompletedEvent, handler);

        private static void SourceUriChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is not Image image) return;
            image.BeginAnimation(Image.SourceProperty, null);
            image.Source = null;
            if (e.NewValue is not Uri uri) return;
            if (!uri.IsAbsoluteUri) uri = new Uri(new Uri("pack://application:,,,"), uri);
            // The GIF is decoded synchronously here, at the moment the property changes; the
            // public XamlAnimatedGif loads its source asynchronously.
            var frames = BitmapDecoder.Create(uri, BitmapCreateOptions.None, BitmapCacheOption.OnLoad).Frames;
            int width = frames[0].PixelWidth, height = frames[0].PixelHeight;
            var repeat = GetRepeatBehavior(image);
            // When RepeatBehavior is unset, this stub loops forever, whereas the public library
            // then uses the loop count stored in the GIF file.
            var animation = new ObjectAnimationUsingKeyFrames { RepeatBehavior = repeat == default ? RepeatBehavior.Forever : repeat };
            BitmapSource composite = null;
            var time = TimeSpan.Zero;
            foreach (var frame in frames)
            {
                var visual = new DrawingVisual();
                using (var dc = visual.RenderOpen())
                {
                    // Each frame is always drawn over the previous composite; the public library
                    // also honours the GIF disposal methods, such as restoring the background or
                    // the previous frame, which this stub ignores.
                    if (composite != null) dc.DrawImage(composite, new Rect(0, 0, width, height));
                    dc.DrawImage(frame, new Rect(Query(frame, "/imgdesc/Left"), Query(frame, "/imgdesc/Top"), frame.PixelWidth, frame.PixelHeight));
                }
                var bitmap = new RenderTargetBitmap(width, height, 96, 96, PixelFormats.Pbgra32);
                bitmap.Render(visual);
                bitmap.Freeze();
                composite = bitmap;
                animation.KeyFrames.Add(new DiscreteObjectKeyFrame(bitmap, KeyTime.FromTimeSpan(time)));
                // The delay is in hundredths of a second; 0 is taken as a tenth.
                int delay = Query(frame, "/grctlext/Delay");
                time += TimeSpan.FromMilliseconds(delay == 0 ? 100 : delay * 10);
            }
            animation.Duration = time;
            animation.Completed += (_, _) => image.RaiseEvent(new AnimationCompletedEventArgs(image));
            image.Source = frames[0];
            image.BeginAnimation(Image.SourceProperty, animation);
            image.RaiseEvent(new AnimationStartedEventArgs(image));
        }

        private static int Query(BitmapFrame frame, string query)
            => frame.Metadata is BitmapMetadata metadata && metadata.ContainsQuery(query) ? Convert.ToInt32(metadata.GetQuery(query)) : 0;
    }
}
