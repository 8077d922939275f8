using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using LanviRo.Light.Controls.Properties;

namespace LanviRo.Light.Controls
{
    /// <summary>
    /// The tray icon's context menu. Items run their command when clicked; an item with a check state flips
    /// it on each click. Preference items go to a Preferences submenu, and debug items stay hidden until
    /// ShowDebugItem(true).
    /// </summary>
    public class NotifyIconMenu
    {
        private const string SeparatorText = "-";

        private readonly ContextMenu menu = new ContextMenu();
        private readonly List<Control> debugItems = new List<Control>();
        private readonly List<Action> labelUpdates = new List<Action>();
        private MenuItem preferencesItem;

        public NotifyIconMenu(NotifyIconEx icon)
        {
            icon.ContextMenu = menu;
            menu.Opened += (sender, e) => labelUpdates.ForEach(update => update());
        }

        /// <summary>
        /// Adds an item that runs the command. With textOff given, the item reads textOff while the command
        /// cannot run.
        /// </summary>
        public void AddMenuItem(string text, string textOff, ICommand command)
        {
            menu.Items.Add(CreateItem(text, textOff, command, null));
        }

        public void AddMenuSeparator()
        {
            menu.Items.Add(new Separator());
        }

        /// <summary>
        /// Adds an item to the Preferences submenu; "-" adds a separator. A check state makes it a check item.
        /// </summary>
        public void AddPreferencesMenuItem(string text, ICommand command = null, bool? isChecked = null)
        {
            if (preferencesItem == null)
            {
                preferencesItem = new MenuItem { Header = Resources.PreferencesMenuItem };
                menu.Items.Add(preferencesItem);
            }
            if (text == SeparatorText)
            {
                preferencesItem.Items.Add(new Separator());
            }
            else
            {
                preferencesItem.Items.Add(CreateItem(text, null, command, isChecked));
            }
        }

        /// <summary>
        /// Adds a hidden item, below a separator that shows with the debug items.
        /// </summary>
        public void AddDebugMenuItem(string text, ICommand command, bool? isChecked = null)
        {
            if (debugItems.Count == 0)
            {
                var separator = new Separator { Visibility = Visibility.Collapsed };
                debugItems.Add(separator);
                menu.Items.Add(separator);
            }
            var item = CreateItem(text, null, command, isChecked);
            item.Visibility = Visibility.Collapsed;
            debugItems.Add(item);
            menu.Items.Add(item);
        }

        public void ShowDebugItem(bool show)
        {
            foreach (var item in debugItems)
            {
                item.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        private MenuItem CreateItem(string text, string textOff, ICommand command, bool? isChecked)
        {
            var item = new MenuItem { Header = text, Command = command };
            if (isChecked.HasValue)
            {
                item.IsCheckable = true;
                item.IsChecked = isChecked.Value;
            }
            if (textOff != null && command != null)
            {
                Action update = () => item.Header = command.CanExecute(null) ? text : textOff;
                // Commands may report a change from any thread; the label changes on the menu's.
                command.CanExecuteChanged += (sender, e) => menu.Dispatcher.BeginInvoke(update);
                labelUpdates.Add(update);
                update();
            }
            return item;
        }
    }
}
