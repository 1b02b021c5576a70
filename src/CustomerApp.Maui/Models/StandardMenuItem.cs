/*
 * Describes one menu entry whose Loading and Enabled flags raise change notifications through
 * toolkit-generated properties, while its id, title, icon, visibility and option type are plain
 * settable values.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CustomerApp.Enums;

namespace CustomerApp.Models;

public partial class StandardMenuItem : ObservableObject, IMenuItem<int>
{
	[ObservableProperty]
	private bool _loading;

	[ObservableProperty]
	private bool _enabled = true;

	public StandardMenuItem(int id,
							string title,
							MenuOptionType type,
							bool loading = false,
							bool isEnabled = true, bool isVisible = true)
	{
		Id = id;
		Title = title;
		Type = type;
		Loading = loading;
		Enabled = isEnabled; IsVisible = isVisible;
	}

	public int Id { get; set; }

    public string Title { get; set; }

    /// <summary>
    /// The constructor does not set this, so it stays null until assigned.
    /// </summary>
    public string Icon { get; set; }
    public bool IsVisible { get; set; }

	public MenuOptionType Type { get; set; }
}
