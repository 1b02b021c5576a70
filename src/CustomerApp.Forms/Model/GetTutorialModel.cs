/*
 * Holds tutorial data and its image items; each item picks a phone or tablet image when it is
 * read.
 */
using System;
using System.Collections.Generic;

using Newtonsoft.Json;
using Xamarin.Forms;

namespace CustomerApp.Model
{
    public class TutorialModel
    {
        public TutorialModel()
        {
           // Starts DataFile as an empty list, so a new instance has a null DataFile only if a
           // caller sets it to null.
           DataFile = new List<DataFileModel>();
        }

        public string Name { get; set; }
        public string Category { get; set; }
        public string Description { get; set; }
        public DateTime LaunchDate { get; set; }
        public string Version { get; set; }
        public List<DataFileModel> DataFile { get; set; }
    }

    public class DataFileModel
    {
        public string Name { get; set; }
        public string Sequence { get; set; }
        public string Description { get; set; }

        public string URL_Mobile { get; set; }
        public string URL_Tablet { get; set; }
        public string ImageUrl
        {
            get
            {
                // Reads Device.Idiom on every access. Phone returns URL_Mobile; every other idiom,
                // tablet or desktop alike, returns URL_Tablet.
                string temp = string.Empty;
                if(Device.Idiom == TargetIdiom.Phone)
                    temp = URL_Mobile;
                else temp = URL_Tablet;

                return temp;
            }
        }
        public bool IsCurrent { get; set; }
        public string IndicatorSymbol { get; set; } = "●";
    }
}
