// Stand-in for Infragistics.Win.UltraWinEditors.UltraTrackBar (NetAdvantage WinForms): a slider with a
// value between MinValue and MaxValue. It is a WinForms TrackBar; tick marks show unless both tick
// settings are switched off, and the other look settings are kept as set.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Infragistics.Win.UltraWinEditors
{
    public class UltraTrackBar : TrackBar
    {
        private readonly TrackBarTickmarkSettings tickmarkSettingsMajor;
        private readonly TrackBarTickmarkSettings tickmarkSettingsMinor;

        public UltraTrackBar()
        {
            SetStyle(ControlStyles.SupportsTransparentBackColor, true);
            tickmarkSettingsMajor = new TrackBarTickmarkSettings(UpdateTicks);
            tickmarkSettingsMinor = new TrackBarTickmarkSettings(UpdateTicks);
            ButtonSettings = new TrackBarButtonSettings();
            MidpointSettings = new TrackBarMidpointSettings();
            UseAppStyling = true;
        }

        public int MinValue
        {
            get { return Minimum; }
            set { Minimum = value; }
        }

        public int MaxValue
        {
            get { return Maximum; }
            set { Maximum = value; }
        }

        /// <summary>
        /// Value as an object; anything convertible to an integer may be set.
        /// </summary>
        public object ValueObject
        {
            get { return Value; }
            set { Value = Convert.ToInt32(value); }
        }

        /// <summary>
        /// Space around the track, as width and height.
        /// </summary>
        public new Size Padding
        {
            get { return new Size(base.Padding.Left, base.Padding.Top); }
            set { base.Padding = new System.Windows.Forms.Padding(value.Width, value.Height, value.Width, value.Height); }
        }

        public TrackBarButtonSettings ButtonSettings { get; }

        public TrackBarMidpointSettings MidpointSettings { get; }

        public TrackBarTickmarkSettings TickmarkSettingsMajor
        {
            get { return tickmarkSettingsMajor; }
        }

        public TrackBarTickmarkSettings TickmarkSettingsMinor
        {
            get { return tickmarkSettingsMinor; }
        }

        public Appearance ThumbAppearance { get; set; }

        public Appearance TrackAppearance { get; set; }

        public int TrackThickness { get; set; }

        public bool UseAppStyling { get; set; }

        public DefaultableBoolean UseFlatMode { get; set; }

        public DefaultableBoolean UseOsThemes { get; set; }

        private void UpdateTicks()
        {
            TickStyle = tickmarkSettingsMajor.Visible == DefaultableBoolean.False
                && tickmarkSettingsMinor.Visible == DefaultableBoolean.False
                ? TickStyle.None
                : TickStyle.BottomRight;
        }
    }

    /// <summary>
    /// Whether the track bar shows step and min/max buttons; kept as set.
    /// </summary>
    public class TrackBarButtonSettings
    {
        public DefaultableBoolean ShowIncrementButtons { get; set; }

        public DefaultableBoolean ShowMinMaxButtons { get; set; }
    }

    /// <summary>
    /// Look of the track bar's midpoint mark; kept as set.
    /// </summary>
    public class TrackBarMidpointSettings
    {
        public Appearance Appearance { get; set; }

        public int Thickness { get; set; }
    }

    /// <summary>
    /// Look and visibility of a kind of tick mark.
    /// </summary>
    public class TrackBarTickmarkSettings
    {
        private readonly Action changed;
        private DefaultableBoolean visible;

        internal TrackBarTickmarkSettings(Action changed)
        {
            this.changed = changed;
        }

        public Appearance Appearance { get; set; }

        public DefaultableBoolean Visible
        {
            get { return visible; }
            set
            {
                visible = value;
                changed();
            }
        }
    }
}
