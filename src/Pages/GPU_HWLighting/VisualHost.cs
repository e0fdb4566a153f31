/*
 * Hosts the DrawingVisuals that FWLighting draws its LEDs into.
 */
using System.Windows;
using System.Windows.Media;

namespace VelocityX.Pages.GPU_HWLighting
{
    public class VisualHost : FrameworkElement
    {
        public VisualCollection Children { get; }

        public VisualHost() => Children = new VisualCollection(this);

        protected override int VisualChildrenCount => Children.Count;

        protected override Visual GetVisualChild(int index) => Children[index];
    }
}
