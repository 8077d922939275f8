/*
 * Four-box address entry control that keeps the IpAddress dependency property and the box texts in
 * step in both directions. Keys are filtered per box: only digits and control characters pass, a
 * three-character box rejects more digits unless text is selected, a period jumps to the next box
 * and Enter with every box filled raises StartConnect. Typing rebuilds IpAddress from the boxes,
 * and a change to IpAddress splits it back into them with TextChanged detached. While AcceptsInput
 * is false the handlers swallow input; turning it back on refocuses the box focused last.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;

namespace LanviRo.Light.Controls
{
    public sealed partial class IpControl
    {
        /// <summary>
        /// Dotted text built from box4, box3, box2, box1 in that order; the empty default makes
        /// DisplayIpAddress clear the view.
        /// </summary>
        public static readonly DependencyProperty IpAddressProperty =
            DependencyProperty.Register("IpAddress", typeof(string),
                                        typeof(IpControl), new FrameworkPropertyMetadata(string.Empty, OnIpAddressChanged));

        public static readonly DependencyProperty AcceptsInputProperty =
            DependencyProperty.Register("AcceptsInput", typeof(bool),
                                        typeof(IpControl), new FrameworkPropertyMetadata(true, OnAcceptsInputChanged));

        /// <summary>
        /// Ordered by address position, so box4 holds the first octet and box1 the last.
        /// </summary>
        private TextBox[] boxes;

        /// <summary>
        /// Kept so that re-enabling input can return focus to where the user was.
        /// </summary>
        private TextBox lastFocusedBox;

        public IpControl()
        {
            InitializeComponent();

            boxes = new[]
                        {
                            box4, box3, box2, box1
                        };

            foreach (var box in boxes)
            {
                box.GotFocus += OnGotFocus;
                box.PreviewKeyDown += OnPreviewKeyDown;
                box.KeyDown += OnKeyDown;
                box.TextChanged += OnTextChanged;
                box.PreviewMouseDown += OnPreviewMouseDown;
            }
        }

        void OnPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Stops clicks from placing the caret in a box while input is disabled.
            if (!AcceptsInput)
            {
                e.Handled = true;
            }
        }

        void OnKeyDown(object sender, KeyEventArgs e)
        {
            if (!AcceptsInput)
            {
                e.Handled = true;
                return;
            }

            var box = (TextBox)sender;
            // key is the character mapped from e.Key and is used only for the digit and
            // control-character tests below.
            var key = SafeNativeMethods.GetCharFromKey(e.Key);
            if (e.Key == Key.OemPeriod)
            {
                box.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                e.Handled = true;
            }
            else if (e.Key == Key.Return && IsEntryComplete)
            {
                // Focus leaves this box before StartConnect fires, and the return skips the
                // remaining filters.
                MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                StartConnect(this, EventArgs.Empty);
                e.Handled = true;
                return;
            }
            else if (!char.IsNumber(key) && !char.IsControl(key))
            {
                // Letters, punctuation other than the period, and similar keys are swallowed here.
                e.Handled = true;
            }
            else if (char.IsNumber(key) && !string.IsNullOrEmpty(box.Text) && box.Text.Length == 3 && box.SelectionLength == 0)
            {
                // Example: with "192" in a box and no selection, typing 5 is rejected; with "192"
                // selected the digit replaces it.
                e.Handled = true;
            }
        }

        void OnGotFocus(object sender, RoutedEventArgs e)
        {
            if (!AcceptsInput)
            {
                e.Handled = true;
                return;
            }

            var box = (TextBox)sender;
            lastFocusedBox = box;
        }

        void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (!AcceptsInput)
            {
                e.Handled = true;
                return;
            }

            var box = (TextBox)sender;
            if (e.Key == Key.Back && string.IsNullOrEmpty(box.Text))
            {
                // prevent a backspace on the first field in the IP address control.
                if (ReferenceEquals(box, box4))
                {
                    e.Handled = true;
                    return;
                }

                // An empty box plus Backspace moves back one box and clears that whole box, not
                // just its last character.
                box.MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));
                var currentBox = Keyboard.FocusedElement as TextBox;
                if (currentBox != null)
                {
                    currentBox.Clear();
                }
            }
            else if (e.Key == Key.Space && e.ImeProcessedKey == Key.None)
            {
                e.Handled = true;
            }
        }

        void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            if (!AcceptsInput)
            {
                e.Handled = true;
                return;
            }

            var box = (TextBox)sender;
            // Setting IpAddress triggers OnIpAddressChanged, which rewrites the boxes with this
            // handler detached, so the change does not recurse.
            UpdateIpAddress();

            // A third character advances focus, so typing 1, 9, 2 in box4 moves on to box3.
            if (!string.IsNullOrEmpty(box.Text) && box.Text.Length == 3)
            {
                if (ReferenceEquals(box, box1))
                {
                    // don't want to move focus if we are on the last box.
                    var parent = (UIElement)box.Parent;
                    parent.MoveFocus(new TraversalRequest(FocusNavigationDirection.Last));
                }
                else
                {
                    box.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                }
            }
        }

        /// <summary>
        /// Runs on every real value change, whether from typing or from outside, so
        /// IpAddressChanged is raised in both cases.
        /// </summary>
        static void OnIpAddressChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (IpControl)d;
            control.DisplayIpAddress();
            control.IpAddressChanged(control, EventArgs.Empty);
        }

        static void OnAcceptsInputChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (IpControl)d;
            // Disabling needs no work here since each handler checks AcceptsInput; enabling
            // refocuses the last box with the caret after its text.
            if (control.AcceptsInput)
            {
                if (control.lastFocusedBox != null)
                {
                    control.lastFocusedBox.Focus();
                    var text = control.lastFocusedBox.Text;
                    if (!string.IsNullOrEmpty(text))
                    {
                        control.lastFocusedBox.SelectionStart = text.Length;
                    }
                }
            }
        }

        public string IpAddress
        {
            get { return (string)GetValue(IpAddressProperty); }
            set { SetValue(IpAddressProperty, value); }
        }

        public bool AcceptsInput
        {
            get { return (bool)GetValue(AcceptsInputProperty); }
            set { SetValue(AcceptsInputProperty, value); }
        }

        public event EventHandler IpAddressChanged = delegate { };
        public event EventHandler StartConnect = delegate { };

        /// <summary>
        /// Empties all four boxes and gives both keyboard and logical focus to box4, the first
        /// octet.
        /// </summary>
        void ClearView()
        {
            for (var i = 0; i < boxes.Length; i++)
            {
                boxes[i].Text = string.Empty;
            }
            Keyboard.Focus(box4);
            box4.Focus();
        }

        void DisplayIpAddress()
        {
            var ipAddress = IpAddress;
            if (string.IsNullOrEmpty(ipAddress))
            {
                ClearView();
                return;
            }

            var parsedIp = ipAddress.Split(new[] { '.', ':' }, 4);

            // Detached so writing the boxes cannot call UpdateIpAddress and set IpAddress again
            // from inside its own change callback.
            foreach (var box in boxes)
            {
                box.TextChanged -= OnTextChanged;
            }

            // With fewer than four parts, e.g. "10.0", the boxes keep their current text.
            if (parsedIp.Length >= 4)
            {
                box4.Text = parsedIp[0];
                box3.Text = parsedIp[1];
                box2.Text = parsedIp[2];
                box1.Text = parsedIp[3];

                if (IsEntryComplete)
                {
                    // move the focus to the last box so it doesn't look weird, but only
                    // if keyboard focus was not in our control
                    if (!(box4.IsFocused || box3.IsFocused || box2.IsFocused || box1.IsFocused))
                    {
                        box1.Focus();
                        box1.SelectionStart = parsedIp[3].Length;
                    }
                }
            }
            foreach (var box in boxes)
            {
                box.TextChanged += OnTextChanged;
            }
        }

        void UpdateIpAddress()
        {
            // Always contains three dots, so four empty boxes give "..." rather than an empty
            // string.
            IpAddress = string.Format("{0}.{1}.{2}.{3}", box4.Text, box3.Text, box2.Text, box1.Text);
        }

        bool IsEntryComplete
        {
            get
            {
                // True only when all four boxes hold text; values are not range-checked, so "999"
                // counts as filled.
                var complete = !string.IsNullOrEmpty(box1.Text) &&
                               !string.IsNullOrEmpty(box2.Text) &&
                               !string.IsNullOrEmpty(box3.Text) &&
                               !string.IsNullOrEmpty(box4.Text);
                return complete;
            }
        }
    }
}
