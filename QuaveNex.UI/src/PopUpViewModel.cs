/*
 * Fills the labelled rows of a TestPopUp window with summary figures for a selection of roads,
 * buildings or parcels. Each static method takes the window and a list, writes a title and the
 * selection count, then sets six title/content text pairs, blanking the pairs it does not use.
 * Sums are taken over the whole list. Every number is rounded to _roundingDigits before it is
 * turned into text, which uses the current culture's decimal separator.
 */
using QuaveNex.Core.Constants;
using QuaveNex.Core.Models;
using BH.Engine.Geometry;
using BH.oM.Geometry;
using Rhino.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Documents;

namespace QuaveNex.UI
{
    public class PopUpViewModel : ViewModelBase, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Shared by all numeric fields; Math.Round with a digit count rounds midpoints to even by
        /// default.
        /// </summary>
        private static readonly int _roundingDigits = 2;
        /// <summary>
        /// An empty list gives zero groups, so width shows "varies" and roads[0] is never read;
        /// length and area then sum to 0.
        /// </summary>
        public static void ConfigureRoadsInPopUp(TestPopUp popUp, List<Road> roads)
        {
            // The width shows as one number only when every road width, rounded as it is shown,
            // is the same.
            bool widthIsStatic = roads.GroupBy(r => Math.Round(r.Width, _roundingDigits)).Count() == 1;



            popUp.Title.Text = "ROAD DETAILS";
            popUp.SelectionCount.Text = roads.Count.ToString();

            popUp.DataTitle1.Text = "Width";
            if (widthIsStatic)
            {
                popUp.DataContent1.Text = Math.Round(roads[0].Width, _roundingDigits).ToString();

            }
            else
            {
                popUp.DataContent1.Text = "varies";
            }
            popUp.DataTitle2.Text = "Length";
            double length = roads.Sum(r => r.Centerline.Length());
            popUp.DataContent2.Text = Math.Round(length, _roundingDigits).ToString();

            // Slots 3, 5 and 6 are cleared so text left by an earlier call on the same window does
            // not remain; the parcel view fills all six.
            popUp.DataTitle3.Text = string.Empty;
            popUp.DataContent3.Text = string.Empty;

            popUp.DataTitle4.Text = "Area";
            double area = roads.Sum(r => r.RoW.Area());
            popUp.DataContent4.Text = Math.Round(area, _roundingDigits).ToString();

            popUp.DataTitle5.Text = string.Empty;
            popUp.DataContent5.Text = string.Empty;

            popUp.DataTitle6.Text = string.Empty;
            popUp.DataContent6.Text = string.Empty;

        }

        internal static void ConfigureBuildingsInPopUp(TestPopUp popUp, List<Building> buildings)
        {

            popUp.Title.Text = "Building Details";
            popUp.SelectionCount.Text = buildings.Count.ToString();


            // Uses are compared with the default equality of their type. With an empty list the
            // count is 0, so "varies" is shown and buildings[0] is never read.
            bool landUsesAreNotVarying = buildings.Select(b => b.FindHostParcelUse()).Distinct().ToList().Count == 1;


            popUp.DataTitle1.Text = "Use";
            if (landUsesAreNotVarying)
            {
                // FindHostParcelUse is called again on the first building because the distinct
                // list above is not kept.
                popUp.DataContent1.Text = buildings[0].FindHostParcelUse().ToString();
            }
            else
            {
                popUp.DataContent1.Text = "varies";
            }

            popUp.DataTitle2.Text = "Built Area";
            double BUA = buildings.Sum(bldg => bldg.BUA());
            popUp.DataContent2.Text = Math.Round(BUA, _roundingDigits).ToString();

            popUp.DataTitle3.Text = string.Empty;
            popUp.DataContent3.Text = string.Empty;

            popUp.DataTitle4.Text = "Footprint Area";
            double area = buildings.Sum(bldg => bldg.FootprintArea());
            popUp.DataContent4.Text = Math.Round(area, _roundingDigits).ToString();

            popUp.DataTitle5.Text = string.Empty;
            popUp.DataContent5.Text = string.Empty;

            popUp.DataTitle6.Text = string.Empty;
            popUp.DataContent6.Text = string.Empty;
        }

        internal static void ConfigureLandUseInPopUp(TestPopUp popUp, List<Parcel> parcels)
        {
            // Groups on the raw LandUse value; an empty list gives zero groups and so "varies".
            bool landUsesAreNotVarying = parcels.GroupBy(p => p.LandUse).Count() == 1;

            popUp.Title.Text = "Parcel Details";
            popUp.SelectionCount.Text = parcels.Count.ToString();
            popUp.DataTitle1.Text = "Landuse";
            if (landUsesAreNotVarying)
            {
                popUp.DataContent1.Text = parcels[0].LandUse.ToString();
            }
            else
            {
                popUp.DataContent1.Text = "varies";
            }

            popUp.DataTitle2.Text = "BUA";
            double BUA = parcels.Sum(p => p.BUA());
            popUp.DataContent2.Text = Math.Round(BUA, _roundingDigits).ToString();

            popUp.DataTitle3.Text = "Area";
            double Area = parcels.Sum(p => p.Area());
            popUp.DataContent3.Text = Math.Round(Area, _roundingDigits).ToString();

            popUp.DataTitle4.Text = "Coverage";
            // Coverage is the selection's ratio over the combined area: each parcel's percentage
            // is weighted by its area.
            double coverage = parcels.Sum(p => p.Coverage() * p.Area()) / Area;
            // Example: parcels of area 100 at 40 and 300 at 60 give (4000 + 18000) / 400 = 55,
            // shown as "55 %"; a total area of 0 makes the division give NaN or infinity.
            popUp.DataContent4.Text = Math.Round(coverage, _roundingDigits).ToString() + " %";

            popUp.DataTitle5.Text = "FAR";
            // FAR is total BUA over total area, not an average of each parcel's ratio: BUA 600
            // over area 400 gives 1.5.
            double FAR = BUA / Area;
            popUp.DataContent5.Text = Math.Round(FAR, _roundingDigits).ToString();

            double perimeter = parcels.Sum(p => p.Perimeter());
            popUp.DataTitle6.Text = "Perimeter";
            popUp.DataContent6.Text = Math.Round(perimeter, _roundingDigits).ToString();



        }
    }
}
