/*
 * Holds two shared page-animation durations, both 100, and async open and close entry points that
 * take a host page and a content page.
 */
using CustomerApp.Utilitys.Extensions;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CustomerApp.PublicClass
{
    public class AnimationFunction
    {
        public static uint DurationIn = 100;
        public static uint DurationOut = 100;

        public static async Task AnimationOpen(Page Navigation, ContentPage page)
        {

        }

        public static async Task AnimationClose(Page Navigation, ContentPage page, Boolean TypeClick = false)
        {

        }
    }
}
