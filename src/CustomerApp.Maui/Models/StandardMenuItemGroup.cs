/*
 * Groups menu items into an observable range collection that also carries an id, a title and an
 * icon. The constructor seeds the collection with the given items, then sets Title and Icon
 * through the local SetProperty helper, so only real changes call OnPropertyChanged with the
 * property's name.
 */
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using CommunityToolkit.Mvvm.ComponentModel;
using CustomerApp.Helpers;

namespace CustomerApp.Models;

public class StandardMenuItemGroup : ObservableRangeCollection<StandardMenuItem>, IMenuItemGroup<int>
{
	private string _name = string.Empty;
	private string _icon = string.Empty;

    public StandardMenuItemGroup(int id, string name, string icon, params StandardMenuItem[] items)
        : base(items)
    {
        Id = id;

        Title = name;
        Icon = icon;
    }

    public int Id { get; }
    
    public string Title
    {
	    get => _name;
	    set => this.SetProperty(ref _name, value);
    }

    public string Icon
    {
	    get => _icon;
	    set => this.SetProperty(ref _icon, value);
    }

    protected bool SetProperty<T>([NotNullIfNotNull(nameof(newValue))] ref T field, T newValue, [CallerMemberName] string? propertyName = null)
    {
	    // An equal value returns false without notifying, so assigning the same title again raises
	    // nothing.
	    if (EqualityComparer<T>.Default.Equals(field, newValue))
	    {
		    return false;
	    }

	    field = newValue;
	    OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
	    return true;
    }
}
