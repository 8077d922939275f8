/*
 * Picks a DataTemplate for each DeviceViewModel item: items with RequiresAuth set get the
 * UnpairedDeviceTemplate resource and all others get MountedDeviceTemplate, both looked up from
 * the container's resource scope.
 */
using System.Windows;
using System.Windows.Controls;
using LanviRo.Light.ViewModel;

namespace LanviRo.Light
{
  public class DeviceTemplateSelector : DataTemplateSelector

  {
    public override DataTemplate SelectTemplate(object item, DependencyObject container)  
    {
      if (item == null) {
        return null;
      }
      DeviceViewModel deviceVM = item as DeviceViewModel;
      FrameworkElement element = container as FrameworkElement;

      DataTemplate template = null; 

      // Null is returned for null items, non-DeviceViewModel items, or containers that aren't
      // FrameworkElements, since there is nowhere to look the resource up.
      if (element != null && deviceVM != null)  
      {
        if(deviceVM.RequiresAuth) {
          // FindResource throws if the key is not found in any resource scope above the container.
          template = (DataTemplate)element.FindResource("UnpairedDeviceTemplate");
        }
        else
        {
          template = (DataTemplate)element.FindResource("MountedDeviceTemplate");
        }
      } 
      return template; 
    } 
  }
}
