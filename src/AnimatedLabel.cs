using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace Talrotro.OfficeTools.HotKeyManager
{
    /// <summary>
    /// Animates Background.Color between light gray and dark blue while IsAnimating is true.
    /// </summary>
    public class AnimatedLabel : Control
    {
        private Storyboard _storyboard = null;

        /// <summary>
        /// A property defining a text for the control
        /// </summary>
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(String), typeof(AnimatedLabel), new FrameworkPropertyMetadata(String.Empty));


        /// <summary>
        /// A property defining if animation should be displayed
        /// </summary>
        public static readonly DependencyProperty IsAnimatingProperty = DependencyProperty.Register("IsAnimating", typeof(Boolean), typeof(AnimatedLabel), new FrameworkPropertyMetadata(false, new PropertyChangedCallback(OnIsAnimatingChanged)));

        //constructor
        static AnimatedLabel()
        {
            // Makes the theme look up the default style keyed by AnimatedLabel rather than by
            // Control.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(AnimatedLabel), new FrameworkPropertyMetadata(typeof(AnimatedLabel)));
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // The storyboard exists only after the template is applied. IsAnimating changes that
            // come earlier are skipped, and the storyboard begins below when IsAnimating is set.
            _storyboard = new Storyboard();
            // The 10-second storyboard duration cuts off the child animation even though it
            // repeats forever.
            _storyboard.Duration = (new Duration(new TimeSpan(0, 0, 0, 10)));

            // declare the color animation properties
            ColorAnimation ca = new ColorAnimation
                                       {
                                           From = Colors.LightGray,
                                           To = Colors.DarkBlue,
                                           AutoReverse = true,
                                           Duration = new Duration(new TimeSpan(0, 0, 1)),
                                           RepeatBehavior = RepeatBehavior.Forever,
                                           FillBehavior = FillBehavior.Stop
                                       };
            
            // bind the animation target properties
            Storyboard.SetTargetProperty(ca, new PropertyPath("Background.Color"));
            Storyboard.SetTarget(ca, this);
            _storyboard.Children.Add(ca);
            if (IsAnimating)
                _storyboard.Begin();
        }

        /// <summary>
        /// gets or sets text
        /// </summary>
        public String Text
        {
            get { return (String)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        /// <summary>
        /// gets or sets value for IsAnimating property
        /// </summary>
        public Boolean IsAnimating
        {
            get { return (Boolean)GetValue(IsAnimatingProperty); }
            set { SetValue(IsAnimatingProperty, value); }
        }

        /// <summary>
        /// Responds to a change of the isAnimating property
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void OnIsAnimatingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AnimatedLabel self = d as AnimatedLabel;
            if (self == null || self._storyboard == null)
                return;

            Boolean isAnimating = (Boolean)e.NewValue;

            if (isAnimating)
            {
                self._storyboard.Begin();
            }
            else
            {
                self._storyboard.Stop();
            }
        }
    }
}
