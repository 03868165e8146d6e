/*
 * View type for widgets that adds nothing to UIView.
 */
namespace RenlaNia.UI
{
    public class WidgetView : UIView
    {
    }
}
