/*
 * Describes one selectable gift option. Id, name, code and the active flag map from lowercase JSON
 * keys, and the UI can bind to the selection state.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CustomerApp.Models.Marketing;

namespace CustomerApp.Models.Gift
{
    public partial class GiftOption : ObservableObject
    {
        /// <summary>
        /// The MVVM toolkit generates an IsSelected property from this field, and that property
        /// raises change notifications so bound views update when it is toggled.
        /// </summary>
        [ObservableProperty]
        private bool isSelected;

        [System.Text.Json.Serialization.JsonPropertyName("id")]
        public int? Id { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("name")]
        public string? Name { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("code")]
        public string? Code { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("active")]
        public bool Active { get; set; }
    }
}
