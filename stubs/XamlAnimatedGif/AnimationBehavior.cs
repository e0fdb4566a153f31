/*
 * Stand-in for the XamlAnimatedGif package, which the registry does not serve: only what
 * VelocityX uses. SourceUri shows the image (a GIF shows its first frame, with no animation) and
 * raises AnimationStarted, then AnimationCompleted, on the Image.
 */
using System.Windows;
using System.Windows.Controls;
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
            image.Source = e.NewValue is Uri uri ? new BitmapImage(uri) : null;
            if (image.Source == null) return;
            image.RaiseEvent(new AnimationStartedEventArgs(image));
            image.RaiseEvent(new AnimationCompletedEventArgs(image));
        }
    }
}
