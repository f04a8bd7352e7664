// Stand-in for the WPF Toolkit (System.Windows.Controls.Layout.Toolkit), which no registry serves: Accordion, an items control
// whose items stand in AccordionItems that can be selected.
namespace System.Windows.Controls
{
    public class Accordion : ItemsControl
    {
        public void UnselectAll()
        {
            foreach (var item in Items)
            {
                if (ItemContainerGenerator.ContainerFromItem(item) is AccordionItem container)
                {
                    container.IsSelected = false;
                }
            }
        }

        protected override DependencyObject GetContainerForItemOverride() => new AccordionItem();

        protected override bool IsItemItsOwnContainerOverride(object item) => item is AccordionItem;
    }

    public class AccordionItem : HeaderedContentControl
    {
        public static readonly DependencyProperty IsSelectedProperty =
            DependencyProperty.Register(nameof(IsSelected), typeof(bool), typeof(AccordionItem));

        public bool IsSelected
        {
            get => (bool)GetValue(IsSelectedProperty);
            set => SetValue(IsSelectedProperty, value);
        }
    }
}
