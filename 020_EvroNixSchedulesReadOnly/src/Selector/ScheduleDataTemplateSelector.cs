/*
 * Picks a WPF data template for a ScheduleNode from the node's DataType tag.
 */
using System.Windows;
using System.Windows.Controls;
using EvroNix.Schedules.ReadOnly.Model;

namespace EvroNix.Schedules.ReadOnly.Selector
{
    public class ScheduleDataTemplateSelector : DataTemplateSelector
    {
        public DataTemplate ScheduleViewModel { get; set; }
        public DataTemplate GroupInfoModel { get; set; }
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // Both the item and container checks must pass; otherwise the base selector decides.
            if (item is ScheduleNode node && container is FrameworkElement frameworkElement)
            {
                // An exact type comparison, so a subclass of either type falls through to the base
                // result.
                if (node.DataType == typeof(ScheduleViewModel))
                {
                    return ScheduleViewModel;
                }
                if (node.DataType == typeof(GroupInfoModel))
                {
                    return GroupInfoModel;
                }
            }
            return base.SelectTemplate(item, container);
        }
    }
}
