/*
 * Supplies a fixed, in-code set of two TutorialModel instances, each with a few DataFileModel
 * images, through one static list. The list is built once, when the class is first used, and every
 * caller gets the same object, so adding, removing or editing entries changes it for all readers.
 * Each image entry carries separate phone and tablet URLs, and DataFileModel.ImageUrl picks
 * between them.
 */
using System;
using System.Collections.Generic;

namespace CustomerApp.Model
{
    public class FakeTutorial
    {
        /// <summary>
        /// The constructor does nothing; the data lives on the static field, so no instance is
        /// needed.
        /// </summary>
        public FakeTutorial() { }
        public static List<TutorialModel> fakeTutorial = new List<TutorialModel>()
        {
            new TutorialModel()
            {
                // This object initializer replaces the empty DataFile list that the TutorialModel
                // constructor creates.
                Name = "Tutor1",
                Category = "Recommend",
                Description = "For new user",
                LaunchDate = new DateTime(2020,12,12),
                Version = "1",
                DataFile = new List<DataFileModel>()
                {
                    new DataFileModel()
                    {
                        // In this first tutorial, Sequence matches list order.
                        Name = "Item1",
                        Description = "Item1",
                        Sequence = "1",
                        URL_Mobile = "https://wallpapercave.com/wp/wp4675248.jpg",
                        URL_Tablet = "https://f.ptcdn.info/404/071/000/qiv8gg70oeBW8pcn886A-o.jpg",
                    },
                    new DataFileModel()
                    {
                        Name = "Item2",
                        Description = "Item2",
                        Sequence = "2",
                        URL_Mobile = "https://f.ptcdn.info/404/071/000/qiv8gg70oeBW8pcn886A-o.jpg",
                        URL_Tablet = "https://f.ptcdn.info/404/071/000/qiv8gg70oeBW8pcn886A-o.jpg",
                    },
                }
            },
            new TutorialModel()
            {
                Name = "Tutor2",
                Category = "Fuction",
                Description = "For Old user",
                LaunchDate = new DateTime(2020,12,20),
                Version = "2",
                DataFile = new List<DataFileModel>()
                {
                    new DataFileModel()
                    {
                        // Here Sequence is out of list order ("2", "1", "3"). Sequence is a
                        // string, so any sort by it compares text, and a value "10" would come
                        // before "2".
                        Name = "Item1",
                        Description = "Item1",
                        Sequence = "2",
                        URL_Mobile = "https://wallpapercave.com/wp/wp2510299.jpg",
                        URL_Tablet = "https://f.ptcdn.info/404/071/000/qiv8gg70oeBW8pcn886A-o.jpg",
                    },
                    new DataFileModel()
                    {
                        Name = "Item2",
                        Description = "Item2",
                        Sequence = "1",
                        URL_Mobile = "https://wallpapercave.com/wp/wp6416720.jpg",
                        URL_Tablet = "https://f.ptcdn.info/404/071/000/qiv8gg70oeBW8pcn886A-o.jpg",
                    },
                    new DataFileModel()
                    {
                        Name = "Item3",
                        Description = "Item3",
                        Sequence = "3",
                        URL_Mobile = "https://wallpapercave.com/wp/wp4675248.jpg",
                        URL_Tablet = "https://f.ptcdn.info/404/071/000/qiv8gg70oeBW8pcn886A-o.jpg",
                    },
                }
            }
        };
    }
}
