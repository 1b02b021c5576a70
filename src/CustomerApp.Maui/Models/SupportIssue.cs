/*
 * Issue option shown by its title; as a record, equality also compares IsSelected.
 */
namespace CustomerApp.Models;

public record SupportIssue : ISelectable
{
	public required string Title { get; init; }
	public bool DetailRequired { get; init; }

	public string DisplayValue => Title;

	public bool IsSelected { get; set; }
}
