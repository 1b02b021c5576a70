/*
 * Describes a notification's fields and derives display decisions from them. The IsShow methods
 * and the IsFileData properties run the same tests, so either form can drive a view, and the
 * property forms suit data binding. File checks go through FILE_DATA and need both a matching
 * FILE_TYPE and a FILE_URL; the action check needs all three action strings.
 */
using System;
using CustomerApp.Utilitys.Extensions;

namespace CustomerApp.Model
{
    public class NotificationModel
    {
        public string NOTI_ID { get; set; }

        public string NOTIFICATION_GROUP { get; set; }

        /// <summary>
        /// Defaults to the local time at construction; a deserializer or caller that sets the
        /// property replaces it.
        /// </summary>
        public DateTime NOTIFICATION_DT { get; set; } = DateTime.Now;

        public string FAVOURITE_FLG { get; set; }

        public string SAVE_FLG { get; set; }

        public string READ_FLG { get; set; }

        public string TITLE { get; set; }

        public string MSG { get; set; }

        public string ACTION_TYPE { get; set; }

        public string ACTION_TITLE { get; set; }

        public string ACTION_URL { get; set; }

        public string IMPORTANT_FLG { get; set; }

        /// <summary>
        /// Same construction-time default as NOTIFICATION_DT.
        /// </summary>
        public DateTime FSYSTEM_DT { get; set; } = DateTime.Now;

        public string NOTI_DATE_STR { get; set; }

        public NotificationModel_FileData FILE_DATA { get; set; }



        public bool IsShowActionButton()
        {
            // All three strings must pass IsNotNull; a title and URL without an ACTION_TYPE still
            // hides the button.
            if (ACTION_TYPE.IsNotNull() && ACTION_TITLE.IsNotNull() && ACTION_URL.IsNotNull())
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public bool IsShowFileDataImage()
        {
            // FILE_DATA is tested first and && stops early, so a missing FILE_DATA returns false
            // before its members are read. Matching is exact and case-sensitive: "IMG" or "GIF"
            // pass, "gif" does not.
            if (FILE_DATA != null && FILE_DATA.FILE_TYPE.IsNotNull() && (FILE_DATA.FILE_TYPE == "IMG" || FILE_DATA.FILE_TYPE == "GIF") && FILE_DATA.FILE_URL.IsNotNull())
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public bool IsShowFileDataImageGif()
        {
            // A GIF passes both this and IsShowFileDataImage, so callers that treat GIFs
            // differently must test this one first.
            if (FILE_DATA != null && FILE_DATA.FILE_TYPE.IsNotNull() && FILE_DATA.FILE_TYPE == "GIF" && FILE_DATA.FILE_URL.IsNotNull())
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public bool IsShowFileDataPdf()
        {
            // Only the exact string "PDF" counts; a PDF entry never passes the image checks.
            if (FILE_DATA != null && FILE_DATA.FILE_TYPE.IsNotNull() && FILE_DATA.FILE_TYPE == "PDF" && FILE_DATA.FILE_URL.IsNotNull())
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public bool IsFileDataImage {
            get{
                // Recomputed on each read from FILE_DATA; no change notification is raised when
                // FILE_DATA changes.
                if (FILE_DATA != null && FILE_DATA.FILE_TYPE.IsNotNull() && (FILE_DATA.FILE_TYPE == "IMG" || FILE_DATA.FILE_TYPE == "GIF") && FILE_DATA.FILE_URL.IsNotNull())
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        public bool IsFileDataImageGif
        {
            get
            {
                if (FILE_DATA != null && FILE_DATA.FILE_TYPE.IsNotNull() && FILE_DATA.FILE_TYPE == "GIF" && FILE_DATA.FILE_URL.IsNotNull())
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        public bool IsFileDataPdf
        {
            get
            {
                if (FILE_DATA != null && FILE_DATA.FILE_TYPE.IsNotNull() && FILE_DATA.FILE_TYPE == "PDF" && FILE_DATA.FILE_URL.IsNotNull())
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }
    }

    /// <summary>
    /// Holds an attachment's type and URL; its IsFileDataImageGif repeats the GIF test without a
    /// FILE_DATA null check, since it runs on the attachment itself.
    /// </summary>
    public class NotificationModel_FileData 
    {
        public string FILE_TYPE { get; set; }

        public string FILE_URL { get; set; }

        public bool IsFileDataImageGif
        {
            get
            {
                if (FILE_TYPE.IsNotNull() && FILE_TYPE == "GIF" && FILE_URL.IsNotNull())
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }
    }
}
