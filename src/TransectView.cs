using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Linq;

namespace DalsaLor
{
    /// <summary>
    /// represents one straight line segment (leg) of a line on the ground.
    /// </summary>
    class Leg
    {
        List<DPoint> InterPolatedPoints;
        DPoint legPoint1;
        DPoint legPoint2;
        double threshold;
        double perpendicularSlope;
        DPoint Polygonpoint1;
        DPoint Polygonpoint2;
        DPoint Polygonpoint3;
        DPoint Polygonpoint4;
        polygon myPolygon;

        /// <summary>
        /// Constructor of Leg class takes two end points as input and divides whole line segment into equal parts according to the No_of_pts variable and wideth variable decides whether a point lie's inside the wideth range or not.
        /// </summary>
        /// <param name="dpt1"></param>
        /// <param name="dpt2"></param>
        /// <param name="No_of_pts"></param>
        /// <param name="width"></param>
        public Leg(DPoint dpt1, DPoint dpt2, int No_of_pts, double width)
        {
            this.legPoint1 = dpt1;
            this.legPoint2 = dpt2;
            this.perpendicularSlope = -(legPoint2.X - legPoint1.X) / (legPoint2.Y - legPoint1.Y);
            this.threshold = width;
            Polygonpoint1 = PolygonPointX(legPoint1);
            Polygonpoint2 = PolygonPointY(legPoint1);
            Polygonpoint3 = PolygonPointX(legPoint2);
            Polygonpoint4 = PolygonPointY(legPoint2);
            myPolygon = new polygon(this.PolygonPoint1, this.PolygonPoint2,this.PolygonPoint4,this.PolygonPoint3);
            this.InterPolatedPoints = Interpolate(this.legPoint1, this.legPoint2, No_of_pts);
        }


        /// <summary>
        /// Property index takes integer value and return interPolated point(class Dpoint) value at index index.
        /// </summary>
        /// <param name="i"></param>
        /// <returns></returns>
        public DPoint this[int i]
        {
            get
            {
                if (i < InterPolatedPoints.Count && i >= 0)
                    return InterPolatedPoints[i];
                return null;
            }
        }

        /// <summary>
        /// Support function of constructor.
        /// </summary>
        /// <param name="legPt"></param>
        /// <returns></returns>
        private DPoint PolygonPointX(DPoint legPt)
        {
            if (double.IsInfinity(perpendicularSlope))
                return new DPoint(legPt.X, legPt.Y + threshold);

            return new DPoint(legPt.X + Math.Sqrt(threshold * threshold / (1 + Math.Pow(perpendicularSlope, 2))), legPt.Y + perpendicularSlope * Math.Sqrt(threshold * threshold / (1 + Math.Pow(perpendicularSlope, 2))));
        }

         /// <summary>
         /// Support function of constructor.
         /// </summary>
         /// <param name="legPt"></param>
         /// <returns></returns>
        private DPoint PolygonPointY(DPoint legPt)
        {
            if (double.IsInfinity(perpendicularSlope))
                return new DPoint(legPt.X, legPt.Y - threshold);
            return new DPoint(legPt.X - Math.Sqrt(threshold * threshold / (1 + Math.Pow(perpendicularSlope, 2))), legPt.Y - perpendicularSlope * Math.Sqrt(threshold * threshold / (1 + Math.Pow(perpendicularSlope, 2))));
        }

        /// <summary>
        /// returns *legPoint1* in class Leg 
        /// </summary>
        public DPoint LegPoint1
        {
            get
            {
                return this.legPoint1;
            }
        }

        /// <summary>
        /// returns legPoint2 in class Leg
        /// </summary>
        public DPoint LegPoint2
        {
            get
            {
                return this.legPoint2;
            }
        }

        /// <summary>
        /// returns Polygonpoint1 in class Leg
        /// </summary>
        private DPoint PolygonPoint1
        {
            get
            {
                return Polygonpoint1;
            }
        }

        /// <summary>
        /// returns Polygonpoint2 in class Leg
        /// </summary>
        private DPoint PolygonPoint2
        {
            get
            {
                return Polygonpoint2;
            }
        }


        /// <summary>
        /// returns Polygonpoint3 in class Leg
        /// </summary>
        private DPoint PolygonPoint3
        {
            get
            {
                return Polygonpoint3;
            }
        }

