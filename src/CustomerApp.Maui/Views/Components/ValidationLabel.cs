// The first validation message of one field of the form it is bound to (an ObservableValidator), shown under that field.
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace CustomerApp.Views.Components;

public class ValidationLabel : Label
{
    INotifyDataErrorInfo? _form;

    public string Property { get; set; } = string.Empty;

    protected override void OnBindingContextChanged()
    {
        base.OnBindingContextChanged();
        if (_form != null) _form.ErrorsChanged -= ErrorsChanged;
        _form = BindingContext as INotifyDataErrorInfo;
        if (_form != null) _form.ErrorsChanged += ErrorsChanged;
        ErrorsChanged(this, null);
    }

    void ErrorsChanged(object? sender, DataErrorsChangedEventArgs? e) =>
        Text = _form?.GetErrors(Property).OfType<ValidationResult>().FirstOrDefault()?.ErrorMessage;
}
