/*
 * Draws a semi-transparent dark layer over an adorned element and hosts one UIElement on top,
 * sized to the element's rendered area.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Documents;

namespace py.Models
{
    // OverlayAdorner类用于实现半透明覆盖效果
    public class OverlayAdorner : Adorner
    {
        private UIElement _overlayContent;
        public OverlayAdorner(UIElement adornedElement, UIElement overlayContent)
            : base(adornedElement)
        {
            _overlayContent = overlayContent;
            // Registering the content as both visual and logical child lets it render and take
            // part in resource and property inheritance.
            AddVisualChild(_overlayContent);
            AddLogicalChild(_overlayContent);
        }
        protected override int VisualChildrenCount
        {
            get { return 1; }
        }
        protected override Visual GetVisualChild(int index)
        {
            return _overlayContent;
        }
        protected override Size ArrangeOverride(Size finalSize)
        {
            _overlayContent.Arrange(new Rect(new Point(0, 0), AdornedElement.RenderSize));
            return finalSize;
        }
        /// <summary>
        /// An alpha of 128 out of 255 gives about 50% black. A visual renders itself before its
        /// children, so the hosted content appears above this mask.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            // 在渲染半透明覆盖效果前绘制一个半透明的黑色矩形遮罩
            drawingContext.DrawRectangle(new SolidColorBrush(Color.FromArgb(128, 0, 0, 0)), null, new Rect(RenderSize));
        }
    }
}
