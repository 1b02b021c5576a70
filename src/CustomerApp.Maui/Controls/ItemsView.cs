/*
 * Lays out one view per item of a bound collection in a grid with a fixed number of equal-width
 * star columns, filling each row left to right before moving to the next. CreateGrid is the single
 * rebuild path: it runs when the binding context, ItemsSource or Columns changes, and it replaces
 * the row and column definitions and all children. Each cell comes from ItemTemplate, then
 * ItemTemplateSelector, then a plain centred Label. Tapping or clicking a templated cell runs
 * ItemSelectedCommand and raises SelectionChanged with that cell's binding context.
 */
using System.Windows.Input;
using CustomerApp.Helpers;

namespace CustomerApp.Controls;

public class ItemsView : Grid
{
	#region Fields/Properties/Indexer

	/// <summary>
	/// Plain property, not bindable: changing it does nothing until the next rebuild. EmptyView
	/// below behaves the same way.
	/// </summary>
	public bool AutoRow { get; set; } = true;

	public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource),
		typeof(IEnumerable<object>), typeof(ItemsView), default(IEnumerable<object>), BindingMode.OneWay,
		null, null, null, null, null);

	public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(nameof(ItemTemplate),
		typeof(DataTemplate), typeof(ItemsView), default(DataTemplate), BindingMode.OneWay, null, null, null, null,
		null);

	public static readonly BindableProperty ItemTemplateSelectorProperty =
		BindableProperty.Create(nameof(ItemTemplateSelector),
			typeof(DataTemplateSelector), typeof(ItemsView), default(DataTemplateSelector), BindingMode.OneWay,
			null, null, null, null, null);

	public static readonly BindableProperty ItemSelectedCommandProperty =
		BindableProperty.Create(nameof(ItemSelectedCommand),
			typeof(ICommand), typeof(ItemsView), default(ICommand), BindingMode.OneWay,
			null, null, null, null, null);

	public static readonly BindableProperty ColumnsProperty = BindableProperty.Create(nameof(Columns), typeof(int),
		typeof(ItemsView), 1, BindingMode.OneWay, null, OnColumnsChanged, null, null, null);

	public static readonly BindableProperty HasSeparatorProperty = BindableProperty.Create(nameof(HasSeparator),
		typeof(bool),
		typeof(ItemsView), null, BindingMode.OneWay, null, null, null, null,
		null);

	public View EmptyView { get; set; }

	public event EventHandler<SelectedItemChangedEventArgs> SelectionChanged;

	public int Columns
	{
		get => (int)GetValue(ColumnsProperty);
		set => SetValue(ColumnsProperty, value);
	}

	public IEnumerable<object> ItemsSource
	{
		get => (IEnumerable<object>)GetValue(ItemsSourceProperty);
		set => SetValue(ItemsSourceProperty, value);
	}

	public DataTemplate ItemTemplate
	{
		get => (DataTemplate)GetValue(ItemTemplateProperty);
		set => SetValue(ItemTemplateProperty, value);
	}

	public DataTemplateSelector ItemTemplateSelector
	{
		get => (DataTemplateSelector)GetValue(ItemTemplateSelectorProperty);
		set => SetValue(ItemTemplateSelectorProperty, value);
	}

	public ICommand ItemSelectedCommand
	{
		get => (ICommand)GetValue(ItemSelectedCommandProperty);
		set => SetValue(ItemSelectedCommandProperty, value);
	}

	public bool HasSeparator
	{
		get => (bool)GetValue(HasSeparatorProperty);
		set => SetValue(HasSeparatorProperty, value);
	}

	#endregion

	#region Constructor

	public ItemsView()
	{
		// Zero spacing lets cells and the 1-unit separator rows sit flush against each other.
		ColumnSpacing = 0;
		RowSpacing = 0;
	}

	#endregion

	#region Protected

	protected override void OnBindingContextChanged()
	{
		base.OnBindingContextChanged();
		CreateGrid();
	}

	protected override void OnPropertyChanged(string propertyName = null)
	{
		// The grid is rebuilt before the base call, so it is already up to date when other
		// listeners hear about the change.
		if (propertyName == ItemsSourceProperty.PropertyName) CreateGrid();
		base.OnPropertyChanged(propertyName);
	}

	protected virtual RowDefinitionCollection CreateRowDefinitions()
	{
		if (RowDefinitions.Any()) RowDefinitions.Clear();

		var rowDefinitions = new RowDefinitionCollection();
		if (ItemsSource != null)
			for (var i = 0; i < ItemsSource.Count(); i++)
			{
				// One row is added per item, whatever the column count, so with Columns = 2 and 5
				// items there are 5 rows.
				rowDefinitions.Add(new RowDefinition { Height = AutoRow ? GridLength.Auto : GridLength.Star });
				if (Columns == 1 && HasSeparator)
					rowDefinitions.Add(new RowDefinition { Height = 1 });
			}

		return rowDefinitions;
	}

	protected virtual ColumnDefinitionCollection CreateColumnDefinitions()
	{
		if (ColumnDefinitions.Any()) ColumnDefinitions.Clear();

		var columnDefinitions = new ColumnDefinitionCollection();
		for (var i = 0; i < Columns; i++) columnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

		return columnDefinitions;
	}

	protected virtual void CreateCells()
	{
		var x = 0;
		var y = 0;
		var index = 1;
		if (ItemsSource == null) return;
		foreach (var item in ItemsSource)
		{
			this.Add(CreateCellView(item), x, y);

			x++;
			if (x == Columns)
			{
				y++;
				x = 0;
			}

			// A separator follows every item except the last. With 3 items and one column: item 0
			// goes in row 0, a separator in row 1, item 1 in row 2, a separator in row 3 and item
			// 2 in row 4. At index 3 the check 3 > 3 fails, so no separator is added.
			if (Columns == 1 && HasSeparator && ItemsSource.Count() > index)
			{
				this.Add(new BoxView
				{
					Color = ResourceHelper.Get<Color>("ACGrey2"), HeightRequest = 1
				}, x, y);
				y++;
			}

			index++;
		}
	}

	protected virtual void CreateGrid()
	{
		// If EmptyView is null, the children are cleared but the old row and column definitions
		// stay.
		if (ItemsSource == null || !ItemsSource.Any())
		{
			Children.Clear();
			// Add/AddView list empty
			if (EmptyView == null) return;
			RowDefinitions = new RowDefinitionCollection(new RowDefinition(GridLength.Auto));
			ColumnDefinitions = new ColumnDefinitionCollection(new ColumnDefinition(GridLength.Star));
			Children.Add(EmptyView);
			return;
		}

		RowDefinitions = CreateRowDefinitions();
		ColumnDefinitions = CreateColumnDefinitions();
		Children.Clear();
		CreateCells();
	}

	#endregion

	#region Private

	protected virtual View CreateCellView(object item)
	{
		// ItemTemplate wins over the selector, and the selector is consulted once per item.
		var itemsTemplate = ItemTemplate ?? ItemTemplateSelector?.SelectTemplate(item, this);

		if (itemsTemplate != null)
		{
			// The template content is cast to View, so a template whose root is not a View throws
			// here.
			var view = (View)itemsTemplate.CreateContent();
			var bindableObject = view;
			// The gesture command reads view.BindingContext at tap time, so it sees the item
			// assigned below.
			AddTapGestureToView(view);

			if (bindableObject != null) bindableObject.BindingContext = item;

			return view;
		}

		return new Label
		{
			Text = item?.ToString(), HorizontalTextAlignment = TextAlignment.Center
		};
	}

	private void AddTapGestureToView(View view)
	{
		var command = new Command(_ => { ExecuteTapGestureRecogniser(view.BindingContext); });

		view.GestureRecognizers.Add(new TapGestureRecognizer
		{
			Command = command
		});
		// Both recognisers share one command, so a primary mouse click and a touch tap are handled
		// the same way.
		view.GestureRecognizers.Add(new ClickGestureRecognizer
		{
			Command = command,
			Buttons = ButtonsMask.Primary,
			NumberOfClicksRequired = 1
		});
	}

	private void ExecuteTapGestureRecogniser(object item)
	{
		if (ItemSelectedCommand is not null && ItemSelectedCommand.CanExecute(item))
			ItemSelectedCommand.Execute(item);

		// The item's position is not tracked, so -1 is passed as the index.
		var e = new SelectedItemChangedEventArgs(item, -1);
		// The event is raised even when the command is missing or CanExecute returns false.
		SelectionChanged?.Invoke(this, e);
	}

	private static void OnColumnsChanged(BindableObject bindable, object oldvalue, object newvalue)
	{
		if (bindable is ItemsView listView) listView.CreateGrid();
	}

	#endregion
}
