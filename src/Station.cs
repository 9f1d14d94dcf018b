/*
 * Holds one measuring station with its agency, name, location and elevation in metres. It finds
 * the point in a list nearest to a location by a linear scan, and the instance overloads pass the
 * station's own Location to the static versions.
 */
using System.Collections.Generic;

namespace DalsaLor
{
    class Station
    {
        string agency;
        string name;
        DPoint location;
        double elevation;

        public Station(string agency, string name, DPoint location, double elevation)
        {
            this.agency = agency;
            this.name = name;
            this.location = location;
            this.elevation = elevation;
        }

        /// <summary>
        /// Gets the distance between the points.
        /// </summary>
        public double Distance(DPoint p)
        {
            // Straight-line distance computed by DPoint.distance.
            return Location.distance(p);
        }

        private static double Distance(DPoint p1, DPoint p2)
        {
            return p1.distance(p2);
        }

        /// <summary>
        /// returns the index of the point closest to a given station's location.
        /// </summary>
        /// <param name="points"></param>
        /// <param name="location"></param>
        /// <param name="distance">minimum distance from the point to the target station.</param>
        /// <returns></returns>
        public static int findIndexOfClosest(List<DPoint> points, DPoint location, out double distance)
        {
            // Strict less-than keeps the earliest index on ties, and an empty list throws at
            // points[0]. Example: distances 5, 3, 3 give index 1 with distance 3.
            int index = 0;
            double minDistance = Distance(points[0], location);
            for (int i = 1; i < points.Count; i++)
            {
                if (Distance(points[i], location) < minDistance)
                {
                    minDistance = Distance(points[i], location);
                    index = i;
                }
            }
            distance = minDistance;

            return index;
        }

        public int findIndexOfClosest(List<DPoint> points, out double distance)
        {
            return findIndexOfClosest(points, Location, out distance);
        }

        /// <summary>
        /// Elevation is printed in metres.
        /// </summary>
        public override string ToString()
        {
            return Agency + ", " + Name + ", " + Location + ", " + Elevation_m;
        }
        public string Agency
        {
            get
            {
                return agency;
            }
        }

        public string Name
        {
            get
            {
                return name;
            }
        }

        public DPoint Location
        {
            get
            {
                return location;
            }
        }

        public double Elevation_m
        {
            get { return elevation; }
        }

        /// <summary>
        /// Example: 1.25 m becomes 125.
        /// </summary>
        public double Elevation_cm
        {
            get { return elevation * 100; }
        }

    }
}
