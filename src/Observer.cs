/*
 * Holds one observer's name, icon and observations, and returns those that fall on a given date.
 */
using System.Collections.Generic;
using System.Drawing;

namespace DalsaLor
{
    /// <summary>
    /// One observer of the observation files, with the icon that marks their observations.
    /// </summary>
    class Observer
    {
        private Bitmap icon;
        private string name;
        private List<Observation> observations = new List<Observation>();

        public Observer(Bitmap icon, string name)
        {
            this.icon = icon;
            this.name = name;
        }

        public string Name
        {
            get { return name; }
        }

        public Bitmap Icon
        {
            get { return icon; }
        }

        public void AddObservation(Date date, DPoint location, double measurement, observationType type)
        {
            // Each call appends, so repeated observations are all kept.
            observations.Add(new Observation(location, measurement, type, date));
        }

        public List<Observation> GetObservations(Date date)
        {
            // Matching uses Date.Equals, so a month date finds only observations stored with a
            // month date. The result is a new list and is empty when nothing matches.
            return observations.FindAll(delegate(Observation o) { return o.date.Equals(date); });
        }
    }
}
