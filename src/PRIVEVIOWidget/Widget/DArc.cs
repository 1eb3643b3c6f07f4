using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using SolriTor.PRIVEVIOWidget.Model;

namespace SolriTor.PRIVEVIOWidget.Widget
{
    /// <summary>
    /// Arc widget; its template draws ArcGeometry, which follows the data's centre, radius and
    /// degrees.
    /// </summary>
    public class DArc : DraggableDesignerItem
    {
        public static readonly DependencyProperty ArcGeometryProperty =
            DependencyProperty.Register("ArcGeometry", typeof(Geometry), typeof(DArc), new FrameworkPropertyMetadata(null));

        public Geometry ArcGeometry
        {
            get { return (Geometry)GetValue(ArcGeometryProperty); }
            set { SetValue(ArcGeometryProperty, value); }
        }

        static DArc()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DArc), new FrameworkPropertyMetadata(typeof(DArc)));
        }

        public DArc()
        {
            DataContextChanged += DArc_DataContextChanged;
        }

        private void DArc_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue is DArcData oldData)
            {
                oldData.PropertyChanged -= Data_PropertyChanged;
            }
            if (e.NewValue is DArcData newData)
            {
                newData.PropertyChanged += Data_PropertyChanged;
            }
            UpdateArcGeometry();
        }

        private void Data_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            UpdateArcGeometry();
        }

        /// <summary>
        /// The centre is in the same frame as x and y, so it is drawn at (centralX - x, centralY -
        /// y) inside the widget. Degrees run clockwise from the right, e.g. 270 to 90 is the right
        /// half; a sweep of 360 (0 to 360) is the whole circle.
        /// </summary>
        private void UpdateArcGeometry()
        {
            DArcData data = DataContext as DArcData;
            if (data == null)
            {
                ArcGeometry = null;
                return;
            }

            Point centre = new Point(data.centralX - data.x, data.centralY - data.y);
            double radius = data.radius;
            double sweep = (double)data.endDegree - data.startDegree;
            if (sweep < 0)
            {
                sweep += 360;
            }
            if (sweep >= 360)
            {
                ArcGeometry = new EllipseGeometry(centre, radius, radius);
                return;
            }

            PathFigure figure = new PathFigure() { StartPoint = PointOnCircle(centre, radius, data.startDegree) };
            figure.Segments.Add(new ArcSegment(PointOnCircle(centre, radius, data.endDegree), new Size(radius, radius), 0,
                sweep > 180, SweepDirection.Clockwise, true));
            PathGeometry geometry = new PathGeometry();
            geometry.Figures.Add(figure);
            ArcGeometry = geometry;
        }

        private static Point PointOnCircle(Point centre, double radius, double degree)
        {
            double angle = degree * Math.PI / 180;
            return new Point(centre.X + radius * Math.Cos(angle), centre.Y + radius * Math.Sin(angle));
        }
    }
}
