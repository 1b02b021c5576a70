/*
 * Holds an integer newID with ImageStatus, Titel, Detail and Date strings; Date stays text, not
 * DateTime.
 */
namespace CustomerApp.Model
{
    class NoteModel
    {
        public int newID { get; set; }
        public string ImageStatus { get; set; }
        public string Titel { get; set; }
        public string Detail { get; set; }
        public string Date { get; set; }
    }
}
