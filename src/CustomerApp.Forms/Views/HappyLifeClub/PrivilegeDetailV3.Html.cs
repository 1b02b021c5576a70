/*
 * Turns stored HTML text into a complete HTML page for a WebView. It removes line breaks and
 * backslash escape letters, wraps the content in a page with viewport and image-scaling CSS, and
 * embeds two base64 TrueType font faces under one family name. FillHtml returns the finished page
 * as a string. Render_html builds the same page inline, assigns it to lbDetail and shows any
 * exception in an alert. Both get their font data from GetFontDB and GetFontDBBold.
 */
using System;
using Xamarin.Forms;
using Xamarin.Essentials;
using System.Threading.Tasks;

using Plugin.Settings;
using System.Net.NetworkInformation;
using Newtonsoft.Json;
using FFImageLoading;
using PanCardView;
using AppCenter3rd.push;
using PanCardView.EventArgs;
using Rg.Plugins.Popup.Services;
using RestSharp;
using CustomerApp.Controls;
namespace CustomerApp.Views.HappyLifeClub
{
    public partial class PrivilegeDetailV3 : ContentPage
    {
        /// <summary>
        /// Returns the page string without touching any control, so exceptions, such as one from a
        /// null input, propagate to the caller.
        /// </summary>
        private string FillHtml(string Text_Html)
        { 
            string txtDe = "";

            // Empty input skips cleaning and yields a page with an empty body. A null input passes
            // this test and throws at the first Replace.
            if (Text_Html != "")
            {

                // Real carriage returns and line feeds become spaces rather than being removed, so
                // words on adjacent lines stay apart.
                Text_Html = Text_Html.Replace('\r', ' ').Replace('\n', ' ').Replace('"', '"');
                // Splitting on the backslash leaves each escape letter at the start of the
                // following segment, where the loop below strips it.
                string[] sprText_Html = Text_Html.Split('\\');
                foreach (string sprText_Htmlss in sprText_Html)
                {

                    // A segment that is exactly r, n or t held nothing but an escape letter, so it
                    // is dropped.
                    if ((sprText_Htmlss == "r" || sprText_Htmlss == "n" || sprText_Htmlss == "t" && sprText_Htmlss.Length == 1))
                    {

                    }
                    else
                    {
                        var strChange = sprText_Htmlss;
                        // Example: <p>A</p>\n<p>B</p> splits into "<p>A</p>" and "n<p>B</p>",
                        // giving <p>A</p><p>B</p>. The first segment gets the same test, so text
                        // beginning with r, n or t also loses its first letter.
                        if (sprText_Htmlss.Length > 0 && (sprText_Htmlss[0] == 'r' || sprText_Htmlss[0] == 'n' || sprText_Htmlss[0] == 't'))
                        {
                            strChange = strChange.Substring(1, strChange.Length - 1);
                            txtDe += strChange;
                        }
                        else {
                            txtDe += sprText_Htmlss;
                        }

                    }

                }
                

            }
            //add css
            //add html

            string strHtml_Detail = @"<html> <head>
                      <meta name='viewport' content='width=device-width; height=device-height; initial-scale=1.0; maximum-scale=1.0; user-scalable=0;'/>
                </head><body>" + "<style> img { width:100% !important; height: auto !important;} body {overflow-x: auto;overflow-y: hidden;padding:0px 0px 0px 0px; height:100vh; }</style>" + txtDe + "</body></html>";

            //add css and font
            strHtml_Detail = strHtml_Detail.Replace("<body>", "<body style='padding: 0px; margin: 0px; font-family: dbozonex;  font-size: 20; '>");
            // This Replace and the <body> Replace above act on every occurrence, so any <body> or
            // </style> inside the content is rewritten too. Both @font-face rules share the
            // dbozonex family, with normal and bold weights, so bold markup in the content uses
            // the bold face.
            strHtml_Detail = strHtml_Detail.Replace("</style>", @"    @font-face {
                                                                                font-family: dbozonex;
                                                                                src: url(data:font/truetype;charset=utf-8;base64," + GetFontDB() + @") format('truetype'); 
                                                                                font-weight:normal;
                                                                                font-style:normal;
                                                                           }
                                                                           @font-face {
                                                                                font-family: dbozonex;
                                                                                src: url(data:font/truetype;charset=utf-8;base64," + GetFontDBBold() + @") format('truetype'); 
                                                                                font-weight:bold;
                                                                                font-style:normal;
                                                                           }
                                                         </style>");

            return strHtml_Detail;
        }
 
  
        /// <summary>
        /// Builds the same page as FillHtml and shows it in lbDetail. Exceptions are caught and
        /// shown in an alert instead of propagating.
        /// </summary>
        private async Task Render_html(string Text_Html,string type_Tapped)
        {
            HtmlWebViewSource htmlSource = new HtmlWebViewSource();
            string txtDe = "";
            try
            {
                // As in FillHtml, a null Text_Html throws at Replace, but here the catch below
                // turns that into an alert.
                if (Text_Html != "")
                {
                    Text_Html = Text_Html.Replace('\r', ' ').Replace('\n', ' ').Replace('"','"');
                    string[] sprText_Html = Text_Html.Split('\\');
                    foreach (string sprText_Htmlss in sprText_Html)
                    {

                        // Bare r, n or t segments are escape letters only and are skipped.
                        if ((sprText_Htmlss == "r" || sprText_Htmlss == "n" || sprText_Htmlss == "t" && sprText_Htmlss.Length == 1))
                        {

                        }
                        else
                        {
                            var strChange = sprText_Htmlss;
                            // Removes the escape letter left at the start of a segment, so
                            // "n<p>B</p>" contributes "<p>B</p>".
                            if (sprText_Htmlss.Length > 0 && (sprText_Htmlss[0] == 'r' || sprText_Htmlss[0] == 'n' || sprText_Htmlss[0] == 't'))
                            {
                                strChange = strChange.Substring(1, strChange.Length - 1);
                                txtDe += strChange;
                            }
                            else
                            {
                                txtDe += sprText_Htmlss;
                            }

                        }

                    }
                      
                    }
                //add css
                //add html

                string strHtml_Detail = @"<html> <head>
                      <meta name='viewport' content='width=device-width; height=device-height; initial-scale=1.0; maximum-scale=1.0; user-scalable=0;'/>
                </head><body>" + "<style> img { width:100% !important; height: auto !important;} body {overflow-x: auto;overflow-y: hidden;padding:0px 0px 0px 0px; height:100vh; }</style>" + txtDe + "</body></html>";

                //add css and font
                strHtml_Detail = strHtml_Detail.Replace("<body>","<body style='padding: 0px; margin: 0px; font-family: dbozonex;  font-size: 20; '>");
                strHtml_Detail = strHtml_Detail.Replace("</style>",  @"    @font-face {
                                                                                font-family: dbozonex;
                                                                                src: url(data:font/truetype;charset=utf-8;base64," + GetFontDB() +@") format('truetype'); 
                                                                                font-weight:normal;
                                                                                font-style:normal;
                                                                           }
                                                                           @font-face {
                                                                                font-family: dbozonex;
                                                                                src: url(data:font/truetype;charset=utf-8;base64," + GetFontDBBold()  +@") format('truetype'); 
                                                                                font-weight:bold;
                                                                                font-style:normal;
                                                                           }
                                                         </style>");
                // The page is handed over as an inline HtmlWebViewSource, so the embedded fonts
                // need no separate file or URL.
                htmlSource.Html = strHtml_Detail;

                // Both branches assign the same source. Only iOS also resets FirstHeight before
                // the assignment.
                if (Device.RuntimePlatform == "iOS")
                {
                    Task.Delay(100);
                    FirstHeight = 0;
                    lbDetail.Source = htmlSource;
                }
                else
                {
                    lbDetail.Source = htmlSource;
                }


            }
            catch (Exception ex)
            {

                // Shows the exception message under a fixed title with a single OK button. The
                // view keeps its previous source.
                await DisplayAlert("แจ้งเตือน", ex.Message, "OK");
            }

        }
    }
}