        /// <summary>
        /// returns Polygonpoint4 in class Leg
        /// </summary>
        private DPoint PolygonPoint4
        {
            get
            {
                return Polygonpoint4;
            }
        }

        /// <summary>
        /// displays the points inside the wideth range in a tuple(legPoint1,legPoint2,polygonPoint1,polygonPoint2,polygonPoint3,polygonPoint4)
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return "(" + this.LegPoint1 + ", " + this.LegPoint2 + ", " + this.PolygonPoint1 + ", " + this.PolygonPoint2 + ", " + this.PolygonPoint3 + ", " + this.PolygonPoint4 + ")";
        }

        /// <summary>
        /// Dividing one line segment into equal parts takes points 'd1' and 'd2' are end points of the line segment and Interpolate function returns the list of points which is the parts of the line segment.
        /// </summary>
        /// <param name="d1"></param>
        /// <param name="d2"></param>
        /// <param name="i"></param>
        /// <returns></returns>
        private List<DPoint> Interpolate(DPoint d1, DPoint d2, int i)
        {
            List<DPoint> list = new List<DPoint>();
            i = i + 1;
            for (int j = 0; j <= i; j++)
            {
                double x = ((d2.X - d1.X) / i) * j + d1.X;
                double y = ((d2.Y - d1.Y) / i) * j + d1.Y;
                list.Add(new DPoint(x, y));
            }
            return list;
        }

        /// <summary>
        /// returns the length of the InterPolatedPoints
        /// </summary>
        public int Count
        {
            get
            {
                return InterPolatedPoints.Count;
            }
        }

        readonly List<string> _stations = new List<string>();
        readonly List<DPoint> _stationLocations = new List<DPoint>();

        /// <summary>
        /// returns the name of the station at index i.
        /// </summary>
        /// <param name="i"></param>
        /// <returns></returns>
        public string GetStationName(int i)
        {
            return this._stations[i];
        }

        /// <summary>
        /// returns the location of the station with locational ID 'i', locations are initialised to stationLocation array.
        /// </summary>
        /// <param name="i"></param>
        /// <returns></returns>
        public DPoint GetStationLocation(int i)
        {
            return this._stationLocations[i];
        }

        /// <summary>
        /// adds the stations name and lcoations to the station Array and stationLocation array if the points lie inside the wideth range.
        /// </summary>
        /// <param name="station"></param>
        /// <param name="stationPoint"></param>
        public void AddStation(string station, DPoint stationPoint)
        {
            if (this.myPolygon.contains(stationPoint))
            {
                this._stations.Add(station);
                this._stationLocations.Add(stationPoint);
            }
        }

        /// <summary>
        /// returns the length of the station array.
        /// </summary>
        public int StationCount
        {
            get 
            {
                return this._stations.Count; 
            }
        }

        /// <summary>
        /// returns the point lying the given distance along the leg from its first end point, or a NaN point if the distance is outside the leg.
        /// </summary>
        /// <param name="distance"></param>
        /// <returns></returns>
        public DPoint GetPointAlongLeg(float distance)
        {
            if (distance < 0 || distance > Length())
                return new DPoint(double.NaN, double.NaN);

            if (this.legPoint1.X == this.legPoint2.X)
            {
                if (this.legPoint1.Y < this.legPoint2.Y)
                    return new DPoint(this.legPoint1.X, this.legPoint1.Y + distance);
                else
                    return new DPoint(this.legPoint1.X, this.legPoint1.Y - distance);
            }
            if (this.legPoint1.Y == this.legPoint2.Y)
            {
                if (this.legPoint1.X < this.legPoint2.X)
                    return new DPoint(this.legPoint1.X + distance, this.legPoint1.Y);
                else
                    return new DPoint(this.legPoint1.X - distance, this.legPoint1.Y);
            }
            double slope = (this.legPoint2.Y - this.legPoint1.Y) / (this.legPoint2.X - this.legPoint1.X);
            double x = (this.legPoint1.X < this.legPoint2.X ? 1.0 : -1.0) * Math.Sqrt(distance * distance / (1.0 + slope * slope));
            return new DPoint(this.legPoint1.X  + x, this.legPoint1.Y + slope * x);
        }

