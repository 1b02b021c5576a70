/*
 * Declares a loading view whose code only builds its markup-defined content.
 */
namespace CustomerApp.Views.Components;

public partial class LoadingView
{
    #region Constructors

    public LoadingView()
    {
        InitializeComponent();
    }

    #endregion
}
