using System;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace SolriTor.UserControls
{
    /// <summary>
    /// The busy spinner: an arc that turns round a circle while IsRunning is true.
    /// </summary>
    public partial class CircleWaitingControl : UserControl
    {
        private bool isRunning;
        public bool IsRunning
        {
            get { return isRunning; }
            set
            {
                isRunning = value;
                DoubleAnimation turn = new DoubleAnimation(0, 360, TimeSpan.FromSeconds(1)) { RepeatBehavior = RepeatBehavior.Forever };
                rotate.BeginAnimation(RotateTransform.AngleProperty, value ? turn : null);
            }
        }

        public CircleWaitingControl()
        {
            InitializeComponent();
        }
    }
}