        /// <summary>
        /// Distance of DPoint value dpt along the leg from legPoint1 (Width) and away from the leg (Height).
        /// </summary>
        /// <param name="dpt"></param>
        /// <returns></returns>
        public SizeF Distance(DPoint dpt)
        {
            SizeF sf = new SizeF(float.NaN, float.NaN);

            if (dpt.X == this.legPoint1.X && dpt.Y == this.legPoint1.Y)
                return new SizeF(0.0f, 0.0f);
            if (dpt.X == this.legPoint2.X && dpt.Y == this.legPoint2.Y)
                return new SizeF((float)Length(), 0);

            if (!myPolygon.contains(dpt))
                return sf;

            if (double.IsInfinity(perpendicularSlope))
            {
                sf.Height = (float)Math.Abs(this.legPoint1.Y - dpt.Y);
                sf.Width = (float)Math.Abs(this.legPoint1.X - dpt.X);

            }
            else if (perpendicularSlope == 0.0)
            {
                sf.Height = (float)Math.Abs(this.legPoint1.X - dpt.X);
                sf.Width = (float)Math.Abs(this.legPoint1.Y - dpt.Y);
            }
            else
            {
                float x = (float)((perpendicularSlope * dpt.X - dpt.Y + this.legPoint1.X / perpendicularSlope + this.legPoint1.Y) / (perpendicularSlope + 1.0 / perpendicularSlope));
                float y = (float)(perpendicularSlope * (x - dpt.X) + dpt.Y);

                sf.Width = (float)Math.Sqrt(Math.Pow(x - this.legPoint1.X, 2) + Math.Pow(y - this.legPoint1.Y, 2));
                sf.Height = (float)Math.Sqrt(Math.Pow(x - dpt.X, 2) + Math.Pow(y - dpt.Y, 2));
            }
            return sf;
        }

        /// <summary>
        /// returns length of the leg
        /// </summary>
        /// <returns></returns>
        public double Length()
        {
            return Math.Sqrt(Math.Pow(this.legPoint2.X - this.legPoint1.X, 2) + Math.Pow(this.legPoint2.Y - this.legPoint1.Y, 2));
        }
    }

    /// <summary>
    /// This class draws the polygon between two points which is the wideth range for a leg.
    /// </summary>
    public class polygon
    {
        DPoint polygonPoint1;
        DPoint polygonPoint2;
        DPoint polygonPoint3;
        DPoint polygonPoint4;

        /// <summary>
        /// Constructor of the polygon class takes four input points as a shape where connecting those four points makes polygon or Rectangle.
        /// </summary>
        /// <param name="point1"></param>
        /// <param name="point2"></param>
        /// <param name="point3"></param>
        /// <param name="point4"></param>
        public polygon(DPoint point1,DPoint point2,DPoint point3,DPoint point4)
        {
            this.polygonPoint1 = point1;
            this.polygonPoint2 = point2;
            this.polygonPoint3 = point3;
            this.polygonPoint4 = point4;
        }
        /// <summary>
        /// This method takes two points as input and returns the slope of the straight line through them.
        /// </summary>
        /// <param name="pt1"></param>
        /// <param name="pt2"></param>
        /// <returns></returns>
        public double Slope(DPoint pt1, DPoint pt2)
        {
            double slope = (pt2.Y - pt1.Y) / (pt2.X - pt1.X);
            return slope;

        }

        /// <summary>
        /// This method takes Dpoint as input which draw a horizontal line on the left of the point and finds out how many lines does that line cuts to the polygon shape or the wideth range and specifies the points inside it or outside.
        /// </summary>
        /// <param name="dPt"></param>
        /// <returns></returns>
        public bool contains(DPoint dPt)
        {
            List<DPoint> polypoints = new List<DPoint>();
            polypoints.AddRange(new DPoint[] { polygonPoint1, polygonPoint2, polygonPoint3, polygonPoint4 });
            int j = 3;
            bool oddNodes = false;
            for (int i = 0; i < polypoints.Count; i++)
            {
                if ((polypoints[i].Y < dPt.Y && polypoints[j].Y >= dPt.Y)
            || (polypoints[j].Y < dPt.Y && polypoints[i].Y >= dPt.Y))
                {

                    if (polypoints[i].X + (dPt.Y - polypoints[i].Y) / (polypoints[j].Y - polypoints[i].Y) * (polypoints[j].X - polypoints[i].X) < dPt.X)
                    {
                        oddNodes = !oddNodes;
                    }
                }

                j = i;
            }
            return oddNodes;
        }
    }

    
}
